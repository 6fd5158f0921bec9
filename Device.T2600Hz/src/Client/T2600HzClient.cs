/*
 * Calls a REST API over an HttpClient. Each account-scoped call builds its URL as BaseUrl +
 * "v2/accounts/" + AccountId + a resource path, so BaseUrl must end with a slash. It sends the
 * X-Auth-Token header built once in the constructor and deserializes the JSON reply into a DTO.
 * Authenticate sends no token header, so it can run on a client built with a null token. The
 * HttpClient is disposed only when this client created it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Device.T2600Hz.Client.DTO;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Utils;

namespace Device.T2600Hz.Client
{
    public class T2600HzClient : IDisposable
    {
        /// <summary>
        /// True only when the constructor created the HttpClient itself; an injected client belongs
        /// to the caller and Dispose leaves it open.
        /// </summary>
        private readonly bool _disposeHttpClient;
        /// <summary>
        /// Built once from the constructor's token and passed to every account-scoped request;
        /// Token is read-only, so using a different token needs a new client.
        /// </summary>
        private readonly Dictionary<string, string> _headers;

        public System.Net.Http.HttpClient HttpClient { get; }

        public string Token { get; }

        public string AccountId { get; }

        public string BaseUrl { get; }

        public T2600HzClient(
            string token,
            string accountId,
            string baseUrl,
            System.Net.Http.HttpClient httpClient = null)
        {
            AccountId = accountId;
            BaseUrl = baseUrl;

            Token = token;
            _headers = DictionaryUtils.CreateStringDictionaryAndAdd("X-Auth-Token", Token);

            HttpClient = httpClient ?? HttpClientFactory.Default.CreateHttpClient();
            // Records ownership: null means a client was created here and must be disposed by
            // Dispose.
            _disposeHttpClient = httpClient == null;
        }

        /// <summary>
        /// Sends a PUT to v2/user_auth with body
        /// {"data":{"credentials":&lt;hash&gt;,"account_name":&lt;name&gt;}}, where the hash comes
        /// from HashUtils.Md5 over username and password joined by a colon, e.g. "u1" and "p1" hash
        /// the string "u1:p1". No auth header is sent.
        /// </summary>
        public Task<AuthenticateResponseDto> Authenticate(string accountName, string username, string password)
        {
            var content = new JObject
            {
                {
                    "data", new JObject
                    {
                        {
                            "credentials",
                            HashUtils.Md5($"{username}:{password}")
                        },
                        {
                            "account_name", accountName
                        }
                    }
                }
            };

            return HttpClient.SendJsonForResultAs<AuthenticateResponseDto>(System.Net.Http.HttpMethod.Put, BaseUrl + "v2/user_auth", content);
        }

        public Task<GetUserResponseDto> GetUser(string userId)
        {
            return HttpClient.GetForResultAs<GetUserResponseDto>(BaseUrl + "v2/accounts/" + AccountId + "/users/" + userId, _headers);
        }

        public async Task<RawImage> GetPhoto(string userId)
        {
            HttpClient.GetForResultAs<GetUserResponseDto>(BaseUrl + "v2/accounts/" + AccountId + "/users/" + userId + "/photo", _headers);

            using (var response = await HttpClient.GetAsync("todo"))
            {
                // A non-success status yields null rather than an exception.
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }

                return new RawImage(await response.Content.ReadAsByteArrayAsync(), response.Content.Headers.ContentType.MediaType);
            }
        }

        public Task<GetUserDevicesResponseDto> GetUserDevices(string userId)
        {
            return HttpClient.GetForResultAs<GetUserDevicesResponseDto>(BaseUrl + "v2/accounts/" + AccountId + "/users/" + userId + "/devices", _headers);
        }

        public Task<GetDeviceResponseDto> GetDevice(string deviceId)
        {
            return HttpClient.GetForResultAs<GetDeviceResponseDto>(BaseUrl + "v2/accounts/" + AccountId + "/devices/" + deviceId, _headers);
        }

        public Task<GetUsersResponseDto> GetUsers()
        {
            return HttpClient.GetForResultAs<GetUsersResponseDto>(BaseUrl + "v2/accounts/" + AccountId + "/users", _headers);
        }

        public Task<GetDevicesResponseDto> GetDevices()
        {
            return HttpClient.GetForResultAs<GetDevicesResponseDto>(BaseUrl + "v2/accounts/" + AccountId + "/devices", _headers);
        }

        public Task<GetContactsResponseDto> GetContacts()
        {
            return HttpClient.GetForResultAs<GetContactsResponseDto>(BaseUrl + "v2/accounts/" + AccountId + "/contact_list", _headers);
        }

        /// <summary>
        /// Fetches call records for one user of the account.
        /// </summary>
        public Task<GetCdrsResponseDto> GetCdrs(string userId)
        {
            return HttpClient.GetForResultAs<GetCdrsResponseDto>(BaseUrl + "v2/accounts/" + AccountId + "/users/" + userId + "/cdrs", _headers);
        }

        /// <summary>
        /// Requests the call with a GET, not a POST, with the destination as the last path segment,
        /// e.g. device "d1" and destination "100" give .../devices/d1/quickcall/100.
        /// </summary>
        public Task<QuickCallResponseDto> MakeCall(string deviceId, string destination)
        {
            return HttpClient.GetForResultAs<QuickCallResponseDto>(BaseUrl + "v2/accounts/" + AccountId + "/devices/" + deviceId + "/quickcall/" + destination, _headers);
        }

        /// <summary>
        /// POSTs {"data":{"action":"hangup"}} to the channel resource; TransferBlind uses the same
        /// URL with a different action.
        /// </summary>
        public Task<GeneralResponseDto> Hangup(string channel)
        {
            var content = new JObject
            {
                {
                    "data", new JObject
                    {
                        {
                            "action",
                            "hangup"
                        }
                    }
                }
            };

            return HttpClient.PostJsonForResultAs<GeneralResponseDto>(BaseUrl + "v2/accounts/" + AccountId + "/channels/" + channel, content, _headers);
        }

        /// <summary>
        /// POSTs {"data":{"action":"transfer","target":destination}} to the channel, moving the
        /// call to the destination without a consultation step.
        /// </summary>
        public Task<GeneralResponseDto> TransferBlind(string channel, string destination)
        {
            var content = new JObject
            {
                {
                    "data", new JObject
                    {
                        {
                            "action",
                            "transfer"
                        },
                        {
                            "target",
                            destination
                        }
                    }
                }
            };

            return HttpClient.PostJsonForResultAs<GeneralResponseDto>(BaseUrl + "v2/accounts/" + AccountId + "/channels/" + channel, content, _headers);
        }

        /// <summary>
        /// Leaves a caller-supplied HttpClient open, since only the constructor-created one is
        /// owned here.
        /// </summary>
        public void Dispose()
        {
            if (_disposeHttpClient)
            {
                HttpClient?.Dispose();
            }
        }
    }
}
