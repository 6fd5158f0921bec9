/*
 * Sets up and holds one authenticated session with the Daldevan service. Create gets an MSAL token
 * and checks that the account matches the expected user name. It then reuses a REST client rebuilt
 * from stored preferences, or logs in again, and confirms the current user's profile before
 * building the object. The constructor creates a WebSocket client whose call events are passed,
 * with this object, to the caller's callback. Initialize must then be awaited to load the
 * call-queue map and connect to events. Refresh reloads that map at most hourly, and lookups read
 * it under a lock.
 */
using Device.Daldevan.Client;
using Device.Daldevan.Client.DTO;
using Device.Daldevan.Client.WsDto;
using Device.Daldevan.Msal;
using Microsoft.Identity.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Networking;
using Logger = IXRIRIX.Common.Logging.Logger;
using Features = IXRIRIX.Common.Device.Features;

namespace Device.Daldevan
{
    internal class DaldevanConnectionObject : IDisposable
    {
        /// <summary>
        /// A non-forced refresh reloads the call queues at most once per 3600 seconds.
        /// </summary>
        private const int CallQueuesSyncSeconds = 3600;

        public static async Task<DaldevanConnectionObject> Create(MsalApp.ITokenProvider msalTokenProvider, string loadInfoUserName, Action<DaldevanConnectionObject, CallDto> onCallEvent)
        {
            Logger.Debug($"Creating connection to Daldevan at {Branding.Daldevan.BaseUrl.Value}...");

            //3) Try to re-use the preferences (auth token + session) before relogging with the new auth token
            var app = MsalApp.FromGraphBranding(msalTokenProvider);
            AuthenticationResult? auth = null;
            try
            {
                Logger.Debug($"Creating connection to Daldevan (performing OAuth)...");
                auth = await app.GetAuth().ConfigureAwait(false);
            }

            catch (MsalClientException ex)
            {
                // Only cancellation ends the keep-alive. Any other MsalClientException leaves auth
                // null, so the check below throws InvalidOperationException, and other exception
                // types propagate unchanged.
                if (ex.ErrorCode == "authentication_canceled") throw new TerminateKeepAliveException("Stopping Teams device because user's canceled the authentication", ex);
            }

            if (auth == null) throw new InvalidOperationException("Failed to get auth token");
            var account = auth.Account;
            // User names are compared case-insensitively here and again after the user fetch.
            if (!account.Username.Equals(loadInfoUserName, StringComparison.OrdinalIgnoreCase)) throw new InvalidOperationException($"Stopping Teams device because user's logged in under different creds (1) ({account.Username} vs {loadInfoUserName})");


            var httpClient = HttpClientFactory.Default.CreateHttpClient(handler =>
            {
                // Cookie handling is turned off, and every request and response passes through the
                // logging handler to DataLogger under the DaldevanTeams device type.
                handler.UseCookies = false;
                return new HttpClientLoggingHandler2(handler, rq => DataLogger.Log(DeviceType.DaldevanTeams.ToString(), DataDirection.Sent, rq), rp => DataLogger.Log(DeviceType.DaldevanTeams.ToString(), DataDirection.Received, rp));
            });
            DaldevanRestClient? client = null;
            try
            {
                // A stored session is tried first, and a null result means a fresh login with the
                // access token.
                client = DaldevanProvider.TryCreateDaldevanRestClientFromPreferences(httpClient, loadInfoUserName, true);
                var newClient = false;
                if (client == null)
                {
                    client = await DaldevanRestClient.Login(httpClient, Branding.Daldevan.BaseUrl.Value, auth.AccessToken, true, true).ConfigureAwait(false);
                    // This flag limits the retry below to a reused session.
                    newClient = true;
                }

                var userFields = new[] { "TelSysUserProfile" };
                CurrentUserDto currentUser;
                try
                {
                    currentUser = await client.GetCurrentUser(userFields).ConfigureAwait(false);
                }
                catch
                {
                    // A failure on a freshly logged-in client is rethrown at once. A reused
                    // session gets one new login and one more attempt, and a failure there reaches
                    // the outer catch.
                    if (newClient) throw;

                    // Retry again as this session may be dodgy (we want a new session), happens on Windows for some reason
                    client = await DaldevanRestClient.Login(httpClient, Branding.Daldevan.BaseUrl.Value, auth.AccessToken, true, true).ConfigureAwait(false);
                    currentUser = await client.GetCurrentUser(userFields).ConfigureAwait(false);
                }

                // The profile is required because CurrentUserId reads its UserGuid.
                if (currentUser.Data.TelSysUserProfile == null) throw new InvalidOperationException("TelSysUserProfile is missing");
                if (!currentUser.Data.Username.Equals(loadInfoUserName, StringComparison.OrdinalIgnoreCase)) throw new InvalidOperationException($"User's logged in under different creds (2) ({account.Username} vs {loadInfoUserName})");

                //6) We got a fully working client
                return new DaldevanConnectionObject(currentUser, client, onCallEvent);
            }
            catch
            {
                // On any failure the REST client built so far is disposed before the exception is
                // rethrown.
                client?.Dispose();
                throw;
            }
        }

        public DaldevanRestClient Client { get; }
        public CurrentUserDto CurrentUser { get; }
        public DateTime LastCallQueuesRefresh { get; private set; }

        /// <summary>
        /// First() throws if the scope list is empty; only the first entry is used.
        /// </summary>
        public string TelSysId => CurrentUser.Data.Scope.TelSysId.First();
        public string PartIdInTelSys => CurrentUser.Data.Scope.PartIdInTelSys.First();
        public string CurrentUserId => CurrentUser.Data.TelSysUserProfile.UserGuid;

        /// <summary>
        /// Call queues are keyed by IdOnTelSys, and every access takes a lock on this dictionary.
        /// </summary>
        readonly Dictionary<string, DevicePartitionDto.Item> _callQueues = new();
        readonly Action<DaldevanConnectionObject, CallDto> _callEventHandler;

        private DaldevanConnectionObject(CurrentUserDto currentUser, DaldevanRestClient client, Action<DaldevanConnectionObject, CallDto> callEventHandler)
        {
            _callEventHandler = callEventHandler;
            CurrentUser = currentUser;
            Client = client;
            // The event client reuses the REST session id and the host of the REST base URL.
            // Received messages are logged under the device type with an "_Events" suffix.
            WsClient = new DaldevanWsClient(client.SessionId, new Uri(client.BaseUrl).Host, Branding.Daldevan.EventProxyUrl.Value, msg => DataLogger.Log($"{DeviceType.DaldevanTeams}_Events", DataDirection.Received, msg));
            WsClient.OnCallEvent = OnCallEvent;
        }

        void OnCallEvent(CallDto dto)
        {
            // The connection object is passed along so the handler knows which session raised the
            // event.
            _callEventHandler(this, dto);
        }

        public async Task<Peer[]> FetchPeers(Features.IPeerFeature p)
        {
            var users = await Client.GetDevicePartition(TelSysId, PartIdInTelSys, "20-29", new[] { "TelSysUsername", "IDOnTelSys", "IDOnTelSysDivision" }).ConfigureAwait(false);
            return users.Data.Items.ToEnumerableWithNullCheck().Select(s =>
            {
                var id = s.IdOnTelSys;
                var displayName = s.Description;
                var username = s.TelSysUsername;
                var phone = s.DeviceNumber == null ? null : (s.DeviceNumber.IsEmailString() ? null : s.DeviceNumber);
                var teamName = s.IdOnTelSysDivision;
                // The user name serves as both email and IM address, and the division id becomes
                // the department.
                var contact = p.Device.CreateContact(new ContactInfo { DisplayName = displayName, Tel = phone, InternalInfo = new ContactInfo.InternalContactInfo { Email = username, ImAddress = username, Department = teamName } });
                return new Peer(p, id, contact, username, username, false, null);
            }).ToArray();
        }

        public async Task Initialize()
        {
            Logger.Trace();
            // A forced refresh ignores the timer, so the queue map is filled before events start
            // arriving.
            await RefreshCallQueues(true).ConfigureAwait(false);

            Logger.Debug($"Connecting to the events at {WsClient.Url} (domain: {WsClient.Domain})...");
            await WsClient.Connect().ConfigureAwait(false);
            Logger.Debug($"Connecting to the events at {WsClient.Url} (domain: {WsClient.Domain})... Done!");
        }

        public DevicePartitionDto.Item? FindCallQueueDtoByIdOnTelSys(string id)
        {
            lock (_callQueues)
            {
                // An unknown id gives null rather than throwing.
                if (_callQueues.TryGetValue(id, out var v)) return v;
                return null;
            }
        }

        private async Task<bool> RefreshCallQueues(bool force)
        {
            Logger.Trace($"{nameof(force)}: {force}");
            Logger.Debug($"Refreshing call queues...");

            // For example, a last refresh at 10:00 and a call at 10:30 give 1800 < 3600, so
            // nothing is fetched and false is returned. The unset timestamp is DateTime.MinValue,
            // so a first non-forced call always fetches.
            if (!force && (DateTime.Now - LastCallQueuesRefresh).TotalSeconds < CallQueuesSyncSeconds)
            {
                Logger.Debug($"Refreshing call queues... Done (not required, next at {LastCallQueuesRefresh.AddSeconds((double)CallQueuesSyncSeconds)})");
                return false;
            }

            var callQueues = await Client.GetDevicePartition(TelSysId, PartIdInTelSys, "40-55", new[] { "TelSysUsername", "IDOnTelSys" }).ConfigureAwait(false);
            if (callQueues == null) throw new InvalidOperationException("Call queues is missing");

            lock (_callQueues)
            {
                // Clearing and refilling happen under one lock, so a lookup never sees a
                // half-built map. Items with a null IdOnTelSys are skipped, and a duplicate id
                // keeps the later item.
                _callQueues.Clear();
                foreach (var i in callQueues.Data.Items.Where(w => w.IdOnTelSys != null)) _callQueues[i.IdOnTelSys] = i;
            }

            // This count includes items skipped for having no IdOnTelSys.
            Logger.Debug($"Refreshing call queues... Done! ({callQueues.Data.Items.Length})");
            // The timestamp is set only after a successful fetch, so a throwing fetch is retried
            // on the next call.
            LastCallQueuesRefresh = DateTime.Now;
            return true;
        }

        public async Task Refresh()
        {
            var hasRefreshed = false;
            hasRefreshed = await RefreshCallQueues(false).ConfigureAwait(false);
            // When the queues were not reloaded, a current-user request is still made, so every
            // Refresh reaches the server at least once.
            if (!hasRefreshed) await Client.GetCurrentUser();
        }

        public DaldevanWsClient WsClient { get; }

        public void Dispose()
        {
            // The event connection is disposed before the REST client it shares the session with.
            WsClient?.Dispose();
            Client?.Dispose();
        }
    }
}
