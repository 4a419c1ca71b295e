/*
 * Shared enumerations for anchor positions around a rectangle and for choosing a two- or
 * three-axis coordinate setup.
 */
using UnityEngine;

namespace CommonScripts.Common
{
	public static class CommonDefine 
	{
        public enum AnchorType
        {
            /// <summary>
            /// None is the first member, so it is the enum's default value zero.
            /// </summary>
            None,
            Center,

            LeftBottom,
            Left,
            LeftCenter,
            LeftTop,
            Top,
            TopCenter,

            RightTop,
            Right,
            RightCenter,
            RightBottom,
            Bottom,
            BottomCenter,
        }

        public enum AxisType
        {
            XY2D,
            XYZ3D,
        }
    }
}
