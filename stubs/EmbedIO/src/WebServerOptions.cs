// Stand-in for EmbedIO.WebServerOptions: the URL prefixes, listener mode and TLS certificate of a WebServer.
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace EmbedIO
{
    public sealed class WebServerOptions
    {
        internal string[] UrlPrefixes { get; private set; } = new string[0];

        internal HttpListenerMode Mode { get; private set; }

        internal X509Certificate2 Certificate { get; private set; }

        public WebServerOptions WithUrlPrefixes(IEnumerable<string> urlPrefixes)
        {
            UrlPrefixes = urlPrefixes.ToArray();
            return this;
        }

        public WebServerOptions WithMode(HttpListenerMode mode)
        {
            Mode = mode;
            return this;
        }

        public WebServerOptions WithCertificate(X509Certificate2 certificate)
        {
            Certificate = certificate;
            return this;
        }
    }
}
