using System.IO;
using System.Threading.Tasks;

namespace IXRIRIX.Common.Extensions
{
    public static class StreamExtensions
    {
        public static byte[] ReadFully(this Stream stream)
        {
            using (var memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }

        // Reads the stream to its end, chunk bytes at a time (a request body, a downloaded photo).
        public static async Task<byte[]> ReadFullyAsync(this Stream stream, int chunk = 1024)
        {
            byte[] buffer = new byte[chunk];
            using (var memoryStream = new MemoryStream())
            {
                int read;
                while ((read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    memoryStream.Write(buffer, 0, read);
                }
                return memoryStream.ToArray();
            }
        }
    }
}
