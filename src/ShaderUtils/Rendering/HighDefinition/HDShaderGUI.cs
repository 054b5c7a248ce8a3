/*
 * Material setup helpers for HD render pipeline shaders, working only through a material's
 * properties, keywords, tags, floats and pass toggles. Get returns the caller's default when the
 * material lacks a property, and IsOn and HasTexture build on that. ResetMaterialCustomRenderQueue
 * recomputes the render queue from its current band and the surface options.
 * SetupBaseKeywordsAndPass derives keywords, blend, depth and cull floats, and the
 * transparent-only passes. SetupBaseLitKeywords runs that first and then adds the lit options.
 */
using UnityEngine;

namespace ShaderUtils.Rendering.HighDefinition
{
    internal static class HDShaderGUI
    {
        /// <summary>
        /// The render queue slots that materials are placed in. Each transparent band reaches
        /// SortRange either side of its centre.
        /// </summary>
        private const int Background = 1000;
        private const int Opaque = 2000;
        private const int OpaqueDecal = 2225;
        private const int OpaqueAlphaTest = 2450;
        private const int OpaqueDecalAlphaTest = 2475;
        private const int AfterPostProcessOpaque = 2501;
        private const int AfterPostProcessOpaqueAlphaTest = 2510;
        private const int PreRefraction = 2750;
        private const int Transparent = 3000;
        private const int LowTransparent = 3400;
        private const int AfterPostprocessTransparent = 3700;
        private const int Overlay = 4000;
        /// <summary>
        /// Bounds the sort priority offset and is the half-width of each band. A priority of 150 is
        /// clamped to 100.
        /// </summary>
        private const int SortRange = 100;

        // Unity's blend factors, cull modes and depth tests, as the HD shaders read them.
        private const float BlendZero = 0f, BlendOne = 1f, BlendSrcAlpha = 5f, BlendOneMinusSrcAlpha = 10f;
        private const float CullOff = 0f, CullBack = 2f;
        private const float ZTestEqual = 3f, ZTestLessEqual = 4f;

        internal static float Get(Material material, string name, float defaultValue = 0f)
        {
            // A material without the property gives defaultValue, so callers choose what an absent
            // option means.
            return material.HasProperty(name) ? material.GetFloat(name) : defaultValue;
        }

        internal static bool IsOn(Material material, string name)
        {
            // Any positive value counts as on. A missing property reads as 0, which is off.
            return Get(material, name) > 0f;
        }

        internal static bool HasTexture(Material material, string name)
        {
            // False both when the slot is missing and when it has no texture assigned.
            return material.HasProperty(name) && material.GetTexture(name) != null;
        }

        internal static void SetKeyword(Material material, string keyword, bool state)
        {
            if (state)
            {
                material.EnableKeyword(keyword);
            }
            else
            {
                material.DisableKeyword(keyword);
            }
        }

        internal static SurfaceType GetSurfaceType(Material material)
        {
            // The float property is truncated to an int before the cast; a missing property reads
            // as 0.
            return (SurfaceType)(int)Get(material, "_SurfaceType");
        }

        // Keeps the queue's band (background, before or after post-process, refraction, low
        // resolution, overlay) and moves it to the opaque or transparent slot that the surface type,
        // alpha clipping, decals and the sort priority give.
        public static void ResetMaterialCustomRenderQueue(Material material)
        {
            int queue = material.renderQueue;
            bool transparent = GetSurfaceType(material) == SurfaceType.Transparent;
            bool alphaTest = IsOn(material, "_AlphaCutoffEnable");
            bool decals = IsOn(material, "_SupportDecals");
            // For example, a priority of -250 clamps to -100, so a plain transparent material
            // lands at 2900.
            int offset = Mathf.Clamp((int)Get(material, "_TransparentSortPriority"), -SortRange, SortRange);

            // After-post-process is detected from the current queue: 2501 to 2510 for opaque, or
            // 3600 to 3800 for transparent.
            bool afterPostProcess = InBand(queue, AfterPostProcessOpaque, AfterPostProcessOpaqueAlphaTest) || InBand(queue, AfterPostprocessTransparent - SortRange, AfterPostprocessTransparent + SortRange);
            // Queues below Opaque snap to Background, and queues from Overlay up snap to Overlay,
            // whatever the surface type.
            if (queue < Opaque)
            {
                material.renderQueue = Background;
            }
            else if (queue >= Overlay)
            {
                material.renderQueue = Overlay;
            }
            else if (!transparent)
            {
                // After post-process, alpha test gives 2510 and decals are ignored. Otherwise,
                // alpha test with decals gives 2475, decals alone 2225, and neither 2000.
                material.renderQueue = afterPostProcess
                    ? (alphaTest ? AfterPostProcessOpaqueAlphaTest : AfterPostProcessOpaque)
                    : (alphaTest ? (decals ? OpaqueDecalAlphaTest : OpaqueAlphaTest) : (decals ? OpaqueDecal : Opaque));
            }
            else if (afterPostProcess)
            {
                material.renderQueue = AfterPostprocessTransparent + offset;
            }
            else if (InBand(queue, PreRefraction - SortRange, PreRefraction + SortRange))
            {
                // A transparent queue already near PreRefraction or LowTransparent keeps that band
                // with the new offset. A queue that matches no band, such as 3050 with priority 5,
                // falls through to 3005.
                material.renderQueue = PreRefraction + offset;
            }
            else if (InBand(queue, LowTransparent - SortRange, LowTransparent + SortRange))
            {
                material.renderQueue = LowTransparent + offset;
            }
            else
            {
                material.renderQueue = Transparent + offset;
            }
        }

        private static bool InBand(int queue, int min, int max)
        {
            // Both ends are inclusive.
            return queue >= min && queue <= max;
        }

        // Surface, blending, alpha clipping and double-sided state shared by every HD surface
        // shader, with the passes that only transparent surfaces use.
        internal static void SetupBaseKeywordsAndPass(Material material)
        {
            bool transparent = GetSurfaceType(material) == SurfaceType.Transparent;
            bool doubleSided = IsOn(material, "_DoubleSidedEnable");
            bool alphaTest = IsOn(material, "_AlphaCutoffEnable");
            // The blend mode is read for any surface type, but every blend keyword below also
            // requires transparent.
            BlendMode blendMode = (BlendMode)(int)Get(material, "_BlendMode");

            SetKeyword(material, "_ALPHATEST_ON", alphaTest);
            SetKeyword(material, "_SURFACE_TYPE_TRANSPARENT", transparent);
            SetKeyword(material, "_BLENDMODE_ALPHA", transparent && blendMode == BlendMode.Alpha);
            SetKeyword(material, "_BLENDMODE_ADD", transparent && blendMode == BlendMode.Additive);
            SetKeyword(material, "_BLENDMODE_PRE_MULTIPLY", transparent && blendMode == BlendMode.Premultiply);
            SetKeyword(material, "_ENABLE_FOG_ON_TRANSPARENT", transparent && IsOn(material, "_EnableFogOnTransparent"));
            SetKeyword(material, "_DOUBLESIDED_ON", doubleSided);
            // Transparent takes precedence over alpha clipping for the RenderType tag.
            material.SetOverrideTag("RenderType", transparent ? "Transparent" : alphaTest ? "TransparentCutout" : "");

            // Opaque surfaces keep One/Zero. For transparent ones, premultiply gives
            // One/OneMinusSrcAlpha, additive gives SrcAlpha/One, and any other mode gives
            // SrcAlpha/OneMinusSrcAlpha.
            float src = BlendOne, dst = BlendZero;
            if (transparent)
            {
                src = blendMode == BlendMode.Premultiply ? BlendOne : BlendSrcAlpha;
                dst = blendMode == BlendMode.Additive ? BlendOne : BlendOneMinusSrcAlpha;
            }
            material.SetFloat("_SrcBlend", src);
            material.SetFloat("_DstBlend", dst);
            material.SetFloat("_AlphaSrcBlend", BlendOne);
            material.SetFloat("_AlphaDstBlend", transparent ? BlendOneMinusSrcAlpha : BlendZero);
            // Opaque surfaces always write depth. Transparent ones follow _TransparentZWrite,
            // which reads as 0 when missing.
            material.SetFloat("_ZWrite", transparent ? Get(material, "_TransparentZWrite") : 1f);
            material.SetFloat("_ZTestDepthEqualForOpaque", transparent ? ZTestLessEqual : ZTestEqual);

            float cull = doubleSided ? CullOff : CullBack;
            material.SetFloat("_CullMode", cull);
            TransparentCullMode transparentCull = (TransparentCullMode)(int)Get(material, "_TransparentCullMode", (float)TransparentCullMode.Back);
            // Only Front is kept; any other stored value becomes Back.
            if (transparentCull != TransparentCullMode.Front)
            {
                transparentCull = TransparentCullMode.Back;
            }
            // Only single-sided transparent surfaces use that cull in forward. Others reuse
            // _CullMode, so a double-sided transparent surface renders with culling off.
            material.SetFloat("_CullModeForward", transparent && !doubleSided ? (float)transparentCull : cull);

            material.SetShaderPassEnabled("TransparentDepthPrepass", transparent && IsOn(material, "_TransparentDepthPrepassEnable"));
            material.SetShaderPassEnabled("TransparentDepthPostpass", transparent && IsOn(material, "_TransparentDepthPostpassEnable"));
            material.SetShaderPassEnabled("TransparentBackface", transparent && IsOn(material, "_TransparentBackfaceEnable"));
            material.SetShaderPassEnabled("DistortionVectors", transparent && IsOn(material, "_DistortionEnable"));
            // Motion vectors stay on for opaque surfaces; transparent ones need
            // _TransparentWritingMotionVec.
            material.SetShaderPassEnabled("MotionVectors", !transparent || IsOn(material, "_TransparentWritingMotionVec"));
        }

        // Lit surface state shared by the lit, layered lit and terrain shaders.
        internal static void SetupBaseLitKeywords(Material material)
        {
            SetupBaseKeywordsAndPass(material);

            DoubleSidedNormalMode normalMode = (DoubleSidedNormalMode)(int)Get(material, "_DoubleSidedNormalMode", (float)DoubleSidedNormalMode.Mirror);
            // A missing _DoubleSidedNormalMode defaults to Mirror, giving (1, 1, -1, 0). Flip
            // negates the first three components, and any other mode leaves them at 1.
            material.SetVector("_DoubleSidedConstants", normalMode == DoubleSidedNormalMode.Flip ? new Vector4(-1f, -1f, -1f, 0f)
                : normalMode == DoubleSidedNormalMode.Mirror ? new Vector4(1f, 1f, -1f, 0f) : new Vector4(1f, 1f, 1f, 0f));

            // The keyword is set only when the property exists and is off, so a material without
            // it keeps the keyword off.
            SetKeyword(material, "_DISABLE_DECALS", material.HasProperty("_SupportDecals") && !IsOn(material, "_SupportDecals"));
            SetKeyword(material, "_DISABLE_SSR", material.HasProperty("_ReceivesSSR") && !IsOn(material, "_ReceivesSSR"));
            SetKeyword(material, "_ENABLE_GEOMETRIC_SPECULAR_AA", IsOn(material, "_EnableGeometricSpecularAA"));

            DisplacementMode displacement = (DisplacementMode)(int)Get(material, "_DisplacementMode");
            SetKeyword(material, "_VERTEX_DISPLACEMENT", displacement == DisplacementMode.Vertex);
            SetKeyword(material, "_PIXEL_DISPLACEMENT", displacement == DisplacementMode.Pixel);
            SetKeyword(material, "_TESSELLATION_DISPLACEMENT", displacement == DisplacementMode.Tessellation);
            // The displacement modes exclude each other, so at most one of the three keywords is
            // on. Phong follows the separate tessellation mode.
            SetKeyword(material, "_TESSELLATION_PHONG", (TessellationMode)(int)Get(material, "_TessellationMode") == TessellationMode.Phong);
        }

        internal static Vector4 UVMask(int channel)
        {
            // One-hot mask for a UV channel: channel 2 gives (0, 0, 1, 0), and values outside 0 to
            // 3 give all zeros.
            return new Vector4(channel == 0 ? 1f : 0f, channel == 1 ? 1f : 0f, channel == 2 ? 1f : 0f, channel == 3 ? 1f : 0f);
        }
    }
}
