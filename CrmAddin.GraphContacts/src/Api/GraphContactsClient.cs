/*
 * Sends Microsoft Graph requests for the signed-in user's profile, contact folders, contacts,
 * calendars and mail, building relative URLs and passing them to the base JSON client. Each
 * request method first runs UpdateGraphAccessTokenAsync. That method gets a token through MSAL,
 * silently from the cache that the settings load and save, or else interactively in the system
 * browser, and sets it on the shared HttpClient's Authorization header. The folder id "contacts"
 * picks the default contacts collection instead of a named folder. Graph error bodies become
 * UserFriendlyException with the error code and request ids attached.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Identity.Client;
using LogLevel = Microsoft.Identity.Client.LogLevel;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using Logger = IXRIRIX.Common.Logging.Logger;

namespace CrmAddin.GraphContacts.Api
{
    class GraphContactsClient : BaseJsonApiClient
    {
        /// <summary>
        /// Built once in the constructor, this holds the MSAL application and its token cache.
        /// _lastAuthResult remembers which token is currently on the header.
        /// </summary>
        readonly IPublicClientApplication _msalApp;
        AuthenticationResult _lastAuthResult;

        /// <summary>
        /// The scopes are recomputed on each token request, so calendar and mail read scopes are
        /// asked for only while related data is enabled.
        /// </summary>
        static string[] Scopes => UcEnvironment.IsRelatedDataEnabled ?
            new string[] { "Contacts.ReadWrite", "Calendars.Read", "Mail.Read" } :
            new string[] { "Contacts.ReadWrite" };

        public GraphContactsClient(HttpClient httpClient, GraphContactsSettings settings) : base(httpClient)
        {
            // This uses a multi-organisation Azure AD authority with a localhost redirect for the
            // browser sign-in, and logs only Warning and above, without personal data.
            _msalApp = PublicClientApplicationBuilder
                .Create(settings.ClientId)
                .WithLogging(MsalLog, LogLevel.Warning, false, false)
                .WithRedirectUri("http://localhost")
                .WithAuthority(AzureCloudInstance.AzurePublic, AadAuthorityAudience.AzureAdMultipleOrgs)
                .Build();

            // The settings fill the cache before MSAL reads it and persist it after each access,
            // so the stored tokens live in the settings object.
            _msalApp.UserTokenCache.SetBeforeAccess(settings.DeserializeCache);
            _msalApp.UserTokenCache.SetAfterAccess(settings.SerializeCache);
        }

        // https://docs.microsoft.com/en-us/graph/api/user-get

        internal async Task<string> GetMyNameAsync(CancellationToken cancel = default)
        {
            var user = await AuthorizedGetAsync<JObject>("me", cancel).ConfigureAwait(false);

            return (string)user["displayName"];
        }

        // https://docs.microsoft.com/en-us/graph/api/user-list-contactfolders

        internal async Task<Folder[]> GetContactFoldersAsync(string parentFolderId = null, CancellationToken cancel = default)
        {
            var url = "me/contactFolders";
            // With a parent id, the child folders of that folder are listed instead of the top
            // level.
            if (!string.IsNullOrEmpty(parentFolderId)) url += "/" + parentFolderId + "/childFolders";

            var response = await AuthorizedGetAsync<GraphListResponse<Folder>>(url, cancel).ConfigureAwait(false);
            return response.Value;
        }

        // https://docs.microsoft.com/en-us/graph/api/user-list-mailfolders

        internal async Task<Folder[]> GetMailFoldersAsync(string parentFolderId = null, CancellationToken cancel = default)
        {
            var url = "me/mailFolders";
            if (!string.IsNullOrEmpty(parentFolderId)) url += "/" + parentFolderId + "/childFolders";

            var response = await AuthorizedGetAsync<GraphListResponse<Folder>>(url, cancel).ConfigureAwait(false);
            return response.Value;
        }

        // https://docs.microsoft.com/en-us/graph/api/contact-list

        internal async Task<GraphListResponse<JObject>> BeginContactDeltaAsync(string folderId, CancellationToken cancel = default)
        {
            var query = System.Web.HttpUtility.ParseQueryString("");
            query["$select"] = GraphContactRecordType.SelectFields;
            // "contacts" targets the default collection, and any other value is used as a contact
            // folder id. Later pages of the result are fetched by passing their links to
            // GetNextAsync.
            var rel = (folderId == "contacts" ? "me/contacts/delta?" : "me/contactFolders/" + folderId + "/contacts/delta?") +
                query.XamarinSafeQueryToString();

            return await AuthorizedGetAsync<GraphListResponse<JObject>>(rel, cancel).ConfigureAwait(false);
        }

        internal async Task<GraphListResponse<JObject>> GetNextAsync(string link, CancellationToken cancel = default)
        {
            // The link from a previous response is requested unchanged, with a fresh token check
            // first.
            return await AuthorizedGetAsync<GraphListResponse<JObject>>(link, cancel).ConfigureAwait(false);
        }

        internal async Task<GraphListResponse<JObject>> SearchContactsAsync(string folderId, string filter, CancellationToken cancel = default)
        {
            var query = System.Web.HttpUtility.ParseQueryString("");
            query["$select"] = GraphContactRecordType.SelectFields;
            // An empty filter is left out rather than sent as an empty $filter.
            if (!string.IsNullOrEmpty(filter)) query["$filter"] = filter;

            var rel = (folderId == "contacts" ? "me/contacts?" : "me/contactFolders/" + folderId + "/contacts?") +
                query.XamarinSafeQueryToString();

            return await AuthorizedGetAsync<GraphListResponse<JObject>>(rel, cancel).ConfigureAwait(false);
        }

        // https://docs.microsoft.com/en-us/graph/api/contact-get

        internal async Task<JObject> GetContactAsync(string folderId, string contactId, CancellationToken cancel = default)
        {
            var rel = folderId == "contacts" ? "me/contacts/" + contactId : "me/contactFolders/" + folderId + "/contacts/" + contactId;

            return await AuthorizedGetAsync<JObject>(rel, cancel).ConfigureAwait(false);
        }

        // https://docs.microsoft.com/en-us/graph/api/profilephoto-get

        internal async Task<RawImage> GetPhotoAsync(string resource, CancellationToken cancel = default)
        {
            // A 404 wrapped in UserFriendlyException means there is no photo and yields null. Any
            // other failure, including a failed sign-in, is logged as a warning and also yields
            // null, so callers get either an image or null.
            try
            {
                await UpdateGraphAccessTokenAsync(cancel).ConfigureAwait(false);

                return new RawImage(await GetBytesOrThrow(resource, cancel).ConfigureAwait(false));
            }
            catch (UserFriendlyException ux) when (ux.InnerException is HttpResponseException hrx && hrx.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }
            catch (Exception ex)
            {
                Logger.Warning(ex.ToString());
                return null;
            }
        }

        // https://docs.microsoft.com/en-us/graph/api/user-post-contacts

        internal async Task<JObject> CreateContactAsync(string folderId, JObject json, CancellationToken cancel = default)
        {
            // The $select makes the create response carry the same fields a search returns, so the
            // same mappings can read it.
            var q = System.Web.HttpUtility.ParseQueryString("$select=" + GraphContactRecordType.SelectFields);
            var url = folderId == "contacts" ? "me/contacts" : "me/contactFolders/" + folderId + "/contacts";

            await UpdateGraphAccessTokenAsync(cancel).ConfigureAwait(false);

            return await PostAsync<JObject>(url + "?" + q.XamarinSafeQueryToString(), json, null, cancel).ConfigureAwait(false);
        }

        // https://docs.microsoft.com/en-us/graph/api/user-list-calendars

        internal async Task<Calendar[]> ListCalendarsAsync()
        {
            var response = await AuthorizedGetAsync<GraphListResponse<Calendar>>("me/calendars").ConfigureAwait(false);

            return response.Value;
        }

        // https://docs.microsoft.com/en-us/graph/api/calendar-list-calendarview

        internal async Task<GraphListResponse<JObject>> GetCalendarViewAsync(string calendarId, DateTime startUtc, DateTime endUtc, int limit)
        {
            var qry = System.Web.HttpUtility.ParseQueryString("");
            qry["startDateTime"] = startUtc.ToString("O");
            qry["endDateTime"] = endUtc.ToString("O");
            qry["$select"] = "bodyPreview,id,subject,start,end,showAs,importance,sensitivity,categories,webLink,attendees";
            // $top caps the count at limit, and the view is sorted newest first by start time.
            qry["$top"] = limit.ToString();
            qry["$orderBy"] = "start/datetime desc";

            return await AuthorizedGetAsync<GraphListResponse<JObject>>(
                "me/calendars/" + calendarId + "/calendarView?" + qry.XamarinSafeQueryToString()).ConfigureAwait(false);
        }

        // https://docs.microsoft.com/en-us/graph/api/mailfolder-list-messages

        internal async Task<GraphListResponse<JObject>> ListMessagesAsync(string mailFolderId, int offset, int limit)
        {
            var qry = System.Web.HttpUtility.ParseQueryString("");
            qry["$select"] = "bodyPreview,id,subject,receivedDateTime,flag,from,toRecipients,importance,isRead,webLink";
            qry["$top"] = limit.ToString();
            // Paging uses $skip and $top, so offset 20 and limit 10 return the 21st to 30th newest
            // messages.
            qry["$skip"] = offset.ToString();
            qry["$orderBy"] = "receivedDateTime desc";

            return await AuthorizedGetAsync<GraphListResponse<JObject>>(
                "me/mailFolders/" + mailFolderId + "/messages?" + qry.XamarinSafeQueryToString()).ConfigureAwait(false);
        }

        internal async Task<GraphListResponse<JObject>> SearchMessagesAsync(string mailFolderId, DateTime notBefore, DateTime notAfter)
        {
            var qry = System.Web.HttpUtility.ParseQueryString("");
            qry["$select"] = GraphMessageRelatedRecordType.SelectList;

            // Each bound is added only when set, each followed by " and ", and the trailing one is
            // stripped. With both set this gives "receivedDateTime ge X and receivedDateTime le
            // Y", and with neither set no $filter is sent.
            var filter = "";
            if (notBefore != default(DateTime))
            {
                filter += string.Format("receivedDateTime ge {0:O} and ", notBefore);
            }
            if (notAfter != default(DateTime))
            {
                filter += string.Format("receivedDateTime le {0:O} and ", notAfter);
            }
            if (!string.IsNullOrEmpty(filter))
            {
                qry["$filter"] = filter.StripSuffix(" and ", StringComparison.OrdinalIgnoreCase);
            }

            // At most 100 messages come back per response, newest first.
            qry["$top"] = 100.ToString();
            qry["$orderBy"] = "receivedDateTime desc";

            return await AuthorizedGetAsync<GraphListResponse<JObject>>(
                "me/mailFolders/" + mailFolderId + "/messages?" + qry.XamarinSafeQueryToString()).ConfigureAwait(false);
        }

        async Task<T> AuthorizedGetAsync<T>(string url, CancellationToken cancel = default)
        {
            // Refreshing before each GET keeps the Authorization header current for the request
            // that follows.
            await UpdateGraphAccessTokenAsync(cancel).ConfigureAwait(false);

            return await GetAsync<T>(url, cancel).ConfigureAwait(false);
        }

        private async Task UpdateGraphAccessTokenAsync(CancellationToken cancel = default)
        {
            TaskCompletionSource<AuthenticationResult> tcs;

            // The cached token of the first known account is tried first. MSAL throws
            // MsalUiRequiredException when that isn't possible, and only then does the interactive
            // path run.
            var accounts = await _msalApp.GetAccountsAsync().ConfigureAwait(false);
            AuthenticationResult auth;
            try
            {
                auth = await _msalApp.AcquireTokenSilent(Scopes, accounts.FirstOrDefault()).ExecuteAsync(cancel).ConfigureAwait(false);
            }
            catch (MsalUiRequiredException)
            {
                // The interactive sign-in runs through UiContext.Execute and reports back through
                // this completion source. RunContinuationsAsynchronously stops the awaiting code
                // from running inline on the thread that completes it.
                tcs = new TaskCompletionSource<AuthenticationResult>(TaskCreationOptions.RunContinuationsAsynchronously);
                Task.Run(() => 
                {
                    UiContext.Execute(async () =>
                    {
                        CancellationTokenSource cts = null;
                        try
                        {
                            // When the caller passed no token, interactive sign-in is bounded to
                            // two minutes, after which it ends as cancelled.
                            if (default(CancellationToken) == cancel)
                            {
                                cts = new CancellationTokenSource(TimeSpan.FromMinutes(2));
                                cancel = cts.Token;
                            }

                            tcs.SetResult(
                                await _msalApp.AcquireTokenInteractive(Scopes)
                                    .WithUseEmbeddedWebView(false)
                                    .ExecuteAsync(cancel).ConfigureAwait(false)
                                );
                        }
                        catch (OperationCanceledException)
                        {
                            // Cancellation and other failures still complete the task, so the
                            // await below can't hang. TrySet is used because the continuation
                            // below may already have cancelled it.
                            tcs.TrySetCanceled();
                        }
                        catch (Exception ex)
                        {
                            tcs.TrySetException(ex);
                        }
                        finally
                        {
                            cts?.Dispose();
                        }
                    });
                }, cancel).ContinueWith(_ => { tcs.TrySetCanceled(); }, TaskContinuationOptions.OnlyOnCanceled);

                // If the cancel token fires before Task.Run starts, the OnlyOnCanceled
                // continuation cancels the completion source, so this await throws.
                auth = await tcs.Task.ConfigureAwait(false);
            }

            // The header is replaced only when the token string changes, so repeated silent calls
            // returning the same token leave it untouched.
            if (!auth.AccessToken.Equals(_lastAuthResult?.AccessToken))
            {
                _lastAuthResult = auth;

                // The header sits on the shared HttpClient, so every later request made through it
                // uses this token.
                HttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", auth.AccessToken);
            }
        }

        private static void MsalLog(LogLevel logLevel, string message, bool pii)
        {
            // Always and Verbose both go to Trace, and levels not listed here are dropped.
            switch (logLevel)
            {
                case LogLevel.Always:
                case LogLevel.Verbose:
                    Logger.Trace(message);
                    break;
                case LogLevel.Info:
                    Logger.Debug(message);
                    break;
                case LogLevel.Warning:
                    Logger.Warning(message);
                    break;
                case LogLevel.Error:
                    Logger.Error(message);
                    break;
            }
        }

        // -------- Overrides

        protected override bool TryGetApiSpecificException(HttpResponseException hrx, out Exception apiException)
        {
            // Graph errors that follow this pattern include (partial list):
            /*
              "{
              ""error"": {
              		""code"": ""invalid_version_number"",
              		""message"": ""Error version number is invalid"",
              		""innerError"": {
              			""date"": ""2016-07-19T22:31:26"",
              			""request-id"": ""e681cf69-8e4f-4d9d-bfca-96c74399fba1"",
              			""client-request-id"": ""05163e53-f6d2-ab7d-158d-be7e4348b689""
              		}
              	}
              }"
            */

            var json = JObject.Parse(hrx.Content);
            // The Graph error message becomes the exception text, and the HttpResponseException is
            // kept as its inner exception, which is the shape GetPhotoAsync's not-found filter
            // checks. Code, date and request ids go into Data, and a missing path stores null.
            apiException = new UserFriendlyException((string)json.SelectToken("error.message"), hrx);
            apiException.Data["code"] = (string)json.SelectToken("error.code");
            apiException.Data["date"] = (string)json.SelectToken("error.innerError.date");
            apiException.Data["request-id"] = (string)json.SelectToken("error.innerError.request-id");
            apiException.Data["client-request-id"] = (string)json.SelectToken("error.innerError.client-request-id");
            return true;
        }
    }
}
