// Stand-in for UnityEngine (the engine is not rebuilt here): textures and images. A Texture2D
// keeps its pixels in memory (row 0 at the bottom, as in the engine); PNG/JPG go through SkiaSharp.
// There is no renderer: ReadPixels, Camera.Render and screenshots give blank pixels.
using System;
using System.IO;
using System.Runtime.InteropServices;
using SkiaSharp;

namespace UnityEngine
{
    /// <summary>
    /// Pixels live only in a managed Color32 array, and SkiaSharp turns them into and out of
    /// PNG/JPG bytes. The format only decides whether new pixels start opaque black (RGB24) or
    /// fully transparent.
    /// </summary>
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
    }

    public class Texture : Object
    {
        public virtual int width
        {
            get { return 0; }
        }

        public virtual int height
        {
            get { return 0; }
        }
    }

    public sealed class Texture2D : Texture
    {
        private int _width;
        private int _height;
        private Color32[] _pixels;
        private TextureFormat _format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// mipChain is ignored and no mipmap levels are made, unlike Unity.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            _format = textureFormat;
            Reset(width, height);
        }

        public override int width
        {
            get { return _width; }
        }

        public override int height
        {
            get { return _height; }
        }

        public void Apply()
        {
        }

        /// <summary>
        /// No renderer here: the pixels are left as they are (blank). As in the engine, a source
        /// outside the active render texture (or the screen) is logged as an error.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture active = RenderTexture.active;
            int width = active != null ? active.width : Screen.width;
            int height = active != null ? active.height : Screen.height;
            if (source.x < 0f || source.y < 0f || source.x + source.width > width || source.y + source.height > height)
            {
                Debug.LogError("Trying to read pixels out of bounds of the " + width + "x" + height + " source");
            }
        }

        internal override Object CloneCore()
        {
            var copy = (Texture2D)base.CloneCore();
            copy._pixels = (Color32[])_pixels.Clone();
            return copy;
        }

        /// <summary> Decodes PNG/JPG data into this texture, resizing it; false on bad data. </summary>
        internal bool Decode(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }
            using (var codec = SKCodec.Create(new MemoryStream(data)))
            {
                if (codec == null)
                {
                    return false;
                }
                var info = new SKImageInfo(codec.Info.Width, codec.Info.Height, SKColorType.Rgba8888, SKAlphaType.Unpremul);
                using (SKBitmap bitmap = SKBitmap.Decode(codec, info))
                {
                    if (bitmap == null)
                    {
                        return false;
                    }
                    _format = TextureFormat.RGBA32;
                    Reset(bitmap.Width, bitmap.Height);
                    byte[] bytes = bitmap.Bytes;
                    int rowBytes = bitmap.RowBytes;
                    for (int y = 0; y < _height; y++)
                    {
                        int src = (_height - 1 - y) * rowBytes;
                        for (int x = 0; x < _width; x++, src += 4)
                        {
                            _pixels[y * _width + x] = new Color32(bytes[src], bytes[src + 1], bytes[src + 2], bytes[src + 3]);
                        }
                    }
                }
            }
            return true;
        }

        internal byte[] Encode()
        {
            // The PNG always has four channels with alpha, even for an RGB24 texture. For such a
            // texture Unity writes a PNG without alpha.
            var info = new SKImageInfo(_width, _height, SKColorType.Rgba8888, SKAlphaType.Unpremul);
            using (var bitmap = new SKBitmap(info))
            {
                var bytes = new byte[_width * _height * 4];
                int dst = 0;
                for (int y = _height - 1; y >= 0; y--)
                {
                    for (int x = 0; x < _width; x++)
                    {
                        Color32 c = _pixels[y * _width + x];
                        bytes[dst++] = c.r;
                        bytes[dst++] = c.g;
                        bytes[dst++] = c.b;
                        bytes[dst++] = c.a;
                    }
                }
                Marshal.Copy(bytes, 0, bitmap.GetPixels(), bytes.Length);
                using (SKData png = bitmap.Encode(SKEncodedImageFormat.Png, 100))
                {
                    return png.ToArray();
                }
            }
        }

        private void Reset(int width, int height)
        {
            _width = Math.Max(1, width);
            _height = Math.Max(1, height);
            _pixels = new Color32[_width * _height];
            if (_format == TextureFormat.RGB24)
            {
                Array.Fill(_pixels, new Color32(0, 0, 0, 255));
            }
        }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            return tex.Decode(data);
        }

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            return tex.Encode();
        }
    }

    public class RenderTexture : Texture
    {
        private readonly int _width;
        private readonly int _height;

        public RenderTexture(int width, int height, int depth)
        {
            _width = width;
            _height = height;
        }

        public static RenderTexture active { get; set; }

        public override int width
        {
            get { return _width; }
        }

        public override int height
        {
            get { return _height; }
        }
    }

    public static class ScreenCapture
    {
        /// <summary> Writes a blank PNG of the screen size (times superSize when above 1). </summary>
        public static void CaptureScreenshot(string filename, int superSize)
        {
            int scale = Math.Max(1, superSize);
            var texture = new Texture2D(Screen.width * scale, Screen.height * scale, TextureFormat.RGB24, false);
            // The file is written before this returns. Unity instead captures at the end of the
            // frame and saves afterwards.
            File.WriteAllBytes(filename, texture.EncodeToPNG());
        }
    }

    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        /// <summary> Rect and pivot are not kept: nothing is drawn here. </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The texture argument is dropped as well.
            return new Sprite();
        }
    }
}
