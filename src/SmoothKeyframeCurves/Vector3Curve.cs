/*
 * Supplies unclamped linear Vector3 interpolation, so t outside 0..1 extrapolates.
 */
using UnityEngine;

namespace SmoothKeyframeCurves
{
    public class Vector3Curve: CurveBase<Vector3>
    {
        protected override Vector3 Interpolate(Vector3 a, Vector3 b, float t)
        {
            return Vector3.LerpUnclamped(a, b, t);
        }
    }
}
