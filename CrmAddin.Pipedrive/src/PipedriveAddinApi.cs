using System.Collections.Specialized;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Exceptions;

namespace CrmAddin.Pipedrive
{
    public sealed partial class PipedriveAddin
    {
        // Every call carries the API key as api_token; Pipedrive answers { success, data, additional_data } or
        // { success: false, error }, whose text becomes the exception's message.
        private async Task<Api.ApiResponse<T>> Send<T>(HttpMethod method, string resource, T body, NameValueCollection query)
            where T : class
        {
            var q = HttpUtility.ParseQueryString("");
            if (query != null)
                q.Add(query);
            q["api_token"] = Settings.ApiKey;
            using (var request = new HttpRequestMessage(method, resource + (resource.Contains("?") ? "&" : "?") + q))
            {
                if (body != null)
                    request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                using (var response = await _httpClient.SendAsync(request).ConfigureAwait(false))
                {
                    var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    var json = text.TrimStart().StartsWith("{") ? JObject.Parse(text) : new JObject();
                    if (!response.IsSuccessStatusCode || json.Value<bool?>("success") == false)
                        throw new UserFriendlyException((string)json["error"] ?? response.ReasonPhrase);
                    return json.ToObject<Api.ApiResponse<T>>();
                }
            }
        }
    }
}
