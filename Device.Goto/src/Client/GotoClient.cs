/*
 * Wraps the remote REST and realtime endpoints behind typed async methods. Each endpoint method
 * builds its URL from BaseUrl, from RealtimeUrl or from a fixed address. It then hands a callback
 * to ExecuteWithAccessToken, which passes the current token string in as a Bearer header. The
 * token lives in one AsyncLocked field shared by all calls, and each callback's tuple pairs the
 * response with the token to keep, either the old one or a refreshed one. Responses are
 * deserialized into the DTO types through HttpClient extension helpers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Xml.Schema;
using System.Xml.Serialization;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Utils;
using System.Reactive;
using System.Reactive.Linq;
using Device.Goto.Client.DTO;

namespace Device.Goto.Client
{
    /// <summary>
    ///     An HTTP client for GoTo API
    /// </summary>
    public class GotoClient : IDisposable
    {
        /// <summary>
        ///     Flag indicating whether to dispose
        /// </summary>
        private readonly bool _disposeHttpClient;

        /// <summary>
        /// Current access token, read and replaced only through UpdateObjectForResult in
        /// ExecuteWithAccessToken.
        /// </summary>
        private readonly AsyncLocked<AccessToken> _token;

        public string BaseUrl { get; }

        public string RealtimeUrl { get; }

        /// <summary>
        ///     HTTP client instance used for outgoing connections
        /// </summary>
        public HttpClient HttpClient { get; }

        /// <summary>
        /// Both URLs default to fixed hosts, and the optional refresher enables the expiry and
        /// retry paths in ExecuteWithAccessToken.
        /// </summary>
        public GotoClient(AccessToken accessToken, RefreshTokenDelegate tokenRefresher = null,
            string baseUrl = "https://api.jive.com",
            string realtimeUrl = "https://realtime.jive.com", HttpClient httpClient = null, bool disposeHttpClient = true)
        {
            BaseUrl = baseUrl;
            RealtimeUrl = realtimeUrl;
            TokenRefresher = tokenRefresher;
            HttpClient = httpClient ?? HttpClientFactory.Default.CreateHttpClient();
            // A client created here is always owned and disposed, while a supplied one is disposed
            // only when disposeHttpClient is true, which is the default.
            _disposeHttpClient = httpClient == null || disposeHttpClient;
            _token = new AsyncLocked<AccessToken>(accessToken);
        }

        /// <summary>
        /// Returns a single-entry header dictionary, `Authorization: Bearer &lt;token&gt;`, built
        /// fresh for each request.
        /// </summary>
        private static Dictionary<string, string> AuthorizationHeader(string accessToken)
        {
            return DictionaryUtils.CreateStringDictionaryAndAdd("Authorization", $"Bearer {accessToken}");
        }

        #region Endpoint calls

        /// <summary>
        /// Posts the DTO as JSON to the calls endpoint and deserializes the reply into the call id.
        /// </summary>
        public Task<InitiateCallResponseDto> InitiateCall(InitiateCallDto initiateCallDto)
        {
            return ExecuteWithAccessToken(s =>
                HttpClient.PostJsonForResultAs<InitiateCallResponseDto>(BaseUrl + "/calls/v2/calls", initiateCallDto,
                    AuthorizationHeader(s)));
        }

        /// <summary>
        /// Requests a user-activity report covering the month ending now. Both bounds use the "s"
        /// sortable format, which has no offset, so the literal Z appended after each marks them as
        /// UTC.
        /// </summary>
        public Task<UserActivitiesDto> GetCallReports(string userId, string orgId)
        {
            var endtime = DateTime.Now.ToUniversalTime();
            // AddMonths clamps the day, so a window ending on day 31 starts on the last day of a
            // shorter previous month.
            var startTime = endtime.AddMonths(-1);
            return ExecuteWithAccessToken(s =>
                HttpClient.GetForResultAs<UserActivitiesDto>(
                    BaseUrl + $"/call-reports/v1/reports/user-activity/{userId}?organizationId={orgId}&startTime=" +
                    startTime.ToString("s") + "Z&endTime=" + endtime.ToString("s") + "Z",
                    AuthorizationHeader(s)));
        }

        /// <summary>
        /// Same one-month UTC window as GetCallReports, queried by account key instead of user and
        /// organization.
        /// </summary>
        public Task<CallHistoriesDto> GetCallHistory(string userId, string accountKey)
        {
            var endtime = DateTime.Now.ToUniversalTime();
            var startTime = endtime.AddMonths(-1);
            return ExecuteWithAccessToken(s =>
                HttpClient.GetForResultAs<CallHistoriesDto>(
                    BaseUrl + $"/call-history/v1/calls?accountKey={accountKey}&startTime={startTime.ToString("s")}Z&endTime={endtime.ToString("s")}Z",
                    AuthorizationHeader(s)));
        }

        public Task<ListLinesResponseDto> GetLines()
        {
            return ExecuteWithAccessToken(s =>
                HttpClient.GetForResultAs<ListLinesResponseDto>(BaseUrl + "/users/v1/lines", AuthorizationHeader(s)));
        }

        /// <summary>
        /// The orgId argument is sent as the `accountKey` query parameter.
        /// </summary>
        public Task<ListUsersResponseDto> GetUsers(string orgId)
        {
            return ExecuteWithAccessToken(s =>
                HttpClient.GetForResultAs<ListUsersResponseDto>(
                    BaseUrl + $"/users/v1/users?accountKey={orgId}", AuthorizationHeader(s)));
        }

        /// <summary>
        /// Uses a fixed absolute identity URL rather than BaseUrl, so changing BaseUrl does not
        /// redirect this call.
        /// </summary>
        public Task<MeDto> GetMe()
        {
            return ExecuteWithAccessToken(s =>
                HttpClient.GetForResultAs<MeDto>("https://iam.servers.getgo.com/identity/v1/Users/me",
                    AuthorizationHeader(s)));
        }

        public Task<UserDataResponseDto> GetUserData(string username)
        {
            return ExecuteWithAccessToken(s =>
                HttpClient.GetForResultAs<UserDataResponseDto>(
                    BaseUrl + $"/jif/v4/user/jiveId/{username}", AuthorizationHeader(s)));
        }

        /// <summary>
        /// Deserialized as plain object, so callers receive untyped Json.NET content rather than a
        /// DTO.
        /// </summary>
        public Task<object> GetIdentity(string username)
        {
            return ExecuteWithAccessToken(s =>
                HttpClient.GetForResultAs<object>(
                    BaseUrl + $"/v5/identity/v1/principals/{username}", AuthorizationHeader(s)));
        }

        public Task<LineExDto> GetLine(string pbxId, string lineId)
        {
            return ExecuteWithAccessToken(s =>
                HttpClient.GetForResultAs<LineExDto>(
                    BaseUrl + $"/v5/extension/v1/pbxs/{pbxId}/lines/{lineId}", AuthorizationHeader(s)));
        }

        public Task<OutboundDidDto> GetDid(string pbxId, string didId)
        {
            return ExecuteWithAccessToken(s =>
                HttpClient.GetForResultAs<OutboundDidDto>(
                    BaseUrl + $"/v5/pstn/v1/pbxs/{pbxId}/dids/{didId}", AuthorizationHeader(s)));
        }

        public Task<object> GetPbx(string pbxId)
        {
            return ExecuteWithAccessToken(s =>
                HttpClient.GetForResultAs<object>(BaseUrl + $"/v5/jiveweb/v1/pbxs/{pbxId}",
                    AuthorizationHeader(s)));
        }

        /// <summary>
        /// Posts an empty JSON object to create a realtime session, and the reply carries the
        /// websocket address used by GotoWsClient.
        /// </summary>
        public Task<CreateSessionDto> CreateSession()
        {
            return ExecuteWithAccessToken(s =>
                HttpClient.PostJsonForResultAs<CreateSessionDto>(
                    RealtimeUrl + "/v2/session", new { }, AuthorizationHeader(s)));
        }

        /// <summary>
        /// Posts a one-element array subscribing to dialog events for a single line entity of type
        /// "line.v2" under the given organization account.
        /// </summary>
        public Task<AddSessionResponseDto> AddLineSubscription(string sessionId, string lineId, string organizationId)
        {
            var addSubscriptionDto = new AddSubscriptionDto[] {
                new AddSubscriptionDto {
                    Id = "request_valid",
                    Type = "dialog",
                    Entity = new EntityDto {
                        Id = lineId,
                        Type="line.v2",
                        Account = organizationId,

                    }
                }
            };

            return ExecuteWithAccessToken(s =>
                HttpClient.PostJsonForResultAs<AddSessionResponseDto>(
                    RealtimeUrl + $"/v2/session/{sessionId}/subscriptions", addSubscriptionDto, AuthorizationHeader(s)));
        }

        #endregion Endpoint calls

        #region Implementation code

        /// <summary>
        ///     Executes a block of actions with actual access token
        ///     and refreshes it if needed
        /// </summary>
        /// <param name="callback">Body of call to execute with fresh access token</param>
        /// <returns>Callback result</returns>
        public Task<T> ExecuteWithAccessToken<T>(Func<string, Task<T>> callback)
        {
            // A token already expired is refreshed before any request is made, and the callback
            // then runs with the new value. If there is no refresher, the
            // InvalidOperationException thrown at that point is caught below, logged and rethrown.
            // An HttpResponseException with a refresher present triggers one refresh and one
            // retry, and that retry runs inside the catch, so its failure propagates without a
            // further attempt. The catch always refreshes from the token held before the call,
            // even when the expiry path already refreshed once.
            return _token.UpdateObjectForResult(async token =>
            {
                try
                {
                    if (token.IsExpired)
                    {
                        // did'nt try the call, its expired no need to spend time, refresh token and return
                        if (TokenRefresher != null)
                        {
                            var newToken = await TokenRefresher.Invoke(token);
                            return Tuple.Create(await callback(newToken.Value), newToken);
                        }
                        throw new InvalidOperationException("Token has expired");
                    }

                    // Token still valid: the result is returned together with the unchanged token,
                    // so the stored token stays the same.
                    return Tuple.Create(await callback(token.Value), token);
                }
                catch (Exception e)
                {
                    // Only HTTP response failures are retried, and only when a refresher exists;
                    // every other exception is logged and rethrown unchanged.
                    if (TokenRefresher == null || !(e is HttpResponseException))
                    {
                        Logger.Exception(e);
                        throw;
                    }

                    var newToken = await TokenRefresher.Invoke(token);
                    return Tuple.Create(await callback(newToken.Value), newToken);
                }
            });
        }

        public RefreshTokenDelegate TokenRefresher { get; }

        /// <summary>
        /// Releases the HttpClient only when this instance owns it, as decided in the constructor.
        /// </summary>
        public void Dispose()
        {
            if (_disposeHttpClient)
            {
                HttpClient?.Dispose();
            }
        }
        #endregion Implementation code
    }
}
