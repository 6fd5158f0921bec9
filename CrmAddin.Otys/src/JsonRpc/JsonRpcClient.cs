/*
 * Posts JSON-RPC requests to the relative path jservice.php through the HttpClient it is given,
 * and keeps the session token obtained at login. A client can only be obtained through
 * CreateClientAsync, which calls loginByUid with the API key and stores the returned string.
 * CallAsync then puts that token in front of each parameter list, and DownloadImageAsync appends
 * it to image URLs as sessionId. Login, transport and server-reported failures are each rethrown
 * as OtysException with its own message.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using IXRIRIX.Common;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Otys.JsonRpc
{
    internal class JsonRpcClient
    {
        /// <summary>
        /// Members that hold their type's default value (null, 0) are left out, so a call with null
        /// Params sends no params member.
        /// </summary>
        internal static JsonSerializerSettings SerializerSettings { get; } = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new SnakeCaseNamingStrategy() },
            DefaultValueHandling = DefaultValueHandling.Ignore
        };

        /// <summary>
        /// Null until CreateClientAsync stores the login result; CallAsync sends whatever value it
        /// holds as the first parameter.
        /// </summary>
        private string _token;
        private readonly HttpClient _http;

        private JsonRpcClient(HttpClient httpClient)
        {
            _http = httpClient;
        }

        /// <summary>
        /// Anonymously and asynchronously logs in with an API key.
        /// </summary>
        /// <param name="httpClient"></param>
        /// <param name="apikey"></param>
        internal static async Task<JsonRpcClient> CreateClientAsync(HttpClient httpClient, string apikey)
        {
            var client = new JsonRpcClient(httpClient);
            try
            {
                // No token exists yet, so login takes the anonymous path; a reply that cannot be
                // read as JSON is reported as a credentials problem.
                var loginResult = await client.CallAnonymousAsync<string>("loginByUid", new[] { apikey })
                    .ConfigureAwait(false);
                Logger.Debug("loginByUid ok");
                client._token = loginResult;

            }
            catch (JsonReaderException e)
            {
                throw new OtysException("Check your credentials and retry.", e);
            }
            return client;
        }

        internal async Task<T> CallAnonymousAsync<T>(string method, object[] args)
        {
            var jsonRpcCall = new JsonRpcCall(method, args);

            try
            {
                var result = await _http.PostJsonForResultAs<JsonRpcResult<T>>(
                    "jservice.php",
                    jsonRpcCall,
                    null,
                    SerializerSettings)
                    .ConfigureAwait(false);
                // Checked before Result is read, because an error reply carries no result and
                // would otherwise return default(T). The caller name logged inside is
                // CallAnonymousAsync, not the RPC method.
                EnsureSuccess(result);
                return result.Result;
            }
            catch (HttpResponseException e)
            {
                throw new OtysException("Check the address and retry.", e);
            }
        }

        private static void EnsureSuccess<T>(JsonRpcResult<T> result, [CallerMemberName] string caller = "")
        {
            if (result.Error != null)
            {
                Logger.Error(
                    $"Otys JSON RPC {caller} failed with error: {result.Error.Code} {result.Error.Message}");
                throw new OtysException(result.Error.Message ?? "Otys server returned an unknown error.");
            }
        }

        internal async Task<T> CallAsync<T>(string method, object[] args)
        {
            // The token always takes the first position: CallAsync("m", new object[] { x }) posts
            // params [token, x].
            return await CallAnonymousAsync<T>(method, new object[] { _token }.Concat(args).ToArray())
                .ConfigureAwait(false);
        }

        internal async Task<JObject> SearchAndReadAsync(string method, object searchParams)
        {
            // JObject.FromObject converts with a default serializer, not SerializerSettings, so
            // the search object's member names are fixed here and pass on unchanged; getTotalCount
            // stays as written.
            return await CallAsync<JObject>(method, new object[] { JObject.FromObject(searchParams) })
                .ConfigureAwait(false);
        }

        internal async Task<JValue> CreateObject(string method, object searchParams)
        {
            return await CallAsync<JValue>(method, new object[] { JObject.FromObject(searchParams) })
                .ConfigureAwait(false);
        }

        internal async Task<RawImage> DownloadImageAsync(string url)
        {
            try
            {
                // The URL must already carry a query string, since the token is joined with &; a
                // URL ending in ?id=5 gains &sessionId= followed by the token.
                using (var response = await _http.GetAsync($"{url}&sessionId={_token}"))
                {
                    // An error answer, such as a missing photo, gives no photo rather than failing
                    // the search or sync that asked for it.
                    if (!response.IsSuccessStatusCode)
                        return null;
                    return new RawImage(await response.Content.ReadAsByteArrayAsync());
                }
            }
            catch (WebException e)
            {
                throw new OtysException("Failed to download photo.", e);
            }
            catch (HttpRequestException e)
            {
                throw new OtysException("Failed to download photo.", e);
            }
        }
    }
}
