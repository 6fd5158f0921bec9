/*
 * Declares the HttpClient factory contract and a settable static default.
 */
using System.Net.Http;

namespace IXRIRIX.Common.Networking
{
    public interface IHttpClientFactory
    {
        HttpClient CreateHttpClient(System.Func<HttpClientHandler, HttpMessageHandler> callback = null);
    }
    public static class HttpClientFactory
    {
        /// <summary>
        /// Assigning this changes the factory for later readers of Default.
        /// </summary>
        public static IHttpClientFactory Default { get; set; } = new DefaultHttpClientFactory();
    }
}
