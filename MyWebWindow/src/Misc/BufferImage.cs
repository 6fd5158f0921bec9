/*
 * Pairs raw image bytes with their MIME type so they can be loaded from a file and turned into a
 * data URI for HTML. FromFile reads the whole file at once.
 */
using System.IO;
using MyWebWindow.Utils;

namespace MyWebWindow.Misc
{
    public class BufferImage
    {
        public byte[] Buffer { get; }
        public string MimeType { get; }

        public static BufferImage FromFile(string fileName, string mimeType = "image/png")
        {
            return new BufferImage(File.ReadAllBytes(fileName), mimeType);
        }

        public BufferImage(byte[] buffer, string mimeType)
        {
            Buffer = buffer;
            MimeType = mimeType;
        }

        public string ToHtmlBase64()
        {
            return HtmlUtils.ToDataUri(Buffer, MimeType);
        }
    }
}
