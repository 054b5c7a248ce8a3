// Stand-in for the Malee reorderable-list package: ReorderableArray (a serialisable list) and its attribute.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Malee
{
    [Serializable]
    public class ReorderableArray<T> : List<T>
    {
        public ReorderableArray()
        {
        }

        public ReorderableArray(IEnumerable<T> source) : base(source)
        {
        }
    }

    public class ReorderableAttribute : PropertyAttribute
    {
        public ReorderableAttribute()
        {
        }

        public ReorderableAttribute(string elementNameProperty)
        {
        }
    }
}
