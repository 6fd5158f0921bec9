/*
 * Creates an HttpClient over a new HttpClientHandler, passing that handler through an optional
 * callback first.
 */
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace IXRIRIX.Common.Networking
{
    public class DefaultHttpClientFactory : IHttpClientFactory
    {
        public virtual HttpClient CreateHttpClient(System.Func<HttpClientHandler, HttpMessageHandler> callback = null)
        {
            var handler = new HttpClientHandler();        
            // The callback may wrap the handler or return a different one; the client uses
            // whatever it returns.
            return new HttpClient(callback == null ? handler : callback(handler));
        }    
    }
}
