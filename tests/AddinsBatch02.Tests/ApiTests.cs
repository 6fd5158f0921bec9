using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using Addin.Api.X;
using Domain.Tests;
using Xunit;

namespace AddinsBatch02.Tests
{
    // The API on the program's own web server (http://localhost:10080/ in the harness's branding): requests and the events socket.
    [Collection("App")]
    public class ApiTests
    {
        private const string Calls = "http://localhost:10080/api/v1/calls";
        private readonly App _app;
        private readonly HttpClient _http = new HttpClient();

        public ApiTests(App app)
        {
            _app = app;
        }

        private HttpResponseMessage Post(string url, Dictionary<string, string> form)
        {
            HttpResponseMessage response = null;
            App.Until(() =>
            {
                try
                {
                    response = _http.PostAsync(url, new FormUrlEncodedContent(form)).Result;
                    return response.StatusCode != HttpStatusCode.NotFound;
                }
                catch (System.AggregateException)
                {
                    return false;
                }
            });
            return response;
        }

        private void EnableApi() => Addins.Enable(_app, Addins.Get<XApiAddin>(_app, "ApiAddin"), "{\"Enabled\":true,\"Urls\":[\"http://localhost:10080/\"]}");

        [Fact]
        public void RequestDialsOnTheDemoDeviceAndListsTheCall()
        {
            EnableApi();

            var dialed = Post(Calls, new Dictionary<string, string> { { "tel", "0800500021" } });

            Assert.Equal(HttpStatusCode.OK, dialed.StatusCode);
            App.Until(() => _app.Call("0800500021") != null);
            Assert.Contains("0800500021", _http.GetStringAsync(Calls).Result);
            _app.Session.MergedCallHub.Hangup(_app.Call("0800500021")).Wait();
            App.Until(() => _app.Call("0800500021") == null);
            Assert.DoesNotContain("0800500021", _http.GetStringAsync(Calls).Result);
        }

        [Fact]
        public void DialWithoutANumberIsRefused()
        {
            EnableApi();

            var refused = Post(Calls, new Dictionary<string, string>());

            Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
            Assert.Contains("Missing required parameter: tel", refused.Content.ReadAsStringAsync().Result);
            Assert.Empty(_app.Session.MergedCallHub.MergedCalls);
        }

        private static string Receive(ClientWebSocket ws)
        {
            var buffer = new byte[64 * 1024];
            var text = new StringBuilder();
            WebSocketReceiveResult r;
            do
            {
                r = ws.ReceiveAsync(new ArraySegment<byte>(buffer), new CancellationTokenSource(10000).Token).Result;
                text.Append(Encoding.UTF8.GetString(buffer, 0, r.Count));
            }
            while (!r.EndOfMessage);
            return r.MessageType == WebSocketMessageType.Close ? null : text.ToString();
        }

        [Fact]
        public void EventsSocketGetsTheCallsAndTheirChanges()
        {
            // A branding names its product, which the first event carries.
            App.BrandingValues["ProductNameString"] = "TalraDex";
            IXRIRIX.Common.Branding.Branding.Load(new IXRIRIX.Common.Branding.DictionaryBranding(App.BrandingValues));
            EnableApi();
            ClientWebSocket ws = null;
            string initial = null;
            // Until the add-in has registered its route, the server closes the socket at once.
            App.Until(() =>
            {
                ws = new ClientWebSocket();
                try { ws.ConnectAsync(new Uri("ws://localhost:10080/api/v1/events/client1"), CancellationToken.None).Wait(); }
                catch (AggregateException) { return false; }
                return (initial = Receive(ws)) != null;
            });

            Post(Calls, new Dictionary<string, string> { { "tel", "0800500022" } });
            string changed;
            while (!(changed = Receive(ws)).Contains("0800500022"))
            {
            }

            Assert.Contains("\"Initial\"", initial);
            Assert.DoesNotContain("0800500022", initial);
            Assert.Contains("\"CallsChanged\"", changed);
            _app.Session.MergedCallHub.Hangup(_app.Call("0800500022")).Wait();
            App.Until(() => _app.Call("0800500022") == null);
            ws.Abort();
        }
    }
}
