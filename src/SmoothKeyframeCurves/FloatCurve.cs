/*
 * Supplies unclamped linear float interpolation, so t outside 0..1 extrapolates.
 */
using UnityEngine;

namespace SmoothKeyframeCurves
{
    public class FloatCurve : CurveBase<float>
    {
        protected override float Interpolate(float a, float b, float t)
        {
            return Mathf.LerpUnclamped(a, b, t);
        }
    }
}
