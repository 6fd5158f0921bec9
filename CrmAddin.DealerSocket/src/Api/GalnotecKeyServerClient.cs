/*
 * Fetches a key set from a key server and keeps it for later reads. GetKeyValues posts the access
 * key with the API-key header, then stores the public key, vendor name and dealer ids from the
 * JSON reply. The reply's private key is decrypted first with the decryption key given to the
 * constructor. The properties return nothing useful until GetKeyValues has finished.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Utils;
namespace CrmAddin.DealerSocket.Api
{
    internal class GalnotecKeyServerClient : BaseJsonApiClient
    {
        private string _publicKey;
        private string _privateKey;
        private string _vendorName;
        private string _KeyServerApiKey;
        private string _DecryptionKey;
        /// <summary>
        /// The URL is built on each read from _apiName, so it ends with "/token/dealersocket".
        /// </summary>
        private string _keyServerUrl
        {
            get { return $"https://key-server.example/token/{_apiName}"; }
        }
        private string _apiName = "dealersocket";
        private List<string> _dealerIds = new List<string>();

        public string PublicKey { get { return _publicKey; } }
        public string PrivateKey { get { return _privateKey; } }
        public string VendorName { get { return _vendorName; } }
        /// <summary>
        /// Gives the first dealer id, or an empty string when GetKeyValues has not run or returned
        /// no ids.
        /// </summary>
        public string DealerId
        {
            get
            {
                if (!_dealerIds.Any())
                    return "";

                return _dealerIds[0];
            }
        }

        public GalnotecKeyServerClient(HttpClient httpClient, string KeyServerApiKey, string DecryptionKey) : base(httpClient)
        {
            _KeyServerApiKey = KeyServerApiKey;
            _DecryptionKey = DecryptionKey;
        }

        /// <summary>
        /// Returns true once every field is stored; the method has no false path of its own.
        /// </summary>
        internal async Task<bool> GetKeyValues(string accessKey)
        {
            var p = new { accessKey = accessKey };
            var headers = new List<KeyValuePair<string, string>>
			{
				new KeyValuePair<string, string>("x-api-key", _KeyServerApiKey)
			};

            var results = await PostAsync<JObject>(_keyServerUrl, JObject.FromObject(p), headers).ConfigureAwait(false);

            _publicKey = (string)results["publicKey"];
            _privateKey = Decrypt((string)results["privateKey"]);
            _vendorName = (string)results["vendorName"];
            // A fresh list replaces the old one, so ids from an earlier call never mix with the
            // new reply.
            _dealerIds = new List<string>();
            foreach (var val in results["dealerIds"])
            {
                _dealerIds.Add((string)val);
            }

            return true;
        }

        /// <summary>
        /// Reads each pair of hex digits as one byte, e.g. "0aff" becomes {0x0A, 0xFF}; the string
        /// needs an even number of digits.
        /// </summary>
        private byte[] ConvertFromHexString(string hexString)
        {
            return Enumerable.Range(0, hexString.Length)
                             .Where(x => x % 2 == 0)
                             .Select(x => Convert.ToByte(hexString.Substring(x, 2), 16))
                             .ToArray();
        }

        /// <summary>
        /// Expects "iv:ciphertext" with both halves in hex. The key is the UTF-8 bytes of the
        /// decryption key string, and the plain bytes are read back as UTF-8.
        /// </summary>
        private string Decrypt(string value)
        {
            var key = _DecryptionKey;
            var parts = value.Split(':');
            var decipherText = ConvertFromHexString(parts[1]);
            var iv = ConvertFromHexString(parts[0]);
            var message = EncryptionUtils.Decrypt(decipherText, Encoding.UTF8.GetBytes(key), iv);
            return Encoding.UTF8.GetString(message);
        }
    }
}
