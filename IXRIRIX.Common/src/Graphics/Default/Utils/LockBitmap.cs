using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace IXRIRIX.Common.Graphics.Default.Utils
{
    // Fast pixel access: LockBits copies the pixels out, UnlockBits writes them back into the bitmap.
    public class LockBitmap : IDisposable
    {
        private readonly Bitmap _source;
        private BitmapData _data;
        private byte[] _pixels;
        private int _depth;

        public LockBitmap(Bitmap source)
        {
            _source = source;
        }

        public int Width => _source.Width;
        public int Height => _source.Height;

        public void LockBits()
        {
            _depth = Image.GetPixelFormatSize(_source.PixelFormat);
            if (_depth != 8 && _depth != 24 && _depth != 32)
                throw new ArgumentException("Only 8, 24 and 32 bpp images are supported.");
            _data = _source.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.ReadWrite, _source.PixelFormat);
            _pixels = new byte[_data.Stride * Height];
            Marshal.Copy(_data.Scan0, _pixels, 0, _pixels.Length);
        }

        public void UnlockBits()
        {
            if (_data == null) return;
            Marshal.Copy(_pixels, 0, _data.Scan0, _pixels.Length);
            _source.UnlockBits(_data);
            _data = null;
        }

        public Color GetPixel(int x, int y)
        {
            var i = y * _data.Stride + x * _depth / 8;
            switch (_depth)
            {
                case 32: return Color.FromArgb(_pixels[i + 3], _pixels[i + 2], _pixels[i + 1], _pixels[i]);
                case 24: return Color.FromArgb(_pixels[i + 2], _pixels[i + 1], _pixels[i]);
                default: return Color.FromArgb(_pixels[i], _pixels[i], _pixels[i]);
            }
        }

        public void SetPixel(int x, int y, Color color)
        {
            var i = y * _data.Stride + x * _depth / 8;
            switch (_depth)
            {
                case 32:
                    _pixels[i] = color.B; _pixels[i + 1] = color.G; _pixels[i + 2] = color.R; _pixels[i + 3] = color.A;
                    break;
                case 24:
                    _pixels[i] = color.B; _pixels[i + 1] = color.G; _pixels[i + 2] = color.R;
                    break;
                default:
                    _pixels[i] = color.B;
                    break;
            }
        }

        public void Dispose()
        {
            UnlockBits();
        }
    }
}
