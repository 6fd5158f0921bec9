/*
 * Wraps an HttpClient to send Zendesk voice-channel, ticket, user, organization, search, locale
 * and custom-status requests. Each method builds a relative path and query and passes it to the
 * GetForResultAs or PostJsonForResultAs extensions, or to HttpClient directly, then returns the
 * typed envelope or the record inside it. The HttpClient is the only shared state, and the Client
 * owns it and disposes it. GetRelatedAsync turns a 404 into an empty array and GetLocalesAsync
 * turns any exception into null; the other methods let errors propagate.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Utils;

namespace CrmAddin.Zendesk.Api
{
    internal class Client : IDisposable
    {
        private HttpClient _http;

        internal Client(HttpClient httpClient)
        {
            _http = httpClient;
        }

        internal async Task PopAsync(ulong? agentId, ulong? userId)
        {
            // Posts with no body; a null agentId or userId interpolates as an empty path segment.
            await _http.PostAsync($"channels/voice/agents/{agentId}/users/{userId}/display.json", null).ConfigureAwait(false);
        }

        internal async Task PopTicketAsync(ulong? agentId, string ticketId)
        {
            await _http.PostAsync($"channels/voice/agents/{agentId}/tickets/{ticketId}/display.json", null).ConfigureAwait(false);
        }

        internal async Task<UserRecord> WhoAmIAsync()
        {
            return (await _http.GetForResultAs<UserResult>("users/me.json").ConfigureAwait(false)).User;
        }

        /// <summary>
        /// Creates the ticket through the voice channel endpoint, asking that it be shown to
        /// agentId, and returns the ticket from the response.
        /// </summary>
        internal async Task<Ticket> CreateTicketAndPopAsync(ulong agentId, Ticket ticket)
        {
            var req = new CreateTicketRequest
            {
                DisplayToAgent = agentId,
                Ticket = ticket
            };

            return (await _http.PostJsonForResultAs<TicketResult>("channels/voice/tickets.json", req).ConfigureAwait(false)).Ticket;
        }

        internal async Task<Ticket> CreateTicketAsync(Ticket ticket)
        {
            // TicketResult serves as the request envelope as well as the response type.
            var req = new TicketResult { Ticket = ticket };

            var responseMessage = await _http.PostJsonForResultAs<TicketResult>($"tickets.json", req).ConfigureAwait(false);

            return responseMessage.Ticket;
        }

        internal async Task<IncrementalUsersResult> GetUsersIncrementalAsync(DateTimeOffset start)
        {
            // ParseQueryString yields a collection whose ToString URL-encodes its pairs in
            // insertion order, giving per_page=1000&include=organizations&start_time=60 for the
            // start below.
            var query = HttpUtility.ParseQueryString("per_page=1000");
            query["include"] = "organizations";
            // Start is sent as Unix seconds in invariant culture; for example 1970-01-01T00:01:00Z
            // becomes 60.
            query["start_time"] = start.ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture);

            return await _http.GetForResultAs<IncrementalUsersResult>($"incremental/users.json?{query}").ConfigureAwait(false);
        }

        internal async Task<RawImage> GetPicture(Attachment pic)
        {
            byte[] data = await _http.GetByteArrayAsync(pic.ContentUrl).ConfigureAwait(false);

            // When the attachment carries no ContentType, the MIME type is detected from the
            // downloaded bytes.
            return new RawImage(data, pic.ContentType ?? MimeTypeUtils.GetImageMimeType(data));
        }

        internal async Task<OrganizationRecord> GetOrganizationAsync(ulong? id)
        {
            // A null id returns null without sending a request; GetUserAsync does the same.
            if (!id.HasValue) return null;

            var resp = await _http.GetForResultAs<OrgResult>($"organizations/{id}.json").ConfigureAwait(false);

            return resp.Organization;
        }

        internal async Task<UserResult> GetUserAsync(ulong? id)
        {
            if (!id.HasValue) return null;

            return await _http.GetForResultAs<UserResult>($"users/{id}.json?include=organizations").ConfigureAwait(false);
        }

        internal async Task<SearchResult> SearchAsync(string query, int perPage, int page)
        {
            // Putting query into the collection means its ToString URL-encodes the free-text
            // search.
            var q = HttpUtility.ParseQueryString($"per_page={perPage.ToString(CultureInfo.InvariantCulture)}");
            q["page"] = page.ToString(CultureInfo.InvariantCulture);
            q["query"] = query;

            return await _http.GetForResultAs<SearchResult>($"search.json?{q}").ConfigureAwait(false);
        }

        internal async Task<UsersCursor> ListUsersAsync(string cursor = null)
        {
            // A non-null cursor is used verbatim as the request URI; otherwise the first page of
            // 100 users with sideloaded organizations is requested.
            return cursor != null
                ? await _http.GetForResultAs<UsersCursor>(cursor).ConfigureAwait(false)
                : await _http.GetForResultAs<UsersCursor>("users.json?page[size]=100&include=organizations").ConfigureAwait(false);
        }

        internal async Task<DeletedUsersCursor> ListDeletedUsersAsync(string cursor = null)
        {
            // Same cursor rule as ListUsersAsync, against deleted users.
            return cursor != null
                ? await _http.GetForResultAs<DeletedUsersCursor>(cursor).ConfigureAwait(false)
                : await _http.GetForResultAs<DeletedUsersCursor>("deleted_users.json?page[size]=100").ConfigureAwait(false);
        }

        internal async Task<UserRecord> InsertUserAsync(UserRecord user)
        {
            var req = new UserResult { User = user };

            // Only records without an Id are created; a record that has one throws
            // NotSupportedException and no request is sent.
            if (user.Id == null)
            {
                var responseMessage = await _http.PostJsonForResultAs<UserResult>("users.json", req).ConfigureAwait(false);

                return responseMessage.User;
            }

            throw new NotSupportedException("Existing records cannot be updated");
        }

        #region IDisposable Support

        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _http?.Dispose();
                    _http = null;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        internal async Task<JObject[]> GetRelatedAsync(string resource, string selector, int perPage, int page)
        {
            try
            {
                var query = HttpUtility.ParseQueryString("");
                query["per_page"] = Convert.ToString(perPage);
                query["page"] = Convert.ToString(page);

                var items = await _http.GetForResultAs<JObject>($"{resource}?{query.XamarinSafeQueryToString()}").ConfigureAwait(false);

                // selector names the response property that holds the array, for example selector
                // users for a body shaped {"users":[...]}.
                return items[selector].ToObject<JObject[]>();
            }
            catch (ZendeskException ex) when (ex.Response.StatusCode == HttpStatusCode.NotFound)
            {
                // Only a 404 is absorbed, logged as a warning and returned as an empty array;
                // other failures propagate.
                Logger.Warning($"Failed to get {resource}: {ex.Message}");
                return Array.Empty<JObject>();
            }
        }

        internal async Task<GetLocalesResult> GetLocalesAsync()
        {
            try
            {
                return await _http.GetForResultAs<GetLocalesResult>($"help_center/locales.json").ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // Any failure is logged and returned as null, so callers must handle a null
                // result.
                Logger.Error($"Help center API may not be available. {e.Message}");
                return null;
            }
        }

        internal async Task<CustomStatusesResult> ListCustomStatusesAsync()
        {
            // Fetches a single page of active statuses; NextPage is not followed.
            return await _http.GetForResultAs<CustomStatusesResult>("custom_statuses.json?active=true&per_page=100").ConfigureAwait(false);
        }

        #endregion
    }
}
