// Stand-in for the vendor ConnectSDK's HTTP layer: JSON requests to the Caltetix API with the provider's bearer token.
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using ConnectSDK.Common.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace ConnectSDK.Common
{
    internal class ApiConnection
    {
        public const string BaseUrl = "https://api.caltetix.example";
        public static readonly JsonSerializerSettings Json = new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() };
        private static readonly HttpClient Http = new HttpClient();

        public ApiConnection(IAuthorizationTokenProvider tokenProvider)
        {
            TokenProvider = tokenProvider;
        }

        public IAuthorizationTokenProvider TokenProvider { get; }

        public async Task<T> Send<T>(HttpMethod method, string path, object body = null, Func<string, Exception> error = null)
        {
            var rq = new HttpRequestMessage(method, BaseUrl + path);
            rq.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await TokenProvider.GetToken("connect"));
            if (body != null)
                rq.Content = new StringContent(JsonConvert.SerializeObject(body, Json), Encoding.UTF8, "application/json");
            using (var rs = await Http.SendAsync(rq))
            {
                var text = await rs.Content.ReadAsStringAsync();
                if (rs.StatusCode == HttpStatusCode.Unauthorized)
                    throw new AuthorizeException(text);
                if (!rs.IsSuccessStatusCode)
                    throw error?.Invoke(text) ?? new HttpRequestException(text);
                return JsonConvert.DeserializeObject<T>(text, Json);
            }
        }
    }
}
