/*
 * Wraps the REST calls on a preconfigured HttpClient whose base address and bearer token are set
 * by the caller, so relative paths such as "contacts" resolve against that base. The classes below
 * mirror the JSON of notes and of paged list responses, where Links.Next gives the following page.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Trengo
{
    internal class TrengoApiClient
    {
        private readonly HttpClient _httpClient;

        internal TrengoApiClient(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        internal async Task<ListResponse<ContactEntity>> ListContactsAsync(int page, string searchTerm = null)
        {
            // The collection returned by ParseQueryString URL-encodes its values when turned into
            // a string; page 2 with term "a b" becomes "page=2&term=a+b".
            var queryParams = System.Web.HttpUtility.ParseQueryString($"page={page}");
            // A blank or whitespace-only term is left out, so the request lists contacts
            // unfiltered.
            if (!string.IsNullOrWhiteSpace(searchTerm))
            {
                queryParams["term"] = searchTerm;
            }
            return await _httpClient.GetForResultAs<ListResponse<ContactEntity>>($"contacts?{queryParams}").ConfigureAwait(false);
        }

        internal async Task<ListResponse<ContactEntity>> ListContactsNextAsync(string nextUrl)
        {
            // Takes the Links.Next value of a previous page; an absolute URL replaces the base
            // address, while a relative one resolves against it.
            return await _httpClient.GetForResultAs<ListResponse<ContactEntity>>(nextUrl).ConfigureAwait(false);
        }

        internal async Task<ContactEntity> GetContactAsync(int id)
        {
            return await _httpClient.GetForResultAs<ContactEntity>($"contacts/{id}").ConfigureAwait(false);
        }

        /// <summary>
        /// Create a new contact
        /// </summary>
        internal async Task<ContactEntity> CreateContactAsync(ContactEntity contact)
        {
            // Only name, email and phone are sent, and the returned entity is the contact as the
            // server stored it.
            return await _httpClient.PostJsonForResultAs<ContactEntity>("contacts", new { name = contact.FullName, email = contact.Email, phone = contact.Phone }).ConfigureAwait(false);
        }

        /// <summary>
        /// Log a note on the specified contact
        /// </summary>
        /// <param name="contactId">Trengo contact id to identify the contact</param>
        /// <param name="note">Note to add</param>
        internal async Task<Note> LogNoteAsync(int contactId, string note)
        {
            return await _httpClient.PostJsonForResultAs<Note>($"contacts/{contactId}/notes", new { body = note }).ConfigureAwait(false);
        }

        internal async Task PostSipCallStatusAsync(string origin, string destination, string direction, string status, string[] extensions, string call_id, string channel_token, string timestamp, string additional_info)
        {
            Logger.Debug("POSTing " + direction + " call " + call_id + " (" + origin + "=>" + destination + " [" + string.Join(", ", extensions) + "]) " + status + " event at " + timestamp);
            // additional_info is only a parameter and is not part of the body; the response text
            // is discarded.
            await _httpClient.PostJsonForResultAsString("voip/sip/callback", new { origin, destination, direction, status, extensions, call_id, channel_token, timestamp }).ConfigureAwait(false);
        }
    }

    public class Note
    {
        public int Id { get; set; }
        public ContactEntity Contact { get; set; }
        public string Body { get; set; }
    }

    /// <summary>
    /// One page of results: Data holds the items, Links gives the neighbouring page URLs, and Meta
    /// gives the page's position.
    /// </summary>
    public class ListResponse<T>
    {
        public T[] Data { get; set; }
        public Links Links { get; set; }
        public Meta Meta { get; set; }
    }

    public class Links
    {
        public string First { get; set; }
        public string Last { get; set; }
        public string Prev { get; set; }
        public string Next { get; set; }
    }

    public class Meta
    {
        public int? CurrentPage { get; set; }
        public int? From { get; set; }
        public string Path { get; set; }
        public int? PerPage { get; set; }
        public int? To { get; set; }
    }
}
