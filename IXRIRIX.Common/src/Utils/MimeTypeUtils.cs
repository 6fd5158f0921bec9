using System.Web;
using IXRIRIX.Common.Graphics;

namespace IXRIRIX.Common.Utils
{
    public static class MimeTypeUtils
    {
        // Extension such as ".png" (or a file name) to its MIME type; unknown ones give application/octet-stream.
        public static string GetMimeType(string extension)
        {
            return MimeMapping.GetMimeMapping("file" + extension);
        }

        // Sniffs the image format from the leading bytes.
        public static string GetImageMimeType(byte[] data)
        {
            return RawImage.DetectMimeType(data ?? new byte[0]);
        }
    }
}
