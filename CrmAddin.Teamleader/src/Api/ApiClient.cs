/*
 * Wraps an HttpClient for the CRM's REST API, whose endpoints are dotted names such as "users.me"
 * resolved against a fixed base address. Each typed method builds the endpoint name with an
 * optional URL-encoded query and calls the generic SendAsync. That method hands off to the raw
 * SendAsync, which serializes POST bodies, waits out rate limits and turns JSON error bodies into
 * user-facing exceptions. The generic method then deserializes the reply with the shared
 * snake_case JsonSettings, and callers take the Data of the envelope. List methods either page
 * through every result or forward the caller's page number and size.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using IXRIRIX.Common.Exceptions;
using Newtonsoft.Json.Linq;
using System.Web;

namespace CrmAddin.Teamleader.Api
{
    internal class ApiClient
    {
      internal const int MAX_PAGE_SIZE = 50;

      private readonly HttpClient _http;

      /// <summary>
      /// The passed HttpClient is changed in place. By HttpClient rules its BaseAddress cannot be
      /// changed after it has sent a request, so it has to be handed over unused.
      /// </summary>
      internal ApiClient(HttpClient http)
      {
         _http = http;
         _http.BaseAddress = new Uri("https://api.focus.teamleader.eu/");
      }

      /// <summary>
      /// Error handling and retries happen in the raw overload before the body is read. Only
      /// successful responses reach deserialization here.
      /// </summary>
      private async Task<T> SendAsync<T>(HttpMethod method, string uri, object data = null)
      {
         var jsonResponse = await (await SendAsync(method, uri, data).ConfigureAwait(false)).Content.ReadAsStringAsync().ConfigureAwait(false);

         return JsonConvert.DeserializeObject<T>(jsonResponse, JsonSettings);
      }

      /// <summary>
      /// The body is sent only for POST, so data given with GET is ignored. A 429 reply that
      /// carries a parsable X-RateLimit-Reset header and a Date header is retried after a wait. Any
      /// other failure goes through EnsureSuccessStatusCodeAsync.
      /// </summary>
      private async Task<HttpResponseMessage> SendAsync(HttpMethod method, string uri, object data = null)
      {
						using (var request = new HttpRequestMessage(method, uri))
						{
							if (data != null && method == HttpMethod.Post)
							{
								var json = JsonConvert.SerializeObject(data, JsonSettings);
								request.Content = new StringContent(json, Encoding.UTF8, "application/json");
							}

							var response = await _http.SendAsync(request).ConfigureAwait(false);

							//if this is a rate limit response, wait until we have the necessary calls left, and try again
							if (response.StatusCode == (HttpStatusCode)429
							    && response.Headers.TryGetValues("X-RateLimit-Reset", out var resetHeaders)
							    && DateTimeOffset.TryParse(resetHeaders.FirstOrDefault(), out var resetTime)
							    && response.Headers.Date != null)
							{
								// The wait uses the server's own clock rather than the local one.
								// For example, with Date at 12:00:00 and a reset at 12:00:30 the
								// client waits 30 seconds. A reset already in the past gives a
								// one-second wait.
								var waitTime = resetTime - response.Headers.Date.Value;
								if (waitTime < TimeSpan.Zero)
									waitTime = TimeSpan.FromSeconds(1);

								Logger.Warning($"Rate limit exceeded. Waiting {waitTime} and retrying...", nameof(SendAsync));
								await Task.Delay(waitTime).ConfigureAwait(false);

								Logger.Debug($"Retrying {method}...", nameof(SendAsync));
								// The retry recurses with the original arguments and builds a new
								// HttpRequestMessage, because HttpClient refuses to send the same
								// request message twice.
								return await SendAsync(method, uri, data).ConfigureAwait(false);
							}

							try
							{
								await response.EnsureSuccessStatusCodeAsync().ConfigureAwait(false);
								return response;
							}
							catch (HttpResponseException ex)
							{
								//if it was a JSON content, the error will be like "{"title":"..."}", which can be displayed to the user
								if (ex.ResponseHeaders.TryGetValues("Content-Type", out var errorContentTypes) && errorContentTypes.Any(ct => ct.StartsWith("application/json", StringComparison.OrdinalIgnoreCase)))
								{
									// Only a non-empty "title" becomes a UserFriendlyException. A
									// JSON body without a title falls through to the rethrow.
									var errorBody = JObject.Parse(ex.Content);

									var errorTitle = (string)errorBody["title"];
									if (!string.IsNullOrEmpty(errorTitle))
										throw new UserFriendlyException(errorTitle);
								}

								// A bare throw keeps the original HttpResponseException and its
								// stack trace.
								throw;
							}
						}
      }

      internal async Task<User> GetMeAsync()
      {
         return (await SendAsync<Response<User>>(HttpMethod.Get, "users.me").ConfigureAwait(false)).Data;
      }

      internal async Task<RecordRef> CreateEventAsync(CalendarEvent calendarEvent)
      {
         return (await SendAsync<Response<RecordRef>>(HttpMethod.Post, "events.create", calendarEvent).ConfigureAwait(false)).Data;
      }

      internal async Task<RecordRef> AddContactAsync(ContactEntity contact)
      {
         return (await SendAsync<Response<RecordRef>>(HttpMethod.Post, "contacts.add", contact).ConfigureAwait(false)).Data;
      }

      internal async Task<RecordRef> AddCompanyAsync(CompanyEntity company)
      {
         return (await SendAsync<Response<RecordRef>>(HttpMethod.Post, "companies.add", company).ConfigureAwait(false)).Data;
      }

      /// <summary>
      /// Requests pages of 50 until a page comes back shorter than that. For example, 120 types
      /// take three requests returning 50, 50 and 20. With exactly 100, a third request returns an
      /// empty page, which ends the loop. A null Data counts as an empty page.
      /// </summary>
      internal async Task<NamedId[]> ListAllActivityTypesAsync()
      {
	       const int maxPageSize = 50;

				 var pageNumber = 1;

				 // ParseQueryString on an empty string gives a collection whose ToString writes
				 // URL-encoded pairs, so the bracketed keys are escaped in the URI.
				 var query = HttpUtility.ParseQueryString(String.Empty);
         query["page[size]"] = maxPageSize.ToString(CultureInfo.InvariantCulture);
         query["page[number]"] = pageNumber.ToString(CultureInfo.InvariantCulture);

         var types = new List<NamedId>();

         while (true)
         {
            var response = await SendAsync<Response<NamedId[]>>(HttpMethod.Get, $"activityTypes.list?{query}").ConfigureAwait(false);
            types.AddRange(response.Data ?? Enumerable.Empty<NamedId>());

            if ((response.Data?.Length ?? 0) < maxPageSize)
               break;

            query["page[number]"] = (++pageNumber).ToString(CultureInfo.InvariantCulture);
         }

         return types.ToArray();
      }

      internal async Task<RecordRef> AddTimeTrackingAsync(TimeTracking timeTracking)
      {
         return (await SendAsync<Response<RecordRef>>(HttpMethod.Post, "timeTracking.add", timeTracking).ConfigureAwait(false)).Data;
      }

      /// <summary>
      /// Uses the same paging scheme as ListAllActivityTypesAsync: stop on the first page with
      /// fewer than 50 definitions.
      /// </summary>
      internal async Task<CustomFieldDefinition[]> ListAllCustomFieldDefinitionsAsync()
      {
	       const int maxPageSize = 50;

         var pageNumber = 1;

         var query = HttpUtility.ParseQueryString(String.Empty);
         query["page[size]"] = maxPageSize.ToString(CultureInfo.InvariantCulture);
         query["page[number]"] = pageNumber.ToString(CultureInfo.InvariantCulture);

         var defs = new List<CustomFieldDefinition>();

         while (true)
         {
            var response = await SendAsync<Response<CustomFieldDefinition[]>>(HttpMethod.Get, $"customFieldDefinitions.list?{query}").ConfigureAwait(false);
            defs.AddRange(response.Data ?? Enumerable.Empty<CustomFieldDefinition>());

            if ((response.Data?.Length ?? 0) < maxPageSize)
               break;

            query["page[number]"] = (++pageNumber).ToString(CultureInfo.InvariantCulture);
         }

         return defs.ToArray();
      }

      /// <summary>
      /// Fetches one page only, as the caller chooses. Each non-empty tag is added with Add rather
      /// than the indexer, so every tag becomes its own filter[tags][] pair. The term filter is
      /// left out when blank. The query is written with XamarinSafeQueryToString, not ToString.
      /// </summary>
      internal async Task<ContactEntity[]> ListContacts(string[] tags, string nameOrEmailOrPhone, int pageNumber, int pageSize)
      {
         var query = HttpUtility.ParseQueryString(String.Empty);
         query["page[size]"] = pageSize.ToString(CultureInfo.InvariantCulture);
         query["page[number]"] = pageNumber.ToString(CultureInfo.InvariantCulture);
         if (tags?.Length > 0)
         {
	         foreach (var t in tags?.Where(t=>!String.IsNullOrEmpty(t)) ?? Enumerable.Empty<string>())
	         {
		         query.Add("filter[tags][]", t);
	         }
         }
         if (!String.IsNullOrWhiteSpace(nameOrEmailOrPhone))
         {
	         query["filter[term]"] = nameOrEmailOrPhone;
         }

         return (await SendAsync<Response<ContactEntity[]>>(HttpMethod.Get, $"contacts.list?{query.XamarinSafeQueryToString()}").ConfigureAwait(false)).Data;
      }

      /// <summary>
      /// Builds the same single-page query as ListContacts, against the companies endpoint.
      /// </summary>
      internal async Task<CompanyEntity[]> ListCompanies(string[] tags, string nameOrEmailOrPhone, int pageNumber, int pageSize)
      {
         var query = HttpUtility.ParseQueryString(String.Empty);
         query["page[size]"] = pageSize.ToString(CultureInfo.InvariantCulture);
         query["page[number]"] = pageNumber.ToString(CultureInfo.InvariantCulture);
         if (tags?.Length > 0)
         {
	         foreach (var t in tags?.Where(t=>!String.IsNullOrEmpty(t)) ?? Enumerable.Empty<string>())
	         {
		         query.Add("filter[tags][]", t);
	         }
         }
         if (!String.IsNullOrWhiteSpace(nameOrEmailOrPhone))
         {
	         query["filter[term]"] = nameOrEmailOrPhone;
         }

         return (await SendAsync<Response<CompanyEntity[]>>(HttpMethod.Get, $"companies.list?{query.XamarinSafeQueryToString()}").ConfigureAwait(false)).Data;
      }

      internal async Task<CompanyEntity> GetCompanyAsync(string id)
      {
	       var query = HttpUtility.ParseQueryString($"id={id}");

         return (await SendAsync<Response<CompanyEntity>>(HttpMethod.Get, $"companies.info?{query}").ConfigureAwait(false)).Data;
      }

      /// <summary>
      /// Asks the API to include the linked company records. When any come back, they are attached
      /// to the contact through SetRelatedCompaniesInfo. Otherwise the contact is returned as
      /// received.
      /// </summary>
      internal async Task<ContactEntity> GetContactAsync(string id)
      {
         var query = HttpUtility.ParseQueryString($"id={id}");
         query["include"] = "companies.company";

         var rawResult = await SendAsync<Response<ContactEntity>>(HttpMethod.Get, $"contacts.info?{query}").ConfigureAwait(false);
         var result = rawResult.Data;
         if (rawResult.Included?.Company?.Length > 0)
         {
	         result.SetRelatedCompaniesInfo(rawResult.Included.Company);
         }
         return result;
      }

      internal async Task LinkContactToCompanyAsync(string contactId, string companyId, string position, bool decisionMaker)
      {
	       // The reply body is discarded. Failure shows up only as an exception from SendAsync.
	       await SendAsync(HttpMethod.Post, "contacts.linkToCompany", new CompanyLink { Id = contactId, CompanyId=companyId, Position=position, DecisionMaker=decisionMaker }).ConfigureAwait(false);
      }

      /// <summary>
      /// Snake case maps ActivityTypeId to activity_type_id in both directions. Ignoring defaults
      /// leaves out null, zero and false values when serializing, so a false DecisionMaker is not
      /// sent at all.
      /// </summary>
      internal static JsonSerializerSettings JsonSettings { get; } = new JsonSerializerSettings
      {
         ContractResolver = new DefaultContractResolver { NamingStrategy = new SnakeCaseNamingStrategy() },
         Formatting = Formatting.Indented,
         DefaultValueHandling = DefaultValueHandling.Ignore
      };
    }
}
