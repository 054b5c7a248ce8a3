/*
 * Syncs a decal material's shader keywords and passes with its properties. Each map keyword
 * follows whether that texture is assigned, and the albedo contribution keyword follows
 * _AlbedoMode being 1. It uses the HDShaderGUI readers, where a missing property falls back to a
 * default value.
 */
using UnityEngine;

namespace ShaderUtils.Rendering.HighDefinition
{
    internal static class DecalUI
    {
        public static void SetupMaterialKeywordsAndPass(Material material)
        {
            HDShaderGUI.SetKeyword(material, "_COLORMAP", HDShaderGUI.HasTexture(material, "_BaseColorMap"));
            HDShaderGUI.SetKeyword(material, "_NORMALMAP", HDShaderGUI.HasTexture(material, "_NormalMap"));
            HDShaderGUI.SetKeyword(material, "_MASKMAP", HDShaderGUI.HasTexture(material, "_MaskMap"));
            HDShaderGUI.SetKeyword(material, "_EMISSIVEMAP", HDShaderGUI.HasTexture(material, "_EmissiveColorMap"));
            // _AlbedoMode defaults to 1 when absent, so a material without it keeps albedo
            // contribution on.
            HDShaderGUI.SetKeyword(material, "_ALBEDOCONTRIBUTION", HDShaderGUI.Get(material, "_AlbedoMode", 1f) == 1f);

            // The decal buffer passes run when the decal writes any surface data; the forward
            // emissive passes only when it affects emission.
            bool affectsSurface = HDShaderGUI.Get(material, "_AffectAlbedo", 1f) > 0f || HDShaderGUI.Get(material, "_AffectNormal", 1f) > 0f
                || HDShaderGUI.IsOn(material, "_AffectMetal") || HDShaderGUI.IsOn(material, "_AffectAO") || HDShaderGUI.IsOn(material, "_AffectSmoothness");
            bool affectsEmission = HDShaderGUI.IsOn(material, "_AffectEmission");
            // _AffectAlbedo and _AffectNormal default to 1 when missing, so a material without
            // them keeps both buffer passes on.
            material.SetShaderPassEnabled("DBufferProjector", affectsSurface);
            material.SetShaderPassEnabled("DBufferMesh", affectsSurface);
            material.SetShaderPassEnabled("DecalProjectorForwardEmissive", affectsEmission);
            material.SetShaderPassEnabled("DecalMeshForwardEmissive", affectsEmission);
        }
    }
}
