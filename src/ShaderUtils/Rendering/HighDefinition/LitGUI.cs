/*
 * Declares the enumerated choices for a lit material's shading type, surface, double-sided
 * normals, transparent culling, UV mapping, normal map space and vertex color. It also declares a
 * serializable struct that holds an array of GUID strings. Enum members without explicit values
 * are numbered from zero in declaration order, so reordering them changes their numbers.
 */
using System;

namespace ShaderUtils.Rendering.HighDefinition
{
    #region Material Enums

    internal enum MaterialId
    {
        LitSSS,
        LitStandard,
        LitAniso,
        LitIridescence,
        LitSpecular,
        LitTranslucent
    }


    internal enum SurfaceType
    {
        Opaque,
        Transparent
    }

    internal enum DoubleSidedNormalMode
    {
        Flip,
        Mirror,
        None
    }

    /// <summary>
    /// Numbering starts at 1, so Front is 1 and Back is 2. The default value 0 matches no named
    /// member.
    /// </summary>
    internal enum TransparentCullMode
    {
        Front = 1,
        Back
    }

    internal enum UVBaseMapping
    {
        UV0,
        UV1,
        UV2,
        UV3,
        Planar,
        Triplanar
    }

    internal enum UVDetailMapping
    {
        UV0,
        UV1,
        UV2,
        UV3
    }

    internal enum NormalMapSpace
    {
        TangentSpace,
        ObjectSpace,
    }

    internal enum VertexColorMode
    {
        None,
        Multiply,
        Add
    }
    #endregion

    /// <summary>
    /// The Serializable attribute lets serializers that honor it write and read the GUIDArray
    /// field.
    /// </summary>
    [Serializable]
    struct SerializeableGUIDs
    {
        public string[] GUIDArray;
    }
}
