using System;
using System.IO;
using System.Threading;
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

        // Hands each chunk read to onData (buffer, bytes read) until the stream ends or ct is cancelled.
        public static async Task ReadForeverAsync(this Stream stream, CancellationToken ct, Func<byte[], int, Task> onData, int chunk = 8192)
        {
            var buffer = new byte[chunk];
            var end = ct.WhenCanceled();
            while (true)
            {
                // A socket read does not end on cancellation by itself, hence the race with it.
                var readTask = stream.ReadAsync(buffer, 0, buffer.Length, ct);
                if (await Task.WhenAny(readTask, end) == end)
                    ct.ThrowIfCancellationRequested();
                var read = await readTask;
                if (read == 0)
                    return;
                await onData(buffer, read);
            }
        }
    }
}
