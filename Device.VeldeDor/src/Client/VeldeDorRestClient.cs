using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Device.VeldeDor.Client.CommonDTO;
using Device.VeldeDor.Client.Exceptions;
using Device.VeldeDor.Client.RestDTO;
using Newtonsoft.Json;
using IXRIRIX.Common.Networking;

namespace Device.VeldeDor.Client
{
    // The REST JSON API: POST {server}/rest/{service}/{method} with the form fields params and auth_info (the session);
    // failures come back as {faultcode, faultstring}.
    public class VeldeDorRestClient : IDisposable
    {
        private readonly HttpClient _http = HttpClientFactory.Default.CreateHttpClient();
        private readonly string _baseUrl;

        public VeldeDorRestClient(string baseUrl)
        {
            _baseUrl = baseUrl.TrimEnd('/');
        }

        public string SessionId { get; private set; }

        public async Task Login(string login, string password)
        {
            SessionId = (await Call<LoginResponseDto>("Session", "login", new LoginRequestDto { Login = login, Password = password })).SessionId;
        }

        public async Task<T> Call<T>(string service, string method, object parameters)
        {
            var form = new Dictionary<string, string> { ["params"] = JsonConvert.SerializeObject(parameters ?? new object()) };
            if (SessionId != null)
                form["auth_info"] = JsonConvert.SerializeObject(new AuthInfoDto(SessionId));
            using (var rs = await _http.PostAsync($"{_baseUrl}/rest/{service}/{method}", new FormUrlEncodedContent(form)))
            {
                var text = await rs.Content.ReadAsStringAsync();
                if (!rs.IsSuccessStatusCode)
                {
                    var error = JsonConvert.DeserializeObject<ErrorDto>(text);
                    throw new PortaClientException(error?.Faultcode ?? ((int)rs.StatusCode).ToString(), error?.Faultstring ?? rs.ReasonPhrase);
                }
                return JsonConvert.DeserializeObject<T>(text);
            }
        }

        public void Dispose()
        {
            _http.Dispose();
        }
    }
}
