/*
 * Carries an outgoing HTTP request message as event data, exposing it read-only.
 */
using System.Net.Http;

namespace Device.Xsi.Client.EventArgs
{
    public class HttpRequestEventArgs
    {
        public HttpRequestEventArgs(HttpRequestMessage request) => Request = request;

        public HttpRequestMessage Request { get; }
    }
}
