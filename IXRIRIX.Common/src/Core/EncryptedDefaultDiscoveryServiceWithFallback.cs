/*
 * Fetches branding from the discovery result's URL and accepts either an encrypted envelope or
 * plain branding text.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Common.Core
{
    public class EncryptedDefaultDiscoveryServiceWithFallback : DefaultDiscoveryService
    {
        public class EncryptedResponse
        {
            [JsonProperty("iv")]
            public string Iv { get; set; }
            [JsonProperty("value")]
            public string Value { get; set; }
            [JsonProperty("mac")]
            public string Mac { get; set; }
            [JsonProperty("tag")]
            public string Tag { get; set; }
        }

        /// <summary>
        /// The HTTP fetch sits outside the try, so network failures propagate to the caller. The
        /// body is first read as base64 JSON holding an IV and ciphertext, which is decrypted with
        /// a fixed key and that IV. If decoding, deserializing, decrypting or parsing throws, the
        /// raw body is parsed as plain branding instead.
        /// </summary>
        public override async Task<DiscoveryJsonBranding> FetchBranding(DiscoveryResult dr)
        {
            var value = await HttpClient.Value.GetStringAsync(dr.BrandingUrl);
            try
            {
                var encrypted = value.FromBase64String().DeserializeFromJson<EncryptedResponse>();
                return DiscoveryJsonBranding.LoadFromPlainString(encrypted.Value.Decrypt("<BRANDING_DECRYPTION_KEY>", encrypted.Iv.FromBase64()));
            }
            catch
            {
                return DiscoveryJsonBranding.LoadFromPlainString(value);
            }
        }
    }
}
