/*
 * Sets terrain lit keywords after the base lit setup, turning height blending and per-pixel
 * instanced normals on from their material toggles.
 */
using UnityEngine;

namespace ShaderUtils.Rendering.HighDefinition
{
    internal static class TerrainLitGUI
    {
        public static void SetupMaterialKeywordsAndPass(Material material)
        {
            HDShaderGUI.SetupBaseLitKeywords(material);
            HDShaderGUI.SetKeyword(material, "_TERRAIN_BLEND_HEIGHT", HDShaderGUI.IsOn(material, "_EnableHeightBlend"));
            HDShaderGUI.SetKeyword(material, "_TERRAIN_INSTANCED_PERPIXEL_NORMAL", HDShaderGUI.IsOn(material, "_EnableInstancedPerPixelNormal"));
        }
    }
}
