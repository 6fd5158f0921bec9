/*
 * Wraps the Freshdesk REST API for contacts, companies, tickets, notes, contact activities and
 * avatars. It builds relative URIs with encoded query strings and sends them through the injected
 * HttpClient using the base class's GetAsync, PostAsync and GetBytes. Contact and company listings
 * go through GetPaginated, which waits out rate-limit responses and hands the response to
 * PaginatedResponse. HTTP error bodies become FreshdeskException through the
 * TryGetApiSpecificException override.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;

namespace CrmAddin.Freshdesk.Api
{
	class FreshdeskApiClient : BaseJsonApiClient
	{
		/// <summary>
		/// A second client, created from the default factory, used only for avatar URLs whose host
		/// differs from the API base address, so those requests don't go through the API client.
		/// </summary>
		readonly HttpClient _avatarDownloadClient = HttpClientFactory.Default.CreateHttpClient();

		public FreshdeskApiClient(HttpClient httpClient) : base(httpClient)
		{
			Logger.Info("Started Freshdesk API client on " + httpClient.BaseAddress?.ToString());
		}

		internal async Task<JObject> CreateContactAsync(JObject json) => await PostAsync<JObject>("contacts", json).ConfigureAwait(false);

		protected override bool TryGetApiSpecificException(HttpResponseException hrx, out Exception apiException)
		{
			// An HTTP error is reported as FreshdeskException when the body deserializes as
			// FreshdeskApiErrorResponse; otherwise (an empty body, or one that isn't JSON, which
			// throws here and is caught by the base class) the original HTTP error is left to the caller.
			var errorResponse = JsonConvert.DeserializeObject<FreshdeskApiErrorResponse>(hrx.Content);
			if (errorResponse == null)
			{
				apiException = null;
				return false;
			}
			// The HTTP exception is kept as the inner exception, so its status code and raw body
			// stay reachable from the FreshdeskException.
			apiException = new FreshdeskException(errorResponse, hrx);
			return true;
		}

		internal async Task<PaginatedResponse> ListAllContactsAsync(DateTime modifiedSinceUtc, string contactType, CancellationToken cancellationToken)
		{
			var qsc = HttpUtility.ParseQueryString(""); // fake parameter list - System.Net.HttpUtility requires something different to create one
			if (modifiedSinceUtc == DateTime.MinValue && contactType == "deleted") return PaginatedResponse.Empty; // can't list all deleted, must be modified since min date

			// ToUniversalTime returns a Utc-kind value, so the round-trip "O" format ends in Z; an
			// Unspecified input is treated as local time before conversion.
			qsc["_updated_since"] = modifiedSinceUtc.ToUniversalTime().ToString("O"); // ISO format on freshdesk
			
			// Starts at page 1 with 100 items per page; later pages come from the Link header that
			// PaginatedResponse extracts.
			qsc["per_page"] = "100";
			qsc["page"] = "1";
			if (!string.IsNullOrEmpty(contactType)) qsc["state"] = contactType;
			// The collection's ToString emits the pairs URL-encoded, in insertion order and joined
			// with &, e.g. _updated_since=...&per_page=100&page=1&state=deleted.
			return await GetPaginated($"contacts?{qsc}", cancellationToken).ConfigureAwait(false);
		}

		internal async Task<PaginatedResponse> ListAllCompaniesAsync(CancellationToken cancellationToken)
		{
			return await GetPaginated("companies", cancellationToken).ConfigureAwait(false);
		}

		/// <summary>
		/// Fetches one page; while the response carries a retry-after delay, it waits that long and
		/// calls itself again with no retry limit, and cancellation during the wait ends the call
		/// by throwing.
		/// </summary>
		internal async Task<PaginatedResponse> GetPaginated(string uri, CancellationToken cancellationToken)
		{
			using (var res = await HttpClient.GetAsync(uri, cancellationToken).ConfigureAwait(false))
			{
				if (TryGetRetryAfter(res, out TimeSpan gracePeriodDelay))
				{
					Logger.Warning($"Too Many Requests. Retrying in {gracePeriodDelay}...");
					await Task.Delay(gracePeriodDelay, cancellationToken).ConfigureAwait(false);
					return await GetPaginated(uri, cancellationToken).ConfigureAwait(false);
				}
				// Checked only after the retry-after case, so a rate-limited response is waited
				// out rather than reported as a failure.
				await res.EnsureSuccessStatusCodeAsync().ConfigureAwait(false);

				return await PaginatedResponse.GetPaginatedResponseAsync(res).ConfigureAwait(false);
			}
		}

		internal async Task<RawImage> DownloadAvatarAsync(Uri url)
		{
			try
			{
				byte[] data;
				// Only a URL on the API's own host goes through GetBytes on the API client; any
				// other host uses the separate avatar client.
				if (url.Host != HttpClient.BaseAddress.Host)
				{
					data = await _avatarDownloadClient.GetByteArrayAsync(url).ConfigureAwait(false);
				}
				else
				{
					data = await GetBytes(url.ToString(), CancellationToken.None).ConfigureAwait(false);
				}

				return new RawImage(data);
			}
			catch (Exception x)
			{
				Logger.Exception(x); // this most likely means an http error, but we really don't care because it's probably just Freshdesk having issues
				// A failure from either client yields null, so callers must treat a missing avatar
				// as a normal result.
				return null;
			}
		}

		internal async Task<JObject> GetContactAsync(string id, string contactState)
		{
			var qsc = HttpUtility.ParseQueryString(""); // fake parameter list - System.Net.HttpUtility requires something different to create one
			qsc["per_page"] = "1";
			if (!string.IsNullOrEmpty(contactState)) qsc["state"] = contactState;
			return await GetAsync<JObject>($"contacts/{id}?{qsc}").ConfigureAwait(false);
		}

		internal async Task<JObject[]> ContactsAutoCompleteAsync(string term)
		{
			var qsc = HttpUtility.ParseQueryString(""); // fake parameter list - System.Net.HttpUtility requires something different to create one
			qsc["term"] = term;
			return await GetAsync<JObject[]>($"contacts/autocomplete?{qsc}").ConfigureAwait(false);
		}

		internal async Task<JObject> CompaniesAutoCompleteAsync(string name)
		{
			var qsc = HttpUtility.ParseQueryString(""); // fake parameter list - System.Net.HttpUtility requires something different to create one
			qsc["name"] = name;
			// Unlike the contact autocomplete, this response is read as a single JSON object, not
			// an array.
			return await GetAsync<JObject>($"companies/autocomplete?{qsc}").ConfigureAwait(false);
		}

		internal async Task<JObject> ContactsSearchAsync(string query, int page)
		{
			var qsc = HttpUtility.ParseQueryString(""); // fake parameter list - System.Net.HttpUtility requires something different to create one
			qsc["query"] = query;
			qsc["page"] = page.ToString(CultureInfo.InvariantCulture);
			return await GetAsync<JObject>($"search/contacts?{qsc}").ConfigureAwait(false);
		}

		internal async Task<JObject> GetCompanyAsync(long? companyId)
		{
			try
			{
				return await GetAsync<JObject>($"companies/{companyId}").ConfigureAwait(false);
			}
			catch (HttpResponseException x) when (x.StatusCode  == HttpStatusCode.NotFound)
			{
				// Only a 404 is turned into a null result after a warning; any other HTTP error
				// propagates to the caller.
				Logger.Warning($"Company with id {companyId} was not found");
				return null;
			}
		}

		internal async Task<JObject> CreateCompanyAsync(JObject json)
		{
			return await PostAsync<JObject>("companies", json).ConfigureAwait(false);
		}

		internal async Task<JObject[]> GetTicketsByEmailAddressAsync(string emailAddress, int maxCount, bool includeDescription)
		{
			var qsc = HttpUtility.ParseQueryString(""); // fake parameter list - System.Net.HttpUtility requires something different to create one
			qsc["email"] = emailAddress;
			qsc["order_by"] = "updated_at";
			if (includeDescription)
			{
				qsc["include"] = "description";
			}
			// maxCount is applied after the whole response is fetched in updated_at order; e.g. 30
			// tickets with maxCount 5 keep the first 5, and 0 or a negative value gives an empty
			// array.
			return (await GetAsync<JObject[]>($"tickets?{qsc}").ConfigureAwait(false)).Take(maxCount).ToArray();
		}

		internal async Task<JObject[]> GetTicketsAsync(string requesterId, int maxCount, bool includeDescription = false)
		{
			var qsc = HttpUtility.ParseQueryString(""); // fake parameter list - System.Net.HttpUtility requires something different to create one
			qsc["requester_id"] = requesterId;
			qsc["order_by"] = "updated_at";
			if (includeDescription)
			{
				qsc["include"] = "description";
			}
			return (await GetAsync<JObject[]>($"tickets?{qsc}").ConfigureAwait(false)).Take(maxCount).ToArray();
		}

		internal async Task<JObject> WhoAmIAsync()
		{
			return await GetAsync<JObject>("agents/me").ConfigureAwait(false);
		}

		internal async Task<JObject> CreateTicketAsync(long contactId, string subject, string descriptionHtml, int source, long agentId)
		{
			// Priority, status and type are the same for every ticket created here; only the
			// requester, subject, description, source and agent come from the arguments.
			var obj = new
			{
				requester_id = contactId,
				subject = subject,
				description = descriptionHtml,
				source = source,
				agent_id = agentId,
				priority = 2,
				status = 1,
				type = (string)null
			};

			return await PostAsync<JObject>("tickets", obj).ConfigureAwait(false);
		}

		internal async Task<JObject> AddNoteAsync(string ticketId, string body, long? agentId = null)
		{
			// @private escapes the C# keyword, so the property serializes as "private"; every note
			// added here is private, and user_id is null when no agent is given.
			var obj = new
			{
				body = body,
				user_id = agentId,
				@private = true
			};

			return await PostAsync<JObject>("tickets/" + ticketId + "/notes", obj).ConfigureAwait(false);
		}

		internal async Task CreateContactActivityAsync(long contactId, string name, DateTime timestamp, string description, object context)
		{
			// Nests the activity together with the contact it belongs to; context is passed
			// through unchanged, while the performer, source and type values are fixed.
			var obj = new
			{
				activity = new
				{
					title = name,
					performed_at = timestamp,
					note = description,
					performer = new { type = "agent" },
					source = new { name = "Freshdesk Addin" },
					type = new { type = "Call" },
					context = context
				},
				contact = new
				{
					id = contactId
				}
			};

			// Awaited without ConfigureAwait(false), so unlike the other calls it resumes on the
			// caller's synchronization context; no response body is returned.
			await PostAsync("contact-activities", obj);
		}
	}
}
