/*
 * Copies a texture by drawing it on the GPU into a temporary render target, then reading those
 * pixels back into a new texture.
 */
using UnityEngine;

namespace GUILayoutLib.Extensions
{
    public static class Texture2D_Extension
    {
        public static Texture2D Clone(this Texture2D original)
        {
            RenderTexture rt = RenderTexture.GetTemporary(original.width, original.height, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.sRGB);

            Graphics.Blit(original, rt);

            // ReadPixels reads from the active render target, so rt is made active for the read
            // and the caller's target is restored afterwards.
            RenderTexture previousActiveRT = RenderTexture.active;
            RenderTexture.active = rt;

            Texture2D newTexture = new Texture2D(original.width, original.height);
            newTexture.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
            newTexture.Apply();

            RenderTexture.active = previousActiveRT;
            RenderTexture.ReleaseTemporary(rt);

            return newTexture;
        }
    }
}
