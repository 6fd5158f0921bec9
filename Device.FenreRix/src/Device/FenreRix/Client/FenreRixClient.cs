/*
 * Wraps the server's REST and SOAP interfaces behind one object that carries an access token. Each
 * public call passes a lambda to ExecuteWithAccessToken. That method runs the lambda with the
 * current token inside the AsyncLocked wrapper. If an HTTP error occurs and a refresher was
 * supplied, it refreshes the token once and retries. REST calls send the token as a bearer header,
 * while the SOAP calls put it in userCredentials.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Device.FenreRix.Client.DTO;
using ValdaRia;
using Newtonsoft.Json;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Utils;

namespace Device.FenreRix.Client
{
    /// <summary>
    /// Receives the token that just failed and returns the replacement to retry with.
    /// </summary>
    public delegate Task<AccessToken> RefreshTokenDelegate(AccessToken token);
    
    public class FenreRixClient : IDisposable
    {
        private readonly AsyncLocked<AccessToken> _token;
        private readonly HttpClient _httpClient;
        /// <summary>
        /// True only when the constructor created the HttpClient, so Dispose never disposes an
        /// instance the caller passed in.
        /// </summary>
        private readonly bool _disposeHttpClient;
        private readonly UserInterfaceClient _userInterfaceClient;
        private readonly ExtensionInterfaceClient _extensionInterfaceClient;
        
        public FenreRixClient(AccessToken accessToken, RefreshTokenDelegate tokenRefresher = null,
            string baseUrl = "https://localhost", HttpClient httpClient = null)
        {
            BaseUrl = baseUrl;
            TokenRefresher = tokenRefresher;
            _httpClient = httpClient ?? HttpClientFactory.Default.CreateHttpClient();
            _disposeHttpClient = httpClient == null;
            _token = new AsyncLocked<AccessToken>(accessToken);
            
            // The leading slash makes the path absolute, so any path in baseUrl is dropped here,
            // unlike the REST calls that append to BaseUrl; an invalid baseUrl throws from the Uri
            // constructor.
            _userInterfaceClient = new UserInterfaceClient(UserInterfaceClient.EndpointConfiguration.UserPort,
                new System.ServiceModel.EndpointAddress(new Uri(new Uri(baseUrl), "/soap2/user_agent.php")));

            _extensionInterfaceClient = new ExtensionInterfaceClient(
                ExtensionInterfaceClient.EndpointConfiguration.ExtensionPort,
                new System.ServiceModel.EndpointAddress(new Uri(new Uri(baseUrl), "/soap2/extension_agent.php")));
        }

        public string BaseUrl { get; }
        public RefreshTokenDelegate TokenRefresher { get; }

        /// <summary>
        /// Ignore drops null properties from request bodies, so unset PhoneCallViewDto fields are
        /// not sent, and it leaves defaults in place when a response holds nulls.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSerializerSettings = new JsonSerializerSettings()
        {
            NullValueHandling = NullValueHandling.Ignore
        };

        private static Dictionary<string, string> AuthorizationHeader(string accessToken)
        {
            // For example, the token abc yields the header value "Bearer abc".
            return DictionaryUtils.CreateStringDictionaryAndAdd("Authorization", "Bearer " + accessToken);
        }
        
        public Task<GetExtensionsResponse1> GetExtensions()
        {
            return ExecuteWithAccessToken(accessToken =>
            {
                return _extensionInterfaceClient.GetExtensionsAsync(new userCredentials{accessToken = accessToken},
                    new GetExtensions());
            });
        }
        
        public Task<GetUserDetailsResponse1> GetUserDetails()
        {
            return ExecuteWithAccessToken(accessToken =>
            {
                return _userInterfaceClient.GetUserDetailsAsync(new userCredentials{accessToken = accessToken},
                    new GetUserDetails());
            });
        }
        
        public Task<ListCdrDto> GetCdrList(int count = 100)
        {
            return ExecuteWithAccessToken(accessToken =>
            {
                // count goes into the query string unchecked; the default asks for 100 records.
                return _httpClient.GetForResultAs<ListCdrDto>($"{BaseUrl}/uapi/cdr/@me?count={count}",
                    AuthorizationHeader(accessToken), JsonSerializerSettings);
            });
        }

        public Task<PresenceDto> GetPresence()
        {
            return ExecuteWithAccessToken(accessToken =>
            {
                return _httpClient.GetForResultAs<PresenceDto>($"{BaseUrl}/uapi/extensions/@me/@self/presence",
                    AuthorizationHeader(accessToken), JsonSerializerSettings);
            });
        }

        public Task<PhoneCallDto> DeletePhoneCall(string device, string id)
        {
            return ExecuteWithAccessToken(accessToken =>
            {
                // device and id are inserted into the path without URL escaping, so they must
                // already be path-safe.
                return _httpClient.DeleteForResultAs<PhoneCallDto>($"{BaseUrl}/uapi/phoneCalls/@me/{device}/{id}",
                    AuthorizationHeader(accessToken), JsonSerializerSettings);
            });
        }

        public Task<PhoneCallDto[]> MakeSimplePhoneCall(string device, string dest)
        {
            return ExecuteWithAccessToken(accessToken =>
            {
                // An empty Extension is still serialized, since only nulls are dropped; the single
                // view names one source and one destination.
                return _httpClient.PostJsonForResultAs<PhoneCallDto[]>($"{BaseUrl}/uapi/phoneCalls/@me/simple", new SimpleCallDto
                {
                    Extension = string.Empty,
                    PhoneCallView = new[]
                        { new PhoneCallViewDto { Source = new[] { device }.ToList(),Destination = new[] { dest }.ToList() } }
                }, AuthorizationHeader(accessToken), JsonSerializerSettings);
            });
        }
        
        public Task<PhoneCallsDto> GetSelfPhoneCalls()
        {
            return ExecuteWithAccessToken(accessToken =>
            {
                // Passes no serializer settings, unlike the other REST calls.
                return _httpClient.GetForResultAs<PhoneCallsDto>($"{BaseUrl}/uapi/phoneCalls/@me/@self",
                    AuthorizationHeader(accessToken));
            });
        }
        
        public Task<T> ExecuteWithAccessToken<T>(Func<string, Task<T>> callback)
        {
            // The callback returns the result paired with the token it succeeded with: the current
            // token, or the refreshed one after a retry.
            return _token.UpdateObjectForResult(async (token) =>
            {
                try
                {
                    return new Tuple<T, AccessToken>(await callback(token.Value), token);
                }
                catch (Exception exception) when (TokenRefresher != null && exception is HttpResponseException)
                {
                    // Any HttpResponseException, whatever its status, triggers exactly one refresh
                    // and retry; if the retry throws, that exception leaves here without passing
                    // through the logging clause below.
                    var newValue = await TokenRefresher(token);
                    return new Tuple<T, AccessToken>(await callback(newValue.Value), newValue);
                }
                catch (Exception exception)
                {
                    // Reached for non-HTTP errors, and for HTTP errors when no refresher was
                    // given; throw keeps the original stack trace.
                    Logger.Exception(exception);
                    throw;
                }
            });
        }

        public void Dispose()
        {
            if (_disposeHttpClient)
            {
                _httpClient?.Dispose();
            }
        }
    }
    
    /// <summary>
    /// Posts a client token and the configured FenreRix URL to a separate service, which answers
    /// with the same extensions response type as the SOAP call; this client always owns and
    /// disposes its HttpClient.
    /// </summary>
    public class FenreRixSupplementaryClient : IDisposable
    {
        private readonly HttpClient _httpClient;

        public string FenreRixUrl { get; }
        public string BaseUrl { get; }

        public FenreRixSupplementaryClient(string fenreRixUrl, string baseUrl = "http://localhost")
        {
            FenreRixUrl = fenreRixUrl;
            BaseUrl = baseUrl;
            _httpClient = HttpClientFactory.Default.CreateHttpClient();
        }

        public Task<GetExtensionsResponse1> GetExtensions(string token)
        {
            // No token refresh or retry applies here, so errors come straight from the HTTP
            // helper.
            return _httpClient.PostJsonForResultAs<GetExtensionsResponse1>($"{BaseUrl}/api/GetExtensions",
                new SupplementaryDTO.RequestDto
                {
                    FenreRixUrl = FenreRixUrl,
                    ClientToken = token
                });
        }

        public void Dispose()
        {
            _httpClient?.Dispose();
        }
    }
}
