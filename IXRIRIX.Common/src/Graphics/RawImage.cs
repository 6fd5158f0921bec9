using System;
using System.IO;

namespace IXRIRIX.Common.Graphics
{
    // An encoded image (PNG, JPEG, ...) with its MIME type; engines decode it through CreateImage.
    [Serializable]
    public class RawImage
    {
        public byte[] Buffer { get; }
        public string MimeType { get; }

        public RawImage(byte[] buffer, string mimeType = null)
        {
            Buffer = buffer ?? throw new ArgumentNullException(nameof(buffer));
            MimeType = mimeType ?? DetectMimeType(buffer);
        }

        public static RawImage FromStream(Stream stream)
        {
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return new RawImage(ms.ToArray());
            }
        }

        // Null when the current branding has no value under the key.
        public static RawImage FromBranding(string name)
        {
            return Branding.Branding.Current.TryGet(name, out var value) && value is byte[] bytes ? new RawImage(bytes) : null;
        }

        public IImage CreateImage() => GraphicsEngine.Default.CreateImage(this);

        internal static string DetectMimeType(byte[] b)
        {
            bool StartsWith(params byte[] sig)
            {
                if (b.Length < sig.Length) return false;
                for (var i = 0; i < sig.Length; i++) if (b[i] != sig[i]) return false;
                return true;
            }
            if (StartsWith(0x89, 0x50, 0x4E, 0x47)) return "image/png";
            if (StartsWith(0xFF, 0xD8, 0xFF)) return "image/jpeg";
            if (StartsWith(0x47, 0x49, 0x46, 0x38)) return "image/gif";
            if (StartsWith(0x42, 0x4D)) return "image/bmp";
            if (StartsWith(0x00, 0x00, 0x01, 0x00)) return "image/x-icon";
            if (StartsWith(0x3C)) return "image/svg+xml";
            return "application/octet-stream";
        }
    }
}
