/*
 * Sets shader keywords and UV mask vectors on a layered lit material from its properties, after
 * the shared base lit setup. The clamped layer count selects the three- or four-layer keyword.
 * Each of the four layer slots then gets keywords for its assigned textures and its UV mapping,
 * and slots past the count are switched off. Material-wide keywords follow for tangent-space
 * normals, emission, the layer mask, blend modes and vertex color use.
 */
using UnityEngine;

namespace ShaderUtils.Rendering.HighDefinition
{
    internal static class LayeredLitGUI
    {
        private const int MaxLayers = 4;

        public static void SetupMaterialKeywordsAndPass(Material material)
        {
            HDShaderGUI.SetupBaseLitKeywords(material);

            // A stored 5.7 truncates to 5 and clamps to 4. A value of 2 sets neither layer
            // keyword.
            int layerCount = Mathf.Clamp((int)HDShaderGUI.Get(material, "_LayerCount", 2f), 2, MaxLayers);
            HDShaderGUI.SetKeyword(material, "_LAYEREDLIT_3_LAYERS", layerCount == 3);
            HDShaderGUI.SetKeyword(material, "_LAYEREDLIT_4_LAYERS", layerCount == 4);

            bool anyNormalMap = false;
            // Visits all four slots, not only the used ones, so keywords left from a higher layer
            // count are cleared when the count drops.
            for (int i = 0; i < MaxLayers; i++)
            {
                bool used = i < layerCount;
                // A detail map alone is enough to turn on the layer's normal-map keyword.
                bool normalMap = used && (HDShaderGUI.HasTexture(material, "_NormalMap" + i) || HDShaderGUI.HasTexture(material, "_DetailMap" + i));
                // Collected so the tangent-space keyword below is set only when some used layer
                // has a normal or detail map.
                anyNormalMap |= normalMap;
                HDShaderGUI.SetKeyword(material, "_NORMALMAP" + i, normalMap);
                HDShaderGUI.SetKeyword(material, "_MASKMAP" + i, used && HDShaderGUI.HasTexture(material, "_MaskMap" + i));
                HDShaderGUI.SetKeyword(material, "_BENTNORMALMAP" + i, used && HDShaderGUI.HasTexture(material, "_BentNormalMap" + i));
                HDShaderGUI.SetKeyword(material, "_DETAIL_MAP" + i, used && HDShaderGUI.HasTexture(material, "_DetailMap" + i));
                HDShaderGUI.SetKeyword(material, "_HEIGHTMAP" + i, used && HDShaderGUI.HasTexture(material, "_HeightMap" + i));
                HDShaderGUI.SetKeyword(material, "_SUBSURFACE_MASK_MAP" + i, used && HDShaderGUI.HasTexture(material, "_SubsurfaceMaskMap" + i));
                HDShaderGUI.SetKeyword(material, "_THICKNESSMAP" + i, used && HDShaderGUI.HasTexture(material, "_ThicknessMap" + i));

                UVBaseMapping uvBase = (UVBaseMapping)(int)HDShaderGUI.Get(material, "_UVBase" + i);
                HDShaderGUI.SetKeyword(material, "_LAYER_MAPPING_PLANAR" + i, used && uvBase == UVBaseMapping.Planar);
                HDShaderGUI.SetKeyword(material, "_LAYER_MAPPING_TRIPLANAR" + i, used && uvBase == UVBaseMapping.Triplanar);
                // Mappings ordered after UV3 in the enum get the mask for index 0. These vectors
                // are written for unused layers too.
                material.SetVector("_UVMappingMask" + i, HDShaderGUI.UVMask(uvBase > UVBaseMapping.UV3 ? 0 : (int)uvBase));
                material.SetVector("_UVDetailsMappingMask" + i, HDShaderGUI.UVMask((int)HDShaderGUI.Get(material, "_UVDetail" + i)));
            }
            HDShaderGUI.SetKeyword(material, "_NORMALMAP_TANGENT_SPACE", anyNormalMap && (NormalMapSpace)(int)HDShaderGUI.Get(material, "_NormalMapSpace") == NormalMapSpace.TangentSpace);
            HDShaderGUI.SetKeyword(material, "_EMISSIVE_COLOR_MAP", HDShaderGUI.HasTexture(material, "_EmissiveColorMap"));

            HDShaderGUI.SetKeyword(material, "_LAYER_MASK_MAP", HDShaderGUI.HasTexture(material, "_LayerMaskMap"));
            HDShaderGUI.SetKeyword(material, "_HEIGHT_BASED_BLEND", HDShaderGUI.IsOn(material, "_UseHeightBasedBlend"));
            HDShaderGUI.SetKeyword(material, "_MAIN_LAYER_INFLUENCE_MODE", HDShaderGUI.IsOn(material, "_UseMainLayerInfluence"));
            HDShaderGUI.SetKeyword(material, "_DENSITY_MODE", HDShaderGUI.IsOn(material, "_UseDensityMode"));

            VertexColorMode vertexColor = (VertexColorMode)(int)HDShaderGUI.Get(material, "_VertexColorMode");
            HDShaderGUI.SetKeyword(material, "_LAYER_MASK_VERTEX_COLOR_MUL", vertexColor == VertexColorMode.Multiply);
            HDShaderGUI.SetKeyword(material, "_LAYER_MASK_VERTEX_COLOR_ADD", vertexColor == VertexColorMode.Add);
        }
    }
}
