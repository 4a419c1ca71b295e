// Stand-in for the DOTween plug-in: DOLookAt turns the transform toward the point at once,
// keeping the rotation to the constrained axis.
using UnityEngine;

namespace DG.Tweening
{
    public enum AxisConstraint
    {
        None = 0,
        X = 2,
        Y = 4,
        Z = 8,
        W = 16
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// The duration is never read. DOTween returns a Tweener; this returns nothing.
        /// </summary>
        public static void DOLookAt(this Transform target, Vector3 towards, float duration, AxisConstraint axisConstraint = AxisConstraint.None, Vector3? up = null)
        {
            Vector3 direction = towards - target.position;
            if (direction == Vector3.zero)
            {
                return;
            }
            Vector3 look = Quaternion.LookRotation(direction, up ?? Vector3.up).eulerAngles;
            Vector3 current = target.rotation.eulerAngles;
            switch (axisConstraint)
            {
                case AxisConstraint.X:
                    look = new Vector3(look.x, current.y, current.z);
                    break;
                case AxisConstraint.Y:
                    look = new Vector3(current.x, look.y, current.z);
                    break;
                case AxisConstraint.Z:
                    look = new Vector3(current.x, current.y, look.z);
                    break;
            }
            target.rotation = Quaternion.Euler(look);
        }
    }
}
