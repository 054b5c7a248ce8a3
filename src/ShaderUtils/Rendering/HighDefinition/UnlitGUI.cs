/*
 * Runs the base keyword setup, then turns the emissive color map keyword on only when that texture
 * is assigned.
 */
using UnityEngine;

namespace ShaderUtils.Rendering.HighDefinition
{
    internal static class UnlitGUI
    {
        public static void SetupUnlitMaterialKeywordsAndPass(Material material)
        {
            HDShaderGUI.SetupBaseKeywordsAndPass(material);
            HDShaderGUI.SetKeyword(material, "_EMISSIVE_COLOR_MAP", HDShaderGUI.HasTexture(material, "_EmissiveColorMap"));
        }
    }
}
