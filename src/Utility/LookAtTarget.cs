/*
 * Turns this object toward Target every frame using DOTween, and does nothing while Target is
 * unset or destroyed.
 */
using UnityEngine;
using DG.Tweening;

namespace CommonScripts.Utility
{
    public class LookAtTarget : MonoBehaviour
    {
        public Transform Target;
        public AxisConstraint AxisConstraint;
        public Vector3 WorldUp = Vector3.forward;

        // Update is called once per frame
        void Update()
        {
            if (!Target)
                return;
            // A new 0.1-second rotation tween starts every frame, aimed at the target's current
            // position.
            this.transform.DOLookAt(Target.position, 0.1f, AxisConstraint, WorldUp);
        }
    }
}
