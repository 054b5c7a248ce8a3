/*
 * Sets keywords and derived values on a lit material from its properties, after the shared base
 * lit setup. Normal-map and texture keywords follow which textures are assigned. UV mapping
 * keywords and mask vectors come from the base and detail UV choices, and material-feature
 * keywords come from the material ID. SetupHeightmap runs last and turns the heightmap settings
 * into the amplitude and centre the shader reads.
 */
using UnityEngine;

namespace ShaderUtils.Rendering.HighDefinition
{
    internal static class LitGUI
    {
        /// <summary>
        /// Each row pairs a keyword in column 0 with the texture property in column 1 whose
        /// presence turns it on.
        /// </summary>
        private static readonly string[,] TextureKeywords =
        {
            { "_MASKMAP", "_MaskMap" },
            { "_BENTNORMALMAP", "_BentNormalMap" },
            { "_EMISSIVE_COLOR_MAP", "_EmissiveColorMap" },
            { "_DETAIL_MAP", "_DetailMap" },
            { "_HEIGHTMAP", "_HeightMap" },
            { "_TANGENTMAP", "_TangentMap" },
            { "_ANISOTROPYMAP", "_AnisotropyMap" },
            { "_SPECULARCOLORMAP", "_SpecularColorMap" },
            { "_THICKNESSMAP", "_ThicknessMap" },
            { "_SUBSURFACE_MASK_MAP", "_SubsurfaceMaskMap" },
            { "_IRIDESCENCE_THICKNESSMAP", "_IridescenceThicknessMap" }
        };

        public static void SetupMaterialKeywordsAndPass(Material material)
        {
            HDShaderGUI.SetupBaseLitKeywords(material);

            // A detail map alone is enough to turn on the normal-map keyword.
            HDShaderGUI.SetKeyword(material, "_NORMALMAP", HDShaderGUI.HasTexture(material, "_NormalMap") || HDShaderGUI.HasTexture(material, "_DetailMap"));
            HDShaderGUI.SetKeyword(material, "_NORMALMAP_TANGENT_SPACE", (NormalMapSpace)(int)HDShaderGUI.Get(material, "_NormalMapSpace") == NormalMapSpace.TangentSpace);
            // GetLength(0) counts rows, so a new pair added to the table is picked up here without
            // other changes.
            for (int i = 0; i < TextureKeywords.GetLength(0); i++)
            {
                HDShaderGUI.SetKeyword(material, TextureKeywords[i, 0], HDShaderGUI.HasTexture(material, TextureKeywords[i, 1]));
            }

            UVBaseMapping uvBase = (UVBaseMapping)(int)HDShaderGUI.Get(material, "_UVBase");
            UVDetailMapping uvDetail = (UVDetailMapping)(int)HDShaderGUI.Get(material, "_UVDetail");
            HDShaderGUI.SetKeyword(material, "_MAPPING_PLANAR", uvBase == UVBaseMapping.Planar);
            HDShaderGUI.SetKeyword(material, "_MAPPING_TRIPLANAR", uvBase == UVBaseMapping.Triplanar);
            material.SetVector("_UVMappingMask", HDShaderGUI.UVMask(uvBase > UVBaseMapping.UV3 ? 0 : (int)uvBase));
            material.SetVector("_UVDetailsMappingMask", HDShaderGUI.UVMask((int)uvDetail));
            // A UV set is required when either the base or the detail mapping uses it. For
            // example, base UV0 with detail UV3 sets only _REQUIRE_UV3.
            HDShaderGUI.SetKeyword(material, "_REQUIRE_UV2", uvBase == UVBaseMapping.UV2 || uvDetail == UVDetailMapping.UV2);
            HDShaderGUI.SetKeyword(material, "_REQUIRE_UV3", uvBase == UVBaseMapping.UV3 || uvDetail == UVDetailMapping.UV3);

            // HD lit shaders declare the standard material by default.
            MaterialId id = (MaterialId)(int)HDShaderGUI.Get(material, "_MaterialID", (float)MaterialId.LitStandard);
            HDShaderGUI.SetKeyword(material, "_MATERIAL_FEATURE_SUBSURFACE_SCATTERING", id == MaterialId.LitSSS);
            // Transmission is on for translucent materials, and for subsurface ones only when
            // their toggle is on.
            HDShaderGUI.SetKeyword(material, "_MATERIAL_FEATURE_TRANSMISSION", id == MaterialId.LitTranslucent || (id == MaterialId.LitSSS && HDShaderGUI.IsOn(material, "_TransmissionEnable")));
            HDShaderGUI.SetKeyword(material, "_MATERIAL_FEATURE_ANISOTROPY", id == MaterialId.LitAniso);
            HDShaderGUI.SetKeyword(material, "_MATERIAL_FEATURE_IRIDESCENCE", id == MaterialId.LitIridescence);
            HDShaderGUI.SetKeyword(material, "_MATERIAL_FEATURE_SPECULAR_COLOR", id == MaterialId.LitSpecular);

            SetupHeightmap(material);
        }

        // Parallax occlusion reads the amplitude in centimetres with the surface at the top; the
        // displacement modes take it from the min/max range or from amplitude and centre.
        private static void SetupHeightmap(Material material)
        {
            // Without a height map, the amplitude and centre properties keep whatever values they
            // had.
            if (!HDShaderGUI.HasTexture(material, "_HeightMap"))
            {
                return;
            }
            float amplitude, center;
            // Only the pixel displacement mode counts as parallax. Every other mode takes one of
            // the two displacement branches.
            HeightmapMode mode = (DisplacementMode)(int)HDShaderGUI.Get(material, "_DisplacementMode") == DisplacementMode.Pixel ? HeightmapMode.Parallax : HeightmapMode.Displacement;
            if (mode == HeightmapMode.Parallax)
            {
                amplitude = HDShaderGUI.Get(material, "_HeightPoMAmplitude");
                center = 1f;
            }
            else if ((HeightmapParametrization)(int)HDShaderGUI.Get(material, "_HeightMapParametrization") == HeightmapParametrization.MinMax)
            {
                float min = HDShaderGUI.Get(material, "_HeightMin");
                amplitude = HDShaderGUI.Get(material, "_HeightMax") - min;
                // The centre is where zero height falls within the range: min -2 and max 3 give
                // amplitude 5 and centre 0.4. The 1e-6 floor keeps a zero or negative range out of
                // the divisor.
                center = -min / Mathf.Max(1e-6f, amplitude);
            }
            else
            {
                amplitude = HDShaderGUI.Get(material, "_HeightTessAmplitude");
                center = HDShaderGUI.Get(material, "_HeightTessCenter");
            }
            // Multiplies by 0.01 in every mode, so an amplitude of 5 is stored as 0.05.
            material.SetFloat("_HeightAmplitude", amplitude * 0.01f);
            material.SetFloat("_HeightCenter", center);
        }
    }
}
