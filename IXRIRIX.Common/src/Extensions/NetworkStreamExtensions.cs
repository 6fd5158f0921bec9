/*
 * Reads from a NetworkStream only what is already buffered. ReadFullyAsync returns at once with an
 * empty array when nothing has arrived yet. WaitForDataAvailableAsync polls until data shows up,
 * so it can come first and ReadFullyAsync can then drain the data.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace IXRIRIX.Common.Extensions
{
    public static class NetworkStreamExtensions
    {
        public static async Task<byte[]> ReadFullyAsync(this NetworkStream ns, int chunk = 1024)
        {
            byte[] buffer = new byte[chunk];
            using (var memoryStream = new MemoryStream())
            {
                // The loop stops as soon as no bytes are buffered. A message still in transit can
                // therefore be returned only in part.
                while (ns.DataAvailable)
                {
                    var bytes = await ns.ReadAsync(buffer, 0, buffer.Length);
                    if (bytes > 0)
                    {
                        memoryStream.Write(buffer, 0, bytes);
                    }
                }
                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Polls about every millisecond. It never returns false: when the timeout (in
        /// milliseconds) runs out, it throws TimeoutException instead.
        /// </summary>
        public static async Task<bool> WaitForDataAvailableAsync(this NetworkStream ns, int timeout)
        {
            var sw = Stopwatch.StartNew();
            while (!ns.DataAvailable)
            {
                await Task.Delay(1);
                if (sw.ElapsedMilliseconds >= timeout)
                {
                    throw new TimeoutException($"No data within {timeout}");
                }
            }
            return true;
        }
    }
}
