namespace UnityEngine.Rendering.HighDefinition
{

    /// <summary>
    /// This enum control the user stencil bit usage (all user stencil bit are combined into the same texture)
    /// </summary>
    public enum UserStencilUsage
    {
        /// <summary>
        /// Stencil bits are shared in the user stencil buffer with shadows (2 bits reserved by shadows)
        /// Mask 0xC0
        /// </summary>
        UserBit0 = 1 << 6, // StencilLightingUsage.LightLayerAndReceiveShadow
        /// <summary>
        /// Stencil bits are shared in the user stencil buffer with shadows (2 bits reserved by shadows)
        /// Mask 0xC0
        /// </summary>
        UserBit1 = 1 << 7, // StencilLightingUsage.LightLayerAndReceiveShadow
    }


}
