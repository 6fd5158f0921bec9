/*
 * Holds one resource as text, as bytes with an encoding, or as a url reference, each set by its
 * own constructor while the other forms stay null.
 */
using System;
using System.Text;
using MyWebWindow.Utils;

namespace MyWebWindow
{
    public class Resource
    {
        public string Url { get; }

        public Resource(string text, string mimeType)
        {
            Text = text;
            MimeType = mimeType;
        }

        public Resource(byte[] binary, string mimeType, Encoding e = null)
        {
            Binary = binary;
            MimeType = mimeType;
            // The bytes are decoded as UTF-8 by GetStringRepresentation unless another encoding is
            // given.
            Encoding = e ?? Encoding.UTF8;
        }

        public Resource(string url)
        {
            Url = url;
        }

        public string Text { get; }

        public string MimeType { get; }

        public byte[] Binary { get; }

        public Encoding Encoding { get; }

        public string GetStringRepresentation()
        {
            // Text wins when set; otherwise Binary is decoded with Encoding.
            return Text ?? Encoding.GetString(Binary);
        }

        public string ToDataUri()
        {
            if (IsUrl)
            {
                throw new InvalidOperationException("Url!");
            }
            // Text, even when empty, takes the text branch.
            if (Text != null)
            {
                return HtmlUtils.ToDataUri(Text, MimeType);
            }
            return HtmlUtils.ToDataUri(Binary, MimeType);
        }

        /// <summary>
        /// An empty Url counts as not a url.
        /// </summary>
        public bool IsUrl => !string.IsNullOrEmpty(Url);

        /// <summary>
        /// Case-insensitive: "Text/HTML" is true, while "application/json" and a null MimeType are
        /// false.
        /// </summary>
        public bool IsTextMimeType => MimeType != null && MimeType.StartsWith("text/", StringComparison.OrdinalIgnoreCase);
    }
}
