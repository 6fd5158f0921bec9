/*
 * Wraps the HubSpot REST API over an HttpClient built by CreateApiClient, whose handler pipeline
 * runs a HubspotApiMessageHandler created with the key and token and exposing the last rate-limit
 * values it saw. The base class sends requests to relative endpoint paths given here. This class
 * turns 429 responses into a retry delay based on those rate-limit values, and maps error bodies
 * to HubSpot exception types. List methods build query strings and pass the paging cursor "after"
 * through unchanged, so callers walk pages by feeding back the cursor from each response. Dispose
 * releases both the handler and the HttpClient.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Hubspot.Api.Entities;
using CrmAddin.Hubspot.Api.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;

#nullable enable

namespace CrmAddin.Hubspot.Api
{
    internal class HubspotApiClient : BaseJsonApiClient, IDisposable
    {
        private const int HttpStatusTooManyRequests = 429;

        /// <summary>
        /// Kept so TryGetRetryAfter can read the rate-limit values from the same handler instance
        /// that is in the client's pipeline; it is disposed together with the client.
        /// </summary>
        private readonly HubspotApiMessageHandler _handler;
        private bool _isDisposed;

        internal static HubspotApiClient CreateApiClient(Func<HttpClientHandler, HttpMessageHandler> callback, string apiKey, string appToken)
        {
            // Captured from inside the factory callback, because only that lambda sees the handler
            // instance it builds.
            HubspotApiMessageHandler? handler = null;
            var client = HttpClientFactory.Default.CreateHttpClient(inner =>
            {
                handler = new HubspotApiMessageHandler(callback(inner), apiKey, appToken);
                return handler;
            });

            // Endpoint paths below have no leading slash and resolve against this base address,
            // e.g. "crm/v3/owners" becomes /crm/v3/owners.
            client.BaseAddress = new Uri(@"https://api.hubapi.com");

            // The null-forgiving handler! relies on the factory having run the callback before
            // CreateHttpClient returned; otherwise the client would hold a null handler.
            return new HubspotApiClient(client, handler!);
        }

        private HubspotApiClient(HttpClient httpClient, HubspotApiMessageHandler handler) : base(httpClient)
        {
            _handler = handler;
        }

        /// <summary>
        /// Only a 429 gives a delay. Every 429 returns true with a positive delay, except when the
        /// daily limit is spent, which throws instead.
        /// </summary>
        protected override bool TryGetRetryAfter(HttpResponseMessage response, out TimeSpan delay)
        {
            if ((int)response.StatusCode != HttpStatusTooManyRequests)
            {
                delay = TimeSpan.Zero;
                return false;
            }

            // Look at the request path and rate limit headers to determine how long to wait
            if (response.RequestMessage!.RequestUri!.PathAndQuery.Split(new[] { '?' })[0].EndsWith(@"/search"))
            {
                // Even if we limit our calls to 4/sec as suggested in the docs, we are seeing a few
                // TooManyRequests responses with no indication of daily or burst limits being exceeded.
                delay = TimeSpan.FromSeconds(1);
                Logger.Warning("Exceeded search API limit.");
            }
            else
            {
                // Both conditions must hold, so a DailyMax of zero is never read as a spent daily
                // limit.
                if (_handler.LastRateLimitValues.DailyRemaining == 0 && _handler.LastRateLimitValues.DailyMax > 0)
                {
                    Logger.Error($"Exceeded daily API limit of {_handler.LastRateLimitValues.DailyMax} requests. " +
                                 $"Try again tomorrow, buy a higher HubSpot product tier or an \"API Limit Increase\" " +
                                 $"addon, or make less use of the API.");
                    // Throwing here ends the retry path. The user sees the short message, while
                    // the detailed guidance goes only to the log.
                    throw new UserFriendlyException("This HubSpot account's daily API limit has been reached.");
                }

                // As with the daily check, a BurstMax of zero does not count as an exhausted burst
                // limit and falls to the unknown-limit branch.
                if (_handler.LastRateLimitValues.BurstRemaining == 0 && _handler.LastRateLimitValues.BurstMax > 0)
                {
                    // The wait is the burst window itself, e.g. a BurstIntervalMs of 10000 gives a
                    // 10 s delay before the retry.
                    delay = TimeSpan.FromMilliseconds(_handler.LastRateLimitValues.BurstIntervalMs);
                    if (delay > TimeSpan.Zero)
                        Logger.Warning($"Exceeded burst API limit of {_handler.LastRateLimitValues.BurstMax} requests per {_handler.LastRateLimitValues.BurstIntervalMs} ms.");
                    else
                    {
                        delay = TimeSpan.FromSeconds(10); // Just a wild guess - 10 secs
                        Logger.Error($"Exceeded burst API limit of {_handler.LastRateLimitValues.BurstMax} but cannot determine how long to wait before retrying.");
                    }
                }
                else
                {
                    // Reached when a non-search 429 shows neither the daily nor the burst limit
                    // exhausted in the handler's recorded values.
                    Logger.Error("An unknown API limit has been exceeded.");
                    delay = TimeSpan.FromSeconds(1); // Just guess and hope it's an intermittent problem
                }
            }

            return true;
        }

        protected override bool TryGetApiSpecificException(HttpResponseException hrx, out Exception? apiException)
        {
            // Expects HubSpot's JSON error shape in the response body; the null-forgiving Content!
            // assumes a body is present.
            var errorResponse = JsonConvert.DeserializeObject<ErrorResponse>(hrx.Content!);

            // A MISSING_SCOPES category gets its own exception carrying the required scopes; every
            // other category wraps the whole ErrorResponse.
            if (errorResponse.Category == @"MISSING_SCOPES")
            {
                apiException = new HubspotMissingScopesException(errorResponse.RequiredScopes!, hrx);
            }
            else
            {
                apiException = new HubspotApiException(errorResponse, hrx);
            }

            // Always true, so every HttpResponseException passed here is replaced by one of the
            // two HubSpot exception types.
            return true;
        }


        internal async Task<JObject> GetUserByOwnerEmailAddressAsync(string ownerEmailAddress)
        {
            // idProperty=EMAIL makes the path segment an email address rather than a user id.
            return await GetAsync<JObject>($"settings/v3/users/{ownerEmailAddress}?idProperty=EMAIL")
                .ConfigureAwait(false);
        }

        internal async Task<JObject> GetOwnerByUserIdAsync(string userId)
        {
            // idProperty=userId makes the path segment a user id rather than an owner id.
            return await GetAsync<JObject>($"crm/v3/owners/{userId}?idProperty=userId")
                       .ConfigureAwait(false);
        }

        internal async Task<Schema> GetSchemaByFqnAsync(string fullyQualifiedName)
        {
            return await GetAsync<Schema>($@"crm/v3/schemas/{fullyQualifiedName}")
                .ConfigureAwait(false);
        }

        internal async Task<JObject> GetAccountDetailsAsync()
        {
            return await GetAsync<JObject>(@"account-info/v3/details")
                .ConfigureAwait(false);
        }

        internal async Task<JObject> GetIntegrationsMeAsync()
        {
            return await GetAsync<JObject>(@"integrations/v1/me")
                .ConfigureAwait(false);
        }

        internal async Task<TicketPipeline[]> GetPipelinesForTicketsAsync()
        {
            var result = await GetAsync<JObject>(@"crm/v3/pipelines/tickets")
                .ConfigureAwait(false);
            // The pipelines arrive under "results". If that key is missing, the null-forgiving
            // access leads to a NullReferenceException rather than an empty array.
            return result[@"results"]!.ToObject<TicketPipeline[]>()!;
        }

        internal async Task<JObject> CreateObjectAsync(string objectName, JObject properties)
        {
            var body = new CreateBody { Properties = properties };
            return await PostAsync<JObject>($@"crm/v3/objects/{objectName}", body)
                .ConfigureAwait(false);
        }

        internal async Task AssociateCallToObjectAsync(string newCallId, string objectName, string recordId, string associationName)
        {
            // The association type is built by prefixing "call_to_", e.g. associationName
            // "contact" gives call_to_contact.
            await PutAsync($@"crm/v3/objects/calls/{newCallId}/associations/{objectName}/{recordId}/call_to_{associationName}")
                .ConfigureAwait(false);
        }

        internal async Task AssociateContactToCompanyAsync(string contactId, string companyId)
        {
            await PutAsync($@"crm/v3/objects/contacts/{contactId}/associations/companies/{companyId}/contact_to_company")
                .ConfigureAwait(false);
        }

        internal async Task<ListResponse<JObject>> SearchObjectsAsync(string objectName, SearchBody body, CancellationToken cancel)
        {
            return await PostAsync<ListResponse<JObject>>($@"crm/v3/objects/{objectName}/search", body, cancellationToken: cancel)
                       .ConfigureAwait(false);
        }

        internal async Task<ListResponse<JObject>> ListObjectsAsync(string objectName, bool archivedOnly, IEnumerable<string> properties, int limit, string? after)
        {
            var qp = System.Web.HttpUtility.ParseQueryString("");
            if (archivedOnly)
            {
                qp["archived"] = "true";
                // Archived listing sends an empty properties value, so the properties argument is
                // ignored in this case.
                qp["properties"] = "";
            }
            else
            {
                // Property names are comma-joined, e.g. ["name","phone"] becomes
                // properties=name,phone.
                qp["properties"] = string.Join(",", properties);
            }
            qp["limit"] = limit.ToString();
            // The first page passes a null or empty cursor and omits the parameter; later pages
            // pass the "after" value from the previous response.
            if (!string.IsNullOrEmpty(after))
            {
                qp["after"] = after;
            }

            return await GetAsync<ListResponse<JObject>>($"crm/v3/objects/{objectName}?{qp.XamarinSafeQueryToString()}")
                       .ConfigureAwait(false);
        }

        internal async Task<ListResponse<Owner>> ListOwnersAsync(int limit, string? after, CancellationToken cancellationToken = default)
        {
            var qp = System.Web.HttpUtility.ParseQueryString("");
            qp["limit"] = limit.ToString();
            if (!string.IsNullOrEmpty(after))
            {
                qp["after"] = after;
            }

            return await GetAsync<ListResponse<Owner>>($"crm/v3/owners?{qp.XamarinSafeQueryToString()}", cancellationToken)
                .ConfigureAwait(false);
        }

        internal async Task<ListResponse<Schema>> ListSchemasAsync(bool archivedOnly, string? after, CancellationToken cancellationToken = default)
        {
            var qp = System.Web.HttpUtility.ParseQueryString("");
            // The archived flag is always sent, explicitly false for live schemas.
            qp["archived"] = archivedOnly ? "true" : "false";
            if (!string.IsNullOrEmpty(after))
            {
                qp["after"] = after;
            }

            return await GetAsync<ListResponse<Schema>>($"crm/v3/schemas?{qp.XamarinSafeQueryToString()}", cancellationToken)
                .ConfigureAwait(false);
        }

        internal async Task<JObject?> GetObjectByIdAsync(string objectName, string objectId, IEnumerable<string> properties)
        {
            var qp = System.Web.HttpUtility.ParseQueryString("");
            qp["properties"] = string.Join(",", properties);
            
            // Calls HttpClient directly instead of the GetAsync helper, so a non-success status is
            // logged and yields null instead of an exception.
            var response = await HttpClient
                .GetAsync($@"crm/v3/objects/{objectName}/{objectId}?{qp.XamarinSafeQueryToString()}")
                .ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return JObject.Parse(await response.ReadAsStringOrThrow().ConfigureAwait(false));
            }

            Logger.Error($"Could not get {objectName} with id {objectId}: {response.StatusCode} {response.ReasonPhrase}.");
            return null;
        }

        internal async Task<ListResponse<JObject>> BatchReadAsync(string objectName, BatchReadBody body)
        {
            return await PostAsync<ListResponse<JObject>>($"crm/v3/objects/{objectName}/batch/read", body)
                       .ConfigureAwait(false);
        }

        /// <param name="fromObject">The name of the hubspot object you're sending a request from, eg. "contact"</param>
        /// <param name="toObject">The name of the hubspot object you want associations to, eg. "images"</param>
        /// <param name="id">The object's id in Hubspot</param>
        /// <param name="after">Cursor value used to get the next page in a list of results</param>
        internal async Task<JObject> BatchReadAssociationsAsync(string fromObject, string toObject, string id, string? after)
        {
            // The body holds one input with this id and the cursor. JObject.FromObject keeps a
            // null "after" as a JSON null by default, so the first page sends it as null.
            var body = JObject.FromObject(new
            {
                inputs = new[]
                {
                    new
                    {
                        id,
                        after
                    }
                }
            });

            // Uses the v4 associations endpoint, unlike the v3 paths used by the other methods.
            return await PostAsync<JObject>($"crm/v4/associations/{fromObject}/{toObject}/batch/read", body).ConfigureAwait(false);
        }

        /// <summary>
        /// _isDisposed makes repeated calls no-ops. With disposing false, managed objects are left
        /// alone and only the flag is set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                if (disposing)
                {
                    _handler?.Dispose();
                    HttpClient?.Dispose();
                }

                _isDisposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
