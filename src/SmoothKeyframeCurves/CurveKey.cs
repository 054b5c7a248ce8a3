/*
 * Generic key holding a value, two further values, a time and a stop flag.
 */
using UnityEngine;

namespace SmoothKeyframeCurves
{
    public class CurveKey<T>
    {
        public T Value;
        public T C1;
        public T C2;
        public float Time;
        public bool isStopPoint;
    }
}
