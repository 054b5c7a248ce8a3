/*
 * String-keyed store of boxed values that GUIField subclasses read back by name.
 */
using System.Collections.Generic;

namespace GUILayoutLib
{
    public class GUIValueCache
    {
        public Dictionary<string, object> valuesDict;
        public bool TryGetValueForKey(string key, out object value)
        {
            if (!valuesDict.ContainsKey(key))
            {
                // On a miss the out value is a boxed int zero, so callers must test the return
                // value.
                value = 0;
                return false;
            }
            value = valuesDict[key];
            return true;
        }

        public bool ContainsValueForKey(string key)
        {
            return valuesDict.ContainsKey(key);
        }

        public object GetValueForKey(string key)
        {
            // A missing key throws KeyNotFoundException here.
            return valuesDict[key];
        }
        public void Add(string key, object value)
        {
            // A key already present throws ArgumentException.
            valuesDict.Add(key, value);
        }

        public GUIValueCache()
        {
            valuesDict = new Dictionary<string, object>();
        }
    }
}
