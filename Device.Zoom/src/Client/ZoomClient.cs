/*
 * REST client for the Zoom v2 API: it sends authenticated GET requests and deserializes the JSON
 * replies into the DTO classes. Every public getter goes through ExecuteWithAccessToken. That
 * method reads the shared token from an AsyncLocked wrapper and hands back a (result, token) pair,
 * so a refreshed token becomes the value later calls see. The HttpClient is either passed in by
 * the caller or created here, and Dispose releases only one created here.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Device.Zoom.Client.DTO;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Utils;
using HttpClient = System.Net.Http.HttpClient;

namespace Device.Zoom.Client
{
    public class ZoomClient : IDisposable
    {
        private readonly HttpClient _httpClient;
        /// <summary>
        /// True only when the constructor created the HttpClient itself; Dispose checks it so a
        /// caller-supplied client is left open.
        /// </summary>
        private readonly bool _disposeHttpClient;
        private readonly AsyncLocked<AccessToken> _token;

        public ZoomClient(AccessToken accessToken, RefreshTokenDelegate tokenRefresher = null,
            string baseUrl = "https://api.zoom.us/v2", HttpClient httpClient = null)
        {
            BaseUrl = baseUrl;
            TokenRefresher = tokenRefresher;

            _httpClient = httpClient ?? HttpClientFactory.Default.CreateHttpClient();
            _disposeHttpClient = httpClient == null;

            _token = new AsyncLocked<AccessToken>(accessToken);
        }

        /// <summary>
        /// Builds the single-entry header dictionary sent with each request; token abc gives
        /// Authorization: Bearer abc.
        /// </summary>
        private static Dictionary<string, string> AuthorizationHeader(string accessToken) =>
            DictionaryUtils.CreateStringDictionaryAndAdd("Authorization", $"Bearer {accessToken}");

        public Task<UsersDto> GetUsers() => ExecuteWithAccessToken(
            async s => await _httpClient.GetForResultAs<UsersDto>(BaseUrl + "/users",
                AuthorizationHeader(s)));

        public Task<PhoneUsersDto> GetPhoneUsers() => ExecuteWithAccessToken(
            async s => await _httpClient.GetForResultAs<PhoneUsersDto>(BaseUrl + "/phone/users",
                AuthorizationHeader(s)));

        /// <summary>
        /// No query parameters are sent, so the result is the page the server returns by default.
        /// GetUserCallLogs("u1") requests BaseUrl + /phone/users/u1/call_logs.
        /// </summary>
        public Task<CallLogsDto> GetUserCallLogs(string user = "me") => ExecuteWithAccessToken(
            async s => await _httpClient.GetForResultAs<CallLogsDto>(BaseUrl + $"/phone/users/{user}/call_logs",
                AuthorizationHeader(s)));

        public Task<UserDto> GetUser(string user = "me") => ExecuteWithAccessToken(
            async s => await _httpClient.GetForResultAs<UserDto>(BaseUrl + $"/users/{user}",
                AuthorizationHeader(s)));

        public Task<PhoneUserDto> GetPhoneUser(string user = "me") => ExecuteWithAccessToken(
            async s => await _httpClient.GetForResultAs<PhoneUserDto>(BaseUrl + $"/phone/users/{user}",
                AuthorizationHeader(s)));

        public Task<UserSettingsDto> GetUserSettings(string user = "me") => ExecuteWithAccessToken(
            async s => await _httpClient.GetForResultAs<UserSettingsDto>(BaseUrl + $"/users/{user}/settings",
                AuthorizationHeader(s)));

        public Task<PhoneUserSettingsDto> GetPhoneUserSettings(string user = "me") => ExecuteWithAccessToken(
            async s => await _httpClient.GetForResultAs<PhoneUserSettingsDto>(BaseUrl + $"/phone/users/{user}/settings",
                AuthorizationHeader(s)));

        /// <summary>
        /// Runs callback with a token string and returns its result, paired with the token to store
        /// back. An expired token is refreshed through TokenRefresher when one is set, and an
        /// exception is thrown otherwise. A valid token is used as is. If the try block throws
        /// HttpResponseException and a refresher exists, the token is refreshed and callback is run
        /// once more.
        /// </summary>
        public Task<T> ExecuteWithAccessToken<T>(Func<string, Task<T>> callback)
            => _token.UpdateObjectForResult(async token =>
            {
                try
                {
                    if (token.IsExpired)
                    {
                        if (TokenRefresher != null)
                        {
                            // The refreshed token is used for this call and also returned as the
                            // new stored value.
                            var newValue = await TokenRefresher(token);
                            return new Tuple<T, AccessToken>(await callback(newValue.Value), newValue);
                        }

                        // This exception is caught by the catch below. Because it is not an
                        // HttpResponseException, it is logged and rethrown.
                        throw new InvalidOperationException("Token's expired");
                    }

                    return new Tuple<T, AccessToken>(await callback(token.Value), token); // Not expired
                }
                catch (Exception e)
                {
                    // Any HttpResponseException is treated as a possibly stale token, even when
                    // IsExpired was false. The refresh starts from the original token, and the
                    // retried callback runs outside the try, so a second failure propagates
                    // without being logged here.
                    if (TokenRefresher != null &&
                        e is HttpResponseException) // Expired probably! Refresh..
                    {
                        var newToken = await TokenRefresher(token);
                        return new Tuple<T, AccessToken>(
                            await callback(newToken.Value), newToken);
                    }

                    // Every other exception is logged, then rethrown with its original stack.
                    Logger.Exception(e);
                    throw;
                }
            });

        public RefreshTokenDelegate TokenRefresher { get; }

        public string BaseUrl { get; }

        /// <summary>
        /// Disposes the HttpClient only when the constructor created it.
        /// </summary>
        public void Dispose()
        {
            if (_disposeHttpClient)
                _httpClient?.Dispose();
        }
    }
}
