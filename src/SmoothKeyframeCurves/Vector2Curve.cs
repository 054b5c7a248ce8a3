/*
 * Supplies unclamped linear Vector2 interpolation, so t outside 0..1 extrapolates.
 */
using UnityEngine;

namespace SmoothKeyframeCurves
{
    public class Vector2Curve : CurveBase<Vector2>
    {
        protected override Vector2 Interpolate(Vector2 a, Vector2 b, float t)
        {
            return Vector2.LerpUnclamped(a, b, t);
        }
    }
}
