/*
 * Sends JSON requests to a subscription-listing endpoint and to a customer API whose root is held
 * in BaseAddress. InitializeAsync must run first. It adds the Subscription-Id header to the shared
 * HttpClient and finds that id among the listed subscriptions. It then picks the test or
 * production root from the subscription's Environment and throws a user-facing error unless the
 * Status is "active". Search, get and create all go through DoRequestAsync, which picks GET or
 * POST by whether a body is given and tags each request with a new Request-Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Logging;
using System.Web;
using System.Globalization;

namespace CrmAddin.Elead.Api
{
   class EleadApiClient : BaseJsonApiClient
   {
      public EleadApiClient(HttpClient httpClient) : base(httpClient)
      {
      }
      /// <summary>
      /// Null until InitializeAsync sets it, and the customer calls build their URIs from it, so
      /// they need that call first.
      /// </summary>
      internal string BaseAddress { get; set; }


      /// <summary>
      /// Uses a fixed endpoint rather than BaseAddress, so it works before InitializeAsync. It
      /// returns the "subscriptions" array of the response.
      /// </summary>
      internal async Task<EleadSubscription[]> GetSubscriptionsAsync()
      {
         var obj = await DoRequestAsync<JObject>(EleadSettings.FortellisSubscriptionsEndpoint, reqIdPrefix: "Subs-").ConfigureAwait(false);
         return obj.GetValue("subscriptions").ToObject<EleadSubscription[]>();
      }

      /// <summary>
      /// The criteria go in the POST body and paging goes in the query string. For example, page 0
      /// and pageSize 15 give "search?page=0&amp;pageSize=15"; the collection from
      /// ParseQueryString("") URL-encodes its pairs when turned into a string.
      /// </summary>
      internal async Task<JObject> SearchCustomersAsync(string firstName, string lastName, string phoneNumber, string emailAddress, int page, int pageSize = 15)
      {
         var query = HttpUtility.ParseQueryString("");
         query["page"] = Convert.ToString(page, CultureInfo.InvariantCulture);
         query["pageSize"] = Convert.ToString(pageSize, CultureInfo.InvariantCulture);
         var customersJson = await DoRequestAsync<JObject>($"{BaseAddress}/search?{query}", content:new
         {
            firstName,
            lastName,
            phoneNumber,
            emailAddress
         }, reqIdPrefix: "Search-").ConfigureAwait(false);
         return customersJson;
      }

      /// <summary>
      /// GET on BaseAddress with the customer id appended as a path segment.
      /// </summary>
      internal async Task<JObject> GetCustomerAsync(string customerId)
      {
         return await DoRequestAsync<JObject>($"{BaseAddress}/{customerId}", reqIdPrefix: "Get-").ConfigureAwait(false);
      }

      /// <summary>
      /// POSTs the customer JSON to the collection root and returns the response body.
      /// </summary>
      internal async Task<JObject> CreateCustomerAsync(JObject customer)
      {
         var content = customer;
         return await DoRequestAsync<JObject>($"{BaseAddress}/", content, reqIdPrefix: "Create-").ConfigureAwait(false);
      }

      /// <summary>
      /// Any non-null content makes the request a POST, so a GET never carries a body. The
      /// Request-Id is the prefix followed by the GUID as 32 hex digits without dashes, so log
      /// lines show which operation sent it.
      /// </summary>
      internal async Task<T> DoRequestAsync<T>(string uri, object content = null, string reqIdPrefix = "")
      {
         var reqId = reqIdPrefix + Guid.NewGuid().ToString("N");
         var method = content == null ? HttpMethod.Get : HttpMethod.Post;
         return await Send<T>(method, uri, content, new[] { new KeyValuePair<string, string>("Request-Id", reqId) }).ConfigureAwait(false);
      }

      /// <summary>
      /// Reads message and code from the JSON error body and always returns true. Every error
      /// response that reaches here therefore becomes an EleadFriendlyException that wraps the
      /// original exception.
      /// </summary>
      protected override bool TryGetApiSpecificException(HttpResponseException hrx, out Exception apiException)
      {
         var json = JObject.Parse(hrx.Content);

         var message = (string)json["message"];
         var code = (string)json["code"];
         apiException = new EleadFriendlyException(message, code, hrx);
         return true;
      }

      internal async Task InitializeAsync(string subscriptionId)
      {

         // Added to the client's default headers, so every later request carries it, starting with
         // the subscription lookup just below.
         HttpClient.DefaultRequestHeaders.Add("Subscription-Id", subscriptionId);
         var subscriptions = await GetSubscriptionsAsync().ConfigureAwait(false);
         // Exact, case-sensitive match on SubscriptionId.
         var subscription = subscriptions.FirstOrDefault(els => els.SubscriptionId == subscriptionId);

         if(subscription == null)
         {
            throw new UserFriendlyException("Could not find subscription with that id.");
         }

         // Only the exact value "Test" selects the test root; any other Environment, null
         // included, selects production.
         if(subscription.Environment == "Test")
         {
            BaseAddress = EleadSettings.TestBaseAddress;
         }
         else
         {
            BaseAddress = EleadSettings.ProductionBaseAddress;
         }

         // Any status other than exactly "active" is logged as an error and then always throws.
         // The message depends on the dates: with no activation date the subscription was never
         // activated, with only an activation date that date is shown, and with both dates the
         // range is shown.
         if(subscription.Status == "active")
         {
            Logger.Info($"Subscription {subscription.SubscriptionId} ({subscription.Environment}) for org {subscription.OrgId} ({subscription.OrgName}) is {subscription.Status} ({subscription.ActivationDate}-{subscription.DeactivationDate}).");
         }
         else
         {
            Logger.Error($"Subscription {subscription.SubscriptionId} ({subscription.Environment}) for org {subscription.OrgId} ({subscription.OrgName}) is {subscription.Status}! ({subscription.ActivationDate}-{subscription.DeactivationDate})");
            if (string.IsNullOrEmpty(subscription.ActivationDate))
            {
               throw new UserFriendlyException("Subscription has not been actived. Status: " + subscription.Status.OrDefaultIfNullOrEmpty("none"));
            }
            else if (string.IsNullOrEmpty(subscription.DeactivationDate))
            {
               throw new UserFriendlyException("Subscription is not active. Status: " + subscription.Status.OrDefaultIfNullOrEmpty("none") + ". Subscription was activated on " + subscription.ActivationDate + ".");
            }
            else
            {
               throw new UserFriendlyException("Subscription is not active. Status: " + subscription.Status.OrDefaultIfNullOrEmpty("none") + ". Subscription was active between " + subscription.ActivationDate + " and " + subscription.DeactivationDate + ".");
            }
         }

      }
   }
}
