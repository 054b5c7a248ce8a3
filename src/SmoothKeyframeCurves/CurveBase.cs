using System.Collections.Generic;

namespace SmoothKeyframeCurves
{
    public abstract class CurveBase<T>
    {
        public List<CurveKey<T>> Keys = new List<CurveKey<T>>();

        protected abstract T Interpolate(T a, T b, float t);

        // After every key at the same time, so keys at equal times keep their insertion order.
        public int GetInsertPos(float t)
        {
            int pos = 0;
            while (pos < Keys.Count && Keys[pos].Time <= t)
            {
                pos++;
            }
            return pos;
        }

        public virtual void InsertCurveKey(T val, float t)
        {
            Keys.Insert(GetInsertPos(t), new CurveKey<T>() { Value = val, Time = t });
        }

        // C1 is the control point before a key, C2 the one after it: a cubic Hermite curve whose slope at a
        // key is the one from its previous to its next key, written with Interpolate only.
        public void CalculateCurveControlPoints()
        {
            int n = Keys.Count;
            for (int i = 0; i < n; i++)
            {
                CurveKey<T> k = Keys[i];
                k.C1 = k.Value;
                k.C2 = k.Value;
                if (n < 2)
                {
                    continue;
                }
                if (i == 0)
                {
                    k.C2 = Interpolate(k.Value, Keys[1].Value, 1f / 3f);
                }
                else if (i == n - 1)
                {
                    k.C1 = Interpolate(k.Value, Keys[i - 1].Value, 1f / 3f);
                }
                else
                {
                    CurveKey<T> prev = Keys[i - 1];
                    CurveKey<T> next = Keys[i + 1];
                    float span = next.Time - prev.Time;
                    if (span <= 0f)
                    {
                        continue;
                    }
                    float a = (next.Time - k.Time) / (3f * span);
                    float b = (k.Time - prev.Time) / (3f * span);
                    k.C2 = Offset(k.Value, next.Value, a, prev.Value, -a);
                    k.C1 = Offset(k.Value, next.Value, -b, prev.Value, b);
                }
            }
        }

        // value + fa * (a - value) + fb * (b - value), interpolating only between a key and its neighbours, so a
        // quaternion curve never crosses from the previous to the next key directly.
        private T Offset(T value, T a, float fa, T b, float fb)
        {
            return Interpolate(value, Interpolate(Interpolate(value, a, fa), Interpolate(value, b, fb), 0.5f), 2f);
        }

        public T Evaluate(float time)
        {
            int n = Keys.Count;
            if (n == 0)
            {
                return default(T);
            }
            if (time <= Keys[0].Time)
            {
                return Keys[0].Value;
            }
            if (time >= Keys[n - 1].Time)
            {
                return Keys[n - 1].Value;
            }
            int i = GetInsertPos(time) - 1;
            CurveKey<T> a = Keys[i];
            CurveKey<T> b = Keys[i + 1];
            float u = (time - a.Time) / (b.Time - a.Time);
            T p01 = Interpolate(a.Value, a.C2, u);
            T p12 = Interpolate(a.C2, b.C1, u);
            T p23 = Interpolate(b.C1, b.Value, u);
            return Interpolate(Interpolate(p01, p12, u), Interpolate(p12, p23, u), u);
        }
    }
}
