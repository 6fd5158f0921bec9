/*
 * Copies a stream from its current position to the end into a byte array in 16 KB chunks, leaving
 * the input stream open.
 */
using System.IO;

namespace MyWebWindow.Extensions
{
    public static class StreamExtensions
    {
        public static byte[] ReadFully(this Stream input)
        {
            var bytes = new byte[0x4000];
            using (var ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(bytes, 0, bytes.Length)) > 0)
                {
                    ms.Write(bytes, 0, read);
                }

                return ms.ToArray();
            }
        }
    }
}
