/*
 * Maps between file extensions and MIME types for a small fixed set, ignoring case. Unknown
 * extensions fall back to application/octet-stream, while unknown MIME types throw
 * NotSupportedException.
 */
using System;
using System.IO;

namespace MyWebWindow.Utils
{
    public static class MimeTypeHelper
    {
        public static string GuessExtensionByMimeTypes(string mimeType)
        {
            // Only PNG and GIF map back to an extension; a null mimeType throws from ToLower.
            switch (mimeType.ToLower())
            {
                case "image/png":
                    return ".png";
                case "image/gif":
                    return ".gif";
                default:
                    throw new NotSupportedException(mimeType);
            }
        }

        public static string GuessMimeTypeByExtension(string name)
        {
            // A name with no extension gives an empty string here and falls to the default.
            switch (Path.GetExtension(name).ToLower())
            {
                case ".css":
                    return "text/css";
                case ".html":
                case ".htm":
                    return "text/html";
                case ".js":
                    return "text/javascript";
                case ".png":
                    return "image/png";
                case ".gif":
                    return "image/gif";
                default:
                    return "application/octet-stream";
            }
        }
    }
}
