/*
 * Axis bit flags that combine, for example X | Z is 5.
 */
using System;

namespace MapEditor
{
    [Flags]
    public enum EditorAxis
    {
        X = 1,
        Y = 2,
        Z = 4
    }
}
