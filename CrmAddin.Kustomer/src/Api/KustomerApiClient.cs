/*
 * Wraps the CRM's REST API on top of the shared JSON client base, building relative paths for
 * customers, searches, conversations and notes. TryGetApiSpecificException turns an error response
 * carrying an "errors" array into a KustomerApiException. The other methods catch that exception
 * by its status, code or title to return null or false, or to try again. CreateCustomerAsync has
 * two fallbacks: on a duplicate error it searches for the customer by the first email, and on a
 * validation error it resends only the name, company and phones. Avatar download failures are
 * logged and turned into null, so they never reach the caller.
 */
using CrmAddin.Kustomer.Api.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Json;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;

namespace CrmAddin.Kustomer.Api
{
    internal class KustomerApiClient : BaseJsonApiClient
    {
        internal KustomerApiClient(HttpClient httpClient) : base(httpClient) { }

        protected override bool TryGetApiSpecificException(IXRIRIX.Common.Exceptions.HttpResponseException hrx, out Exception apiException)
        {
            // Parses the error body and keeps only the first element of its "errors" array as the
            // details. A body without such an array goes to the base handling.
            var content = JObject.Parse(hrx.Content);
            if (content.TryGetValue("errors", out var jToken) &&
                jToken.Type == JTokenType.Array)
            {
                var errors = jToken[0].ToObject<KustomerApiError>();
                apiException = new KustomerApiException(errors!, hrx);
                return true;
            }
            return base.TryGetApiSpecificException(hrx, out apiException);
        }

        internal async Task<Data<CustomerAttributes>?> GetCustomerByIdAsync(string id)
        {
            try
            {
                // The "include" query asks the API to embed the related location, phone, email and
                // url records in the response.
                var result = await GetAsync<SingleResult<CustomerAttributes>>(
                    $"customers/{id}",
                    new KeyValuePair<string, string>("include", "location,phone,email,url"))
                    .ConfigureAwait(false);
                return result?.Data;
            }
            catch (KustomerApiException x) when (x.Details?.Status == (int)HttpStatusCode.NotFound)
            {
            }
            // Null means the customer was not found. A 404 arrives as a KustomerApiException
            // through TryGetApiSpecificException and is swallowed, while every other error
            // propagates.
            return null;
        }

        internal async Task<SearchResult> SearchCustomersAsync(JObject searchCriteria, string? nextPageUrl = null)
        {
            // When nextPageUrl is given, it replaces the search path, so the same criteria are
            // posted to that page URL. This call goes straight to HttpClient instead of through
            // the base PostAsync.
            var result = await HttpClient.PostJsonForResultAs<SearchResult>(
                nextPageUrl ?? "customers/search",
                searchCriteria)
                .ConfigureAwait(false);
            return result;
        }

        internal async Task<RawImage?> DownloadAvatarAsync(Uri uri)
        {
            try
            {
                // Any failure is logged and yields null, so a broken avatar URL does not stop a
                // record from being built.
                var result = await HttpClient.GetByteArrayAsync(uri).ConfigureAwait(false);
                return new RawImage(result);
            }
            catch (Exception x)
            {
                Logger.Warning($"Failed to download avatar from {uri}: {x}");
            }
            return null;
        }

        internal async Task<string> CreateConversationAsync(string customerId, CreateCallConversationParams conversation)
        {
            var res = await PostAsync<SingleResult<JObject>>($"customers/{customerId}/conversations", conversation).ConfigureAwait(false);
            // The new conversation's id is read from Data.Id of the single-result response.
            return res.Data.Id;
        }

        internal async Task<bool> TryAddNoteToConversationAsync(string conversationId, string noteBody)
        {
            try
            {
                await PostAsync($"conversations/{conversationId}/notes", new JObject(new JProperty("body", noteBody))).ConfigureAwait(false);
                return true;
            }
            catch (KustomerApiException x) when (x.Details is { Status: 401 } err &&
                err.Source.TryGetValue("parameter", out var sourceParam) &&
                sourceParam.Type == JTokenType.String &&
                "roles".Equals((string)sourceParam))
            {
                // Detail holds the required role names, and a comma means several roles are
                // listed, so the wording changes to "one of the following".
                if (err.Detail.Contains(','))
                {
                    Logger.Warning("Failed to add note to conversation. The API key needs one of the following roles: " + err.Detail);
                }
                else
                {
                    Logger.Warning("Failed to add note to conversation. The API key needs the role: " + err.Detail);
                }
                // Only a 401 whose error source parameter is the string "roles" becomes false. Any
                // other error still propagates.
                return false;
            }
        }

        internal async Task<Data<CustomerAttributes>?> CreateCustomerAsync(CreateCustomerParams customer)
        {
            try
            {
                var result = await PostAsync<SingleResult<CustomerAttributes>>("customers", customer, new[] { new KeyValuePair<string, string>("include", "location,phone,email,url") })
                    .ConfigureAwait(false);
                return result.Data;
            }
            catch (KustomerApiException x) when (new[]
                {
                    "duplicate_attribute_value",
                    "duplicate_attribute_values"
                }.Contains(x.Details?.Code ?? "") && customer.Emails is { Length: > 0 })
            {
                // On a duplicate email, the existing customer is found by an exact ($eq) match on
                // the first email, and the first hit is returned instead of creating a new one.
                var email = customer.Emails[0];
                var customers = await SearchCustomersAsync(new JObject(
                    new JProperty("email", new JObject(
                        new JProperty("$eq", (string)email["email"]!)))))
                    .ConfigureAwait(false);
                return customers.Data.First();
            }
            catch (KustomerApiException x) when ((x.Details?.Title ?? "").Contains("validation error", StringComparison.OrdinalIgnoreCase))
            {
                // On a validation error, the request is retried with only name, company and
                // phones, dropping emails, urls and locations. Because of that, only phone is
                // requested in "include".
                var attempt = new CreateCustomerParams
                {
                    Name = customer.Name,
                    Company = customer.Company,
                    Phones = customer.Phones
                };
                var result = await PostAsync<SingleResult<CustomerAttributes>>("customers", attempt, new[] { new KeyValuePair<string, string>("include", "phone") })
                    .ConfigureAwait(false);
                return result.Data;
            }
        }
    }
}
