/*
 * Declares the tessellation, displacement and heightmap options for a material, each numbered from
 * zero in declaration order.
 */
using UnityEngine.Rendering;
using UnityEngine;

namespace ShaderUtils.Rendering.HighDefinition
{
    internal enum TessellationMode
    {
        None,
        Phong
    }

    internal enum DisplacementMode
    {
        None,
        Vertex,
        Pixel,
        Tessellation
    }

    /// <summary>
    /// Parallax comes first, so it is the zero default of HeightmapMode.
    /// </summary>
    internal enum HeightmapMode
    {
        Parallax,
        Displacement
    }

    internal enum HeightmapParametrization
    {
        MinMax,
        Amplitude
    }
}
