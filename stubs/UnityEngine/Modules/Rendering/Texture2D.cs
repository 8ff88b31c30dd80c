// Stand-in for Unity's Texture, Texture2D and TextureFormat (UnityEngine): a pixel buffer in
// memory. ReadPixels copies from the screen, which draws nothing and so reads as opaque black;
// EncodeToPNG writes the buffer as a real PNG file image.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
    }

    public abstract class Texture : Object
    {
        public abstract int width { get; }

        public abstract int height { get; }
    }

    public class Texture2D : Texture
    {
        private readonly int _width;
        private readonly int _height;

        // RGBA, 4 bytes a pixel, row 0 at the bottom as in Unity.
        private readonly byte[] _pixels;

        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            _width = width;
            _height = height;
            format = textureFormat;
            _pixels = new byte[width * height * 4];
        }

        // Instantiate of a texture gives its own pixels.
        protected internal override Object CloneAsset()
        {
            var copy = new Texture2D(_width, _height, format, false);
            Array.Copy(_pixels, copy._pixels, _pixels.Length);
            return copy;
        }

        public override int width
        {
            get { return _width; }
        }

        public override int height
        {
            get { return _height; }
        }

        public TextureFormat format { get; }

        // Copies the screen's pixels in source (screen pixels, origin bottom-left) to the texture
        // at (destX, destY). What falls outside the screen or the texture is left as it was.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            int x0 = Mathf.Max(0, Mathf.FloorToInt(source.x));
            int y0 = Mathf.Max(0, Mathf.FloorToInt(source.y));
            int x1 = Mathf.Min(Screen.width, Mathf.FloorToInt(source.x + source.width));
            int y1 = Mathf.Min(Screen.height, Mathf.FloorToInt(source.y + source.height));
            for (int sy = y0; sy < y1; sy++)
            {
                int ty = destY + sy - y0;
                if (ty < 0 || ty >= _height)
                {
                    continue;
                }
                for (int sx = x0; sx < x1; sx++)
                {
                    int tx = destX + sx - x0;
                    if (tx < 0 || tx >= _width)
                    {
                        continue;
                    }
                    int i = (ty * _width + tx) * 4;
                    _pixels[i] = 0;
                    _pixels[i + 1] = 0;
                    _pixels[i + 2] = 0;
                    _pixels[i + 3] = 255;
                }
            }
        }

        // Uploads the pixels to the graphics card in Unity; here the buffer is all there is.
        public void Apply()
        {
        }

        // An RGB PNG for formats without alpha, RGBA otherwise.
        public byte[] EncodeToPNG()
        {
            return PngEncoder.Encode(_width, _height, _pixels, format != TextureFormat.RGB24);
        }
    }
}
