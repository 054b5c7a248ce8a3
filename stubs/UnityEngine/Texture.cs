// Stand-in for the Unity engine: textures (pixels kept in memory), PNG loading, render textures and Graphics.Blit.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4,
        ARGB32 = 5
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0
    }

    public enum RenderTextureReadWrite
    {
        sRGB = 2
    }

    public class Texture : Object
    {
        internal Color[] pixels = new Color[0];
        internal int m_Width;
        internal int m_Height;

        public int width => m_Width;
        public int height => m_Height;

        internal void Resize(int w, int h)
        {
            m_Width = w;
            m_Height = h;
            pixels = new Color[w * h];
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Resize(width, height);
        }

        public Color[] GetPixels() => (Color[])pixels.Clone();

        public Color32[] GetPixels32()
        {
            Color32[] result = new Color32[pixels.Length];
            for (int i = 0; i < pixels.Length; i++)
            {
                result[i] = pixels[i];
            }
            return result;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != pixels.Length)
            {
                throw new System.ArgumentException("SetPixels called with invalid number of pixels in the array");
            }
            colors.CopyTo(pixels, 0);
        }

        /// <summary>
        /// Empty here because the pixel array is read directly; in Unity, Apply uploads the
        /// CPU-side changes to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            // With no active render texture, the texture is left unchanged here, while Unity reads
            // from the screen instead.
            if (rt == null)
            {
                return;
            }
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y;
                    int dx = destX + x, dy = destY + y;
                    // Pixels outside either texture are skipped silently; Unity logs an
                    // out-of-bounds error instead.
                    if (sx < rt.m_Width && sy < rt.m_Height && dx < m_Width && dy < m_Height)
                    {
                        pixels[dy * m_Width + dx] = rt.pixels[sy * rt.m_Width + sx];
                    }
                }
            }
        }
    }

    public class RenderTexture : Texture
    {
        private static readonly List<RenderTexture> s_Pool = new List<RenderTexture>();

        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            Resize(width, height);
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            // Pooled textures are matched by width and height only, while Unity also matches
            // depth, format and the other descriptor settings.
            RenderTexture rt = s_Pool.Find(t => t.m_Width == width && t.m_Height == height);
            if (rt == null)
            {
                return new RenderTexture(width, height, depthBuffer);
            }
            s_Pool.Remove(rt);
            return rt;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null && !s_Pool.Contains(temp))
            {
                s_Pool.Add(temp);
            }
        }

        public static void ResetStandIn()
        {
            s_Pool.Clear();
            active = null;
        }
    }

    public static class Graphics
    {
        /// <summary>
        /// Copies with nearest-pixel sampling and no material and leaves RenderTexture.active
        /// unchanged, whereas Unity's Blit draws through a shader and makes dest the active render
        /// target.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            for (int y = 0; y < dest.m_Height; y++)
            {
                for (int x = 0; x < dest.m_Width; x++)
                {
                    int sx = source.m_Width == 0 ? 0 : x * source.m_Width / dest.m_Width;
                    int sy = source.m_Height == 0 ? 0 : y * source.m_Height / dest.m_Height;
                    dest.pixels[y * dest.m_Width + x] = source.pixels.Length == 0 ? default(Color) : source.pixels[sy * source.m_Width + sx];
                }
            }
        }
    }

    public static class ImageConversion
    {
        // Reads 8-bit, non-interlaced PNG files (grey, grey-alpha, RGB, RGBA); rows are stored bottom-up as Unity does.
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            try
            {
                // JPG data returns false here, though Unity's LoadImage also decodes JPG.
                if (data == null || data.Length < 8 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G')
                {
                    return false;
                }
                int w = 0, h = 0, type = 0, pos = 8;
                MemoryStream idat = new MemoryStream();
                while (pos + 8 <= data.Length)
                {
                    int len = (data[pos] << 24) | (data[pos + 1] << 16) | (data[pos + 2] << 8) | data[pos + 3];
                    string chunk = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                    if (chunk == "IHDR")
                    {
                        w = (data[pos + 8] << 24) | (data[pos + 9] << 16) | (data[pos + 10] << 8) | data[pos + 11];
                        h = (data[pos + 12] << 24) | (data[pos + 13] << 16) | (data[pos + 14] << 8) | data[pos + 15];
                        type = data[pos + 17];
                        if (data[pos + 16] != 8 || data[pos + 20] != 0)
                        {
                            return false;
                        }
                    }
                    else if (chunk == "IDAT")
                    {
                        idat.Write(data, pos + 8, len);
                    }
                    pos += 12 + len;
                }
                int bpp = type == 0 ? 1 : type == 4 ? 2 : type == 2 ? 3 : type == 6 ? 4 : 0;
                if (bpp == 0 || w <= 0 || h <= 0)
                {
                    return false;
                }
                idat.Position = 0;
                MemoryStream raw = new MemoryStream();
                using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
                {
                    z.CopyTo(raw);
                }
                byte[] b = raw.ToArray();
                int stride = w * bpp;
                byte[] prev = new byte[stride], cur = new byte[stride];
                tex.Resize(w, h);
                for (int y = 0; y < h; y++)
                {
                    int f = b[y * (stride + 1)];
                    for (int x = 0; x < stride; x++)
                    {
                        int a = x >= bpp ? cur[x - bpp] : 0, up = prev[x], c = x >= bpp ? prev[x - bpp] : 0;
                        int p = a + up - c, pa = System.Math.Abs(p - a), pb = System.Math.Abs(p - up), pc = System.Math.Abs(p - c);
                        int pred = f == 1 ? a : f == 2 ? up : f == 3 ? (a + up) / 2 : f == 4 ? (pa <= pb && pa <= pc ? a : pb <= pc ? up : c) : 0;
                        cur[x] = (byte)(b[y * (stride + 1) + 1 + x] + pred);
                    }
                    for (int x = 0; x < w; x++)
                    {
                        int i = x * bpp;
                        byte r = cur[i], g = bpp >= 3 ? cur[i + 1] : r, bl = bpp >= 3 ? cur[i + 2] : r;
                        byte al = bpp == 4 ? cur[i + 3] : bpp == 2 ? cur[i + 1] : (byte)255;
                        tex.pixels[(h - 1 - y) * w + x] = new Color32(r, g, bl, al);
                    }
                    byte[] t = prev;
                    prev = cur;
                    cur = t;
                }
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
