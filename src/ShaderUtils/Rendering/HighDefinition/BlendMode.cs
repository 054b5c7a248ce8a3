using UnityEngine;
using UnityEngine.Rendering;

namespace ShaderUtils.Rendering.HighDefinition
{
    // Blend mode
    // This enum is also used for decal
    internal enum BlendMode
    {
        Alpha,
        /// <summary>
        /// Values are explicit and out of order: Alpha 0, Additive 1, Premultiply 4. Nothing here
        /// uses 2 or 3.
        /// </summary>
        Premultiply = 4,
        Additive = 1
    }
}
