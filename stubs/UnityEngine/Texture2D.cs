// Stand-in for the engine's textures and sprites: Texture, Texture2D with real pixels (row 0 is the bottom), Sprite.
using System;
using StbImageSharp;

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }

    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        // Row by row from the bottom row up, as the engine orders pixels.
        Color32[] pixels;

        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color32[w * h];
        }

        // Out-of-range coordinates repeat or clamp by wrapMode, as the engine reads them.
        public Color GetPixel(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Clamp)
            {
                x = Math.Clamp(x, 0, width - 1);
                y = Math.Clamp(y, 0, height - 1);
            }
            else
            {
                x = ((x % width) + width) % width;
                y = ((y % height) + height) % height;
            }
            return pixels[y * width + x];
        }

        // Writes outside the texture are ignored.
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height)
                return;
            pixels[y * width + x] = color;
        }

        public Color[] GetPixels()
        {
            Color[] result = new Color[pixels.Length];
            for (int i = 0; i < pixels.Length; i++)
                result[i] = pixels[i];
            return result;
        }

        public void SetPixels(Color[] colors)
        {
            CheckSize(colors.Length);
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = colors[i];
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])pixels.Clone();
        }

        public void SetPixels32(Color32[] colors)
        {
            CheckSize(colors.Length);
            Array.Copy(colors, pixels, pixels.Length);
        }

        void CheckSize(int length)
        {
            if (length < pixels.Length)
                throw new ArgumentException("Array size must be at least width*height");
        }

        // Pixels live on the CPU side only, so there is nothing to upload.
        public void Apply()
        {
        }

        // Decodes a PNG or JPEG and takes its size; returns false and keeps the texture when the data is not an image.
        public bool LoadImage(byte[] data)
        {
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            Resize(image.Width, image.Height);
            byte[] d = image.Data;
            for (int y = 0; y < height; y++)
            {
                // The decoder gives the top row first.
                int src = (height - 1 - y) * width * 4;
                for (int x = 0; x < width; x++, src += 4)
                    pixels[y * width + x] = new Color32(d[src], d[src + 1], d[src + 2], d[src + 3]);
            }
            return true;
        }

        // Nothing is ever rendered here, so there is nothing to read back; the pixels stay as they are.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        // pivot is given as a fraction of the rect and kept in pixels; a sprite made here has 100 pixels a unit.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = 100 };
        }
    }
}
