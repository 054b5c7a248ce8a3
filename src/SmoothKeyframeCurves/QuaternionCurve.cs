/*
 * Quaternion curve using unclamped spherical interpolation; inserting a key puts it at
 * GetInsertPos and then runs a Mathd continuity pass over the key list.
 */
using SkaterXL.Core;
using UnityEngine;

namespace SmoothKeyframeCurves
{
    public class QuaternionCurve : CurveBase<Quaternion>
    {
        protected override Quaternion Interpolate(Quaternion a, Quaternion b, float t)
        {
            return Quaternion.SlerpUnclamped(a, b, t);
        }

        public override void InsertCurveKey(Quaternion val, float t)
        {
            int pos = GetInsertPos(t);
            Keys.Insert(pos, new CurveKey<Quaternion>()
            {
                Value = val,
                Time = t,
            });
            // The pass starts one key before the new one, clamped into the list: pos 0 starts at
            // 0, pos 3 starts at 2.
            Mathd.EnsureQuaternionListContinuity(
                Keys,
                k => k.Value,
                (k, quat) => k.Value = quat,
                Mathf.Clamp(pos - 1, 0, Keys.Count - 1)
            );
        }
    }
}
