/*
 * Builds the query for the phone lookup endpoint and reads the JSON reply as a SearchResponse,
 * with the path resolved against the client's base address.
 */
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Networking;

namespace CrmAddin.FuseMetrix.Api
{
    internal class FuseMetrixApiClient : BaseJsonApiClient
    {
        internal FuseMetrixApiClient(HttpClient httpClient) : base(httpClient) { }

        internal async Task<SearchResponse> SearchAsync(string phone, string q)
        {
            // Put query parameters.
            var queryParameters = HttpUtility.ParseQueryString(string.Empty);

            // An empty value is left out entirely, so with both empty the request goes to
            // "phone_lookup.php?" with no parameters.
            if (!string.IsNullOrEmpty(phone))
            {
                queryParameters["phone"] = phone;
            }

            if (!string.IsNullOrEmpty(q))
            {
                queryParameters["q"] = q;
            }

            return await GetAsync<SearchResponse>($"phone_lookup.php?{queryParameters.XamarinSafeQueryToString()}").ConfigureAwait(false);
        }
    }
}
