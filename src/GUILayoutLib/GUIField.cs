/*
 * Named fields that look up their Name in a GUIValueCache and pass the found value to a typed
 * Setter delegate, applying it only when the key exists and the stored object has exactly the
 * field's type.
 */
using System;

namespace GUILayoutLib
{
    public abstract class GUIField
    {
        public string Name;
        public abstract void ApplyCachedValue(GUIValueCache cache);
    }

    public class GUIFloatField : GUIField
    {
        public Action<float> Setter;

        public override void ApplyCachedValue(GUIValueCache cache)
        {
            // A missing key or a boxed value of another type, such as an int stored under a float
            // field's name, is skipped; Setter must be assigned, since it is called without a
            // check.
            if (cache.TryGetValueForKey(Name, out object o) && o is float f)
            {
                Setter(f);
            }
        }
    }

    public class GUIIntField : GUIField
    {
        public Action<int> Setter;

        public override void ApplyCachedValue(GUIValueCache cache)
        {
            if (cache.TryGetValueForKey(Name, out object o) && o is int i)
            {
                Setter(i);
            }
        }
    }

    public class GUIVector3Field : GUIField
    {
        public Action<UnityEngine.Vector3> Setter;

        public override void ApplyCachedValue(GUIValueCache cache)
        {
            if (cache.TryGetValueForKey(Name, out object o) && o is UnityEngine.Vector3 v)
            {
                Setter(v);
            }
        }
    }

    
}
