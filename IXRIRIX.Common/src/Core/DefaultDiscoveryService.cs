/*
 * Sends an access code to a configured discovery endpoint and gets back a branding URL, then
 * downloads and parses the branding JSON from that URL. Both requests share one HTTP client with a
 * five-second timeout. The client is created on first use, and Dispose releases it only if it was
 * ever created. Callers call PerformDiscovery first and pass its result to FetchBranding.
 */
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Networking;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace IXRIRIX.Common.Core
{
    public class DefaultDiscoveryService : IDiscoveryService, IDisposable
    {
        protected Lazy<HttpClient> HttpClient { get; }

        public DefaultDiscoveryService()
        {
            HttpClient = new Lazy<HttpClient>(() =>
            {
                var retval = HttpClientFactory.Default.CreateHttpClient(null);
                retval.Timeout = TimeSpan.FromSeconds(5);
                return retval;
            });
        }

        public virtual async Task<DiscoveryResult> PerformDiscovery(string productCode)
        {
            if (Uri.TryCreate(productCode, UriKind.Absolute, out var uri))
                productCode = uri.Host;

            var url = Branding.Branding.Other.DiscoveryUrl.Value;

            var req = new RequestDto()
            {
                Lookup = productCode,
                Product = "VENUS",
                Version = IXRIRIX.Common.UcEnvironment.Version.ToString()
            };

            // The request is sent to the discovery URL taken from branding settings, with the
            // current environment version added.
            var resp = await HttpClient.Value.PostJsonForResultAs<ResponseDto>(url, req, null, null);

            // A reply with "ok" false ends discovery with a message that can be shown to the user.
            if (!resp.Ok)
                throw new UserFriendlyException("That is not a valid Access Code. Please check with your provider and try again.");

            var retval = new DiscoveryResult()
            {
                BrandingUrl = resp.Data.BrandUrl
            };

            return retval;
        }

        public void Dispose()
        {
            // Checking IsValueCreated stops Dispose from creating a client only to dispose it.
            if (HttpClient.IsValueCreated)
                HttpClient.Value.Dispose();
        }

        public virtual async Task<DiscoveryJsonBranding> FetchBranding(DiscoveryResult dr)
        {
            // The branding text is downloaded with the same shared client and parsed as plain
            // JSON.
            return DiscoveryJsonBranding.LoadFromPlainString(await HttpClient.Value.GetStringAsync(dr.BrandingUrl));
        }

        public class RequestDto
        {
            [JsonProperty("lookup")]
            public string Lookup { get; set; }

            /// <summary>
            /// A null version is left out of the request body rather than sent as null.
            /// </summary>
            [JsonProperty("version", NullValueHandling = NullValueHandling.Ignore)]
            public string Version { get; set; }

            [JsonProperty("product")]
            public string Product { get; set; }
        }

        public class ResponseDto
        {
            [JsonProperty("ok")]
            public bool Ok { get; set; }

            [JsonProperty("data")]
            public DataDto Data { get; set; }
        }

        public class DataDto
        {
            [JsonProperty("brand_url")]
            public string BrandUrl { get; set; }
        }
    }
}
