using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace IXRIRIX.Common.Networking
{
    /// <summary>
    /// Streams a download into the given stream and reports (total size, bytes so far, percent);
    /// total and percent are null when the server sends no length.
    /// </summary>
    public class HttpClientDownloadWithProgress
    {
        private readonly HttpClient _httpClient;

        public HttpClientDownloadWithProgress(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task Download(string url, Stream output, CancellationToken cancellationToken, Action<long?, long, double?> onProgress = null)
        {
            using (var response = await _httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                var total = response.Content.Headers.ContentLength;
                using (var input = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                {
                    var buffer = new byte[81920];
                    long done = 0;
                    int read;
                    while ((read = await input.ReadAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false)) > 0)
                    {
                        await output.WriteAsync(buffer, 0, read, cancellationToken).ConfigureAwait(false);
                        done += read;
                        onProgress?.Invoke(total, done, total > 0 ? Math.Round(100.0 * done / total.Value, 2) : null);
                    }
                }
            }
        }
    }
}
