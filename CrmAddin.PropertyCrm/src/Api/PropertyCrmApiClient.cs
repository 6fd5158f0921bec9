/*
 * Wraps the CRM's JSON call API: each request is posted to a query-string route under ApiUrl with
 * the current token, and every call except the token request also adds the firm id. The token
 * lives on the shared settings object, so a token fetched here is seen by the addin and is
 * persisted when the settings have storage. An error reply other than "No records found" triggers
 * one token refresh and retry where allowed, then surfaces as a UserFriendlyException.
 */
#nullable enable
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Networking;

namespace CrmAddin.PropertyCrm.Api
{
  internal class PropertyCrmApiClient : BaseJsonApiClient
  {
    private readonly PropertyCrmSettings _settings;

    private const string GetTokenRoute = "?r=callapi/gettoken";
    private const string SearchRoute = "?r=callapi/search";
    private const string GetContactRoute = "?r=callapi/getcontact";
    private const string AddContactRoute = "?r=callapi/addcontact";

    public PropertyCrmApiClient(HttpClient httpClient, PropertyCrmSettings settings) : base(httpClient)
    {
      // Routes are relative query strings resolved against this base address; a null or malformed
      // ApiUrl makes the Uri constructor throw here.
      httpClient.BaseAddress = new Uri(settings.ApiUrl!);
      _settings = settings;
    }

    internal async Task<bool> GetTokenAsync()
    {
      var request = new JObject(new JProperty("id", _settings.FirmId));
      // Passes false for re-authorization so a failing token request cannot recurse into another
      // token request; an error reply therefore throws instead of returning false.
      var responseData = await this.DoRequestAsync<ResponseData>(GetTokenRoute, request, false).ConfigureAwait(false);
      if (responseData.IsSuccess)
      {
        _settings.Token = responseData.Token!;
        if (_settings.Storage != null)
        {
          await _settings.Save().ConfigureAwait(false);
        }

        return true;
      }

      return false;
    }

    private void AddFirmIdToRequestData(JObject request) => request.Add(new JProperty("firmid", _settings!.FirmId));

    internal async Task<JObject[]> SearchAsync(SearchObject search)
    {
      var request = JObject.FromObject(search);
      AddFirmIdToRequestData(request);
      var responseData = await this.DoRequestAsync<ResponseData>(SearchRoute, request, true).ConfigureAwait(false);
      // Records arrives as an array for several hits or as a single object for one hit; anything
      // else, including a missing value, is read as no hits.
      return responseData?.Records is JArray jArray
        ? jArray.ToObject<JObject[]>()!
        : responseData?.Records is JObject jObject
          ? new[] { jObject }
          : Array.Empty<JObject>();
    }

    internal async Task<JObject?> GetClientAsync(string id)
    {
      var request = new JObject(new JProperty("ClientID", id));
      AddFirmIdToRequestData(request);
      var responseData = await this.DoRequestAsync<ResponseData>(GetContactRoute, request, true).ConfigureAwait(false);
      return responseData?.Records is JObject jObject
        ? jObject
        : null;
    }

    internal async Task AddClientAsync(JObject record)
    {
      // Adds firmid to the caller's object itself, so a record that already has a firmid property
      // makes JObject.Add throw.
      AddFirmIdToRequestData(record);
      await this.DoRequestAsync<JObject>(AddContactRoute, record, true)
        .ConfigureAwait(false);
    }

    private async Task<T> DoRequestAsync<T>(string route, JObject data, bool canReAuthorize)
    {
      var reAuthorize = true;
      var request = new RequestObject(_settings.Token!, data);
      ResponseObject response = await PostAsync<ResponseObject>(
                    route,
                    request)
                  .ConfigureAwait(false);
      // A "No records found" error counts as success, and its Data is converted like any other
      // reply.
      if (response.AcknowledgeType == "error" &&
          response.TechnicalMessage != "No records found")
      {
        // The retry passes false, so each call makes at most one re-login and one repeat of the
        // request.
        if (reAuthorize && canReAuthorize && await GetTokenAsync().ConfigureAwait(false))
        {
          return await DoRequestAsync<T>(route, data, false).ConfigureAwait(false);
        }

        throw new UserFriendlyException(response.Message.AddSuffix(".", StringComparison.OrdinalIgnoreCase));
      }

      return response.Data!.ToObject<T>()!;
    }
  }
}
