// Stand-in for UnityEngine.Texture, Texture2D, TextureFormat and RenderTexture (Unity engine): textures
// hold their pixels (row 0 at the bottom, as Unity's); ReadPixels gives blank pixels (no renderer here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
    }

    public class Texture : Object
    {
        [SerializeField] internal int m_Width;
        [SerializeField] internal int m_Height;

        protected Texture()
        {
            name = "";
        }

        public virtual int width => m_Width;
        public virtual int height => m_Height;
    }

    public sealed class Texture2D : Texture
    {
        [SerializeField] private TextureFormat m_Format = TextureFormat.RGBA32;
        [SerializeField] private bool m_MipChain = true;
        /// <summary>Pixels row by row from the bottom row up, as Unity keeps them.</summary>
        [SerializeField] internal Color32[] m_Pixels = new Color32[0];

        private Texture2D() { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            m_Format = format;
            m_MipChain = mipChain;
            SetSize(width, height);
        }

        public TextureFormat format => m_Format;

        /// <summary>Gives the texture a new size with all pixels transparent.</summary>
        internal void SetSize(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color32[Math.Max(0, width) * Math.Max(0, height)];
        }

        public void SetPixels32(Color32[] colors) => Array.Copy(colors, m_Pixels, Math.Min(colors.Length, m_Pixels.Length));

        /// <summary>Uploads the pixels to the graphics card in Unity; the pixels here are already the texture.</summary>
        public void Apply() { }

        /// <summary>
        /// Copies the source rectangle of the active render target (RenderTexture.active, or the
        /// screen) to destX, destY. Nothing is drawn here, so the copied pixels are transparent.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            int w = (int)source.width, h = (int)source.height;
            var blank = new Color32(0, 0, 0, 0);
            for (int y = 0; y < h; y++)
            {
                int ty = destY + y;
                if (ty < 0 || ty >= m_Height) continue;
                for (int x = 0; x < w; x++)
                {
                    int tx = destX + x;
                    if (tx >= 0 && tx < m_Width) m_Pixels[ty * m_Width + tx] = blank;
                }
            }
        }

        /// <summary>
        /// Packs the textures into this one, which takes the atlas size: shelves of textures sorted
        /// by height, in the power-of-two atlas of least area that fits (the widest of equal ones);
        /// when none fits in maximumAtlasSize the textures are halved until they fit. Returns each
        /// texture's place in UV coordinates (0..1).
        /// </summary>
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize = 2048, bool makeNoLongerReadable = false)
        {
            int n = textures.Length;
            if (n == 0)
            {
                return new Rect[0];
            }
            int divisor = 1;
            int[] w = new int[n], h = new int[n];
            int atlasW, atlasH;
            Place[] places;
            while (true)
            {
                for (int i = 0; i < n; i++)
                {
                    w[i] = Math.Max(1, textures[i].width / divisor);
                    h[i] = Math.Max(1, textures[i].height / divisor);
                }
                if (TryLayout(w, h, padding, maximumAtlasSize, out atlasW, out atlasH, out places) || w.All(x => x == 1) && h.All(x => x == 1))
                {
                    break;
                }
                divisor *= 2;
            }
            SetSize(atlasW, atlasH);
            var rects = new Rect[n];
            for (int i = 0; i < n; i++)
            {
                Texture2D src = textures[i];
                for (int y = 0; y < h[i]; y++)
                {
                    int sy = y * src.height / h[i];
                    int ty = places[i].y + y;
                    if (ty >= atlasH) continue;
                    for (int x = 0; x < w[i]; x++)
                    {
                        int sx = x * src.width / w[i];
                        int tx = places[i].x + x;
                        if (tx < atlasW) m_Pixels[ty * atlasW + tx] = src.m_Pixels[sy * src.width + sx];
                    }
                }
                rects[i] = new Rect((float)places[i].x / atlasW, (float)places[i].y / atlasH, (float)w[i] / atlasW, (float)h[i] / atlasH);
            }
            return rects;
        }

        private struct Place
        {
            public int x, y;
        }

        private static bool TryLayout(int[] w, int[] h, int padding, int maxSize, out int atlasW, out int atlasH, out Place[] places)
        {
            int n = w.Length;
            int[] order = Enumerable.Range(0, n).OrderByDescending(i => h[i]).ThenByDescending(i => w[i]).ToArray();
            atlasW = atlasH = 0;
            places = null;
            long bestArea = long.MaxValue;
            int widest = NextPowerOfTwo(w.Max());
            for (int width = LargestPowerOfTwoAtMost(maxSize); width >= widest && width > 0; width /= 2)
            {
                var placed = new Place[n];
                int x = 0, y = 0, shelf = 0;
                foreach (int i in order)
                {
                    if (x > 0 && x + w[i] > width)
                    {
                        y += shelf + padding;
                        x = 0;
                        shelf = 0;
                    }
                    placed[i] = new Place { x = x, y = y };
                    x += w[i] + padding;
                    shelf = Math.Max(shelf, h[i]);
                }
                int height = NextPowerOfTwo(y + shelf);
                if (height > maxSize) continue;
                long area = (long)width * height;
                if (area < bestArea)
                {
                    bestArea = area;
                    atlasW = width;
                    atlasH = height;
                    places = placed;
                }
            }
            return places != null;
        }

        private static int NextPowerOfTwo(int v)
        {
            int p = 1;
            while (p < v) p *= 2;
            return p;
        }

        private static int LargestPowerOfTwoAtMost(int v)
        {
            int p = 1;
            while (p * 2 <= v) p *= 2;
            return v < 1 ? 0 : p;
        }
    }

    public class RenderTexture : Texture
    {
        [SerializeField] private int m_Depth;

        private RenderTexture() { }

        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
            m_Depth = depth;
        }

        public int depth => m_Depth;

        /// <summary>The render target that ReadPixels reads from; null is the screen.</summary>
        public static RenderTexture active { get; set; }
    }
}
