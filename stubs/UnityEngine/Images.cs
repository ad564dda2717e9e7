// Stand-in of Unity's images (Texture2D, TextureFormat, ImageConversion, Sprite, ColorUtility), written for this project.
// PNG encoding and decoding are BigGustave's; the "screen" that ReadPixels reads is the main camera's background,
// since no renderer draws anything.
using System;
using System.Globalization;
using System.IO;
using BigGustave;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    public sealed class Texture2D : Object
    {
        internal int w, h;
        internal TextureFormat format;
        // Rows from the bottom up, as Unity counts y.
        internal Color32[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            w = width;
            h = height;
            format = textureFormat;
            pixels = new Color32[width * height];
        }

        public int width => w;

        public int height => h;

        // Coordinates outside the texture wrap around (the default wrap mode, Repeat).
        int Index(int x, int y) => ((y % h + h) % h) * w + (x % w + w) % w;

        public Color GetPixel(int x, int y) => pixels[Index(x, y)];

        public void SetPixel(int x, int y, Color color)
        {
            Color32 c = color;
            if (format == TextureFormat.RGB24)
                c.a = 255;
            pixels[Index(x, y)] = c;
        }

        // Uploads to the graphics card in Unity; the stand-in's pixels are already where GetPixel reads them.
        public void Apply()
        {
        }

        // Copies a rectangle of the screen (bottom-left origin) to (destX, destY). The screen shows the main
        // camera's background colour (black without a camera); what lies outside the screen is not read.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            Camera camera = Camera.main;
            Color background = camera != null ? camera.backgroundColor : new Color(0f, 0f, 0f, 1f);
            int x0 = (int)source.x, y0 = (int)source.y;
            for (int y = Math.Max(0, y0); y < Math.Min(Screen.height, y0 + (int)source.height); y++)
                for (int x = Math.Max(0, x0); x < Math.Min(Screen.width, x0 + (int)source.width); x++)
                {
                    int tx = destX + x - x0, ty = destY + y - y0;
                    if (tx >= 0 && tx < w && ty >= 0 && ty < h)
                        SetPixel(tx, ty, background);
                }
        }

        internal override Object CloneAsset()
        {
            Texture2D copy = (Texture2D)base.CloneAsset();
            copy.pixels = (Color32[])pixels.Clone();
            return copy;
        }
    }

    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            bool alpha = tex.format != TextureFormat.RGB24;
            PngBuilder builder = PngBuilder.Create(tex.w, tex.h, alpha);
            for (int y = 0; y < tex.h; y++)
                for (int x = 0; x < tex.w; x++)
                {
                    Color32 c = tex.pixels[y * tex.w + x];
                    builder.SetPixel(new Pixel(c.r, c.g, c.b, alpha ? c.a : (byte)255, false), x, tex.h - 1 - y);
                }
            return builder.Save();
        }

        // Replaces the texture's size and pixels with the image's; a PNG becomes an RGBA32 texture. Data that is no
        // PNG (BigGustave reads no other format) leaves the texture as it was and gives false.
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            Png png;
            try
            {
                png = Png.Open(new MemoryStream(data));
            }
            catch (Exception)
            {
                return false;
            }
            tex.w = png.Width;
            tex.h = png.Height;
            tex.format = TextureFormat.RGBA32;
            tex.pixels = new Color32[tex.w * tex.h];
            for (int y = 0; y < tex.h; y++)
                for (int x = 0; x < tex.w; x++)
                {
                    Pixel p = png.GetPixel(x, tex.h - 1 - y);
                    tex.pixels[y * tex.w + x] = new Color32(p.R, p.G, p.B, png.HasAlphaChannel ? p.A : (byte)255);
                }
            return true;
        }
    }

    public sealed class Sprite : Object
    {
        Sprite(Texture2D texture, Rect rect, Vector2 pivot)
        {
            this.texture = texture;
            this.rect = rect;
            this.pivot = pivot;
        }

        public Texture2D texture { get; }

        public Rect rect { get; }

        // In pixels from the rect's bottom-left corner, as Unity reports it.
        public Vector2 pivot { get; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null)
                return null;
            if (rect.x + rect.width > texture.width || rect.y + rect.height > texture.height)
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Could not create sprite ({0:F6}, {1:F6}, {2:F6}, {3:F6}) from a {4}x{5} texture.", rect.x, rect.y, rect.width, rect.height, texture.width, texture.height));
            if (pixelsPerUnit <= 0f)
                throw new ArgumentException("pixelsPerUnit must be set to a positive non-zero value.");
            return new Sprite(texture, rect, new Vector2(pivot.x * rect.width, pivot.y * rect.height));
        }
    }

    public static class ColorUtility
    {
        // "#RGB", "#RGBA", "#RRGGBB" or "#RRGGBBAA" (the forms the scripts use); anything else gives false.
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 1f);
            if (string.IsNullOrEmpty(htmlString) || htmlString[0] != '#')
                return false;
            string hex = htmlString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
                hex = string.Concat(Array.ConvertAll(hex.ToCharArray(), c => new string(c, 2)));
            if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out uint value))
                return false;
            if (hex.Length == 6)
                value = value << 8 | 0xFF;
            color = new Color32((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
            return true;
        }
    }
}
