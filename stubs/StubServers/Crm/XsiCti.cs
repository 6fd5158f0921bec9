// Stands in for the CTI interface of the BroadWorks server (Device.Xsi, XSI-CTI): XML documents over TCP port 8011 on
// xsi.broadworks.example. Each <request> carries the user's credentials and an XSI call (uri, method, payload), which is put
// to Xsi.cs's server (the same users, calls and subscriptions) and answered with a <response> of its status and body. A channel
// added here is an Xsi.cs event channel whose events come over this connection as <event>s; a <keepalive> goes out every 15 s.
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.AspNetCore.Connections;
using Microsoft.AspNetCore.Server.Kestrel.Core;

namespace StubServers.Crm
{
    public static class XsiCti
    {
        private static readonly XNamespace Xsp = "http://schema.broadsoft.com/XspXMLInterface";
        private static readonly HttpClient Http = new HttpClient { BaseAddress = new Uri("http://" + Xsi.Host), Timeout = Timeout.InfiniteTimeSpan };
        private static readonly Regex End = new Regex(@"</(\w+:)?(request|keepaliveResponse|eventResponse)>");
        private static readonly Regex StreamEnd = new Regex(@"</(\w+:)?(Channel|Event)>|<(\w+:)?ChannelHeartBeat[^>]*/>");

        public static void Listen(KestrelServerOptions k) => k.Listen(IPAddress.Loopback, 8011, l => l.Run(Serve));

        private static XElement Doc(string name, string requestId, params object[] content) =>
            new XElement(Xsp + name, new XAttribute(XNamespace.Xmlns + "xsp", Xsp), new XElement(Xsp + "requestId", requestId), content);

        private static async Task Serve(ConnectionContext connection)
        {
            var write = new SemaphoreSlim(1);
            using var stop = CancellationTokenSource.CreateLinkedTokenSource(connection.ConnectionClosed);
            var closed = stop.Token;
            async Task Send(XElement doc)
            {
                await write.WaitAsync();
                try { await connection.Transport.Output.WriteAsync(Encoding.UTF8.GetBytes(doc.ToString(SaveOptions.DisableFormatting)), closed); }
                catch (Exception) { }
                finally { write.Release(); }
            }
            _ = Task.Run(async () =>
            {
                while (!closed.IsCancellationRequested)
                {
                    await Send(Doc("keepalive", Guid.NewGuid().ToString()));
                    await Task.Delay(15000, closed).ContinueWith(_ => { });
                }
            });
            var decoder = Encoding.UTF8.GetDecoder();
            var text = new StringBuilder();
            try
            {
                while (true)
                {
                    var read = await connection.Transport.Input.ReadAsync();
                    foreach (var segment in read.Buffer)
                    {
                        var chars = new char[decoder.GetCharCount(segment.Span, false)];
                        decoder.GetChars(segment.Span, chars, false);
                        text.Append(chars);
                    }
                    connection.Transport.Input.AdvanceTo(read.Buffer.End);
                    Match m;
                    while ((m = End.Match(text.ToString())).Success)
                    {
                        var doc = Regex.Replace(text.ToString(0, m.Index + m.Length), @"<\?xml.*?\?>", "");
                        text.Remove(0, m.Index + m.Length);
                        var rq = XElement.Parse(doc);
                        // Keepalive and event responses only acknowledge what went out.
                        if (rq.Name.LocalName != "request")
                            continue;
                        XElement answer;
                        try { answer = await Handle(rq, Send, closed); }
                        catch (Exception) { answer = Doc("response", (string)rq.Element("requestId"), new XElement(Xsp + "statusCode", 500)); }
                        await Send(answer);
                    }
                    if (read.IsCompleted)
                        break;
                }
            }
            catch (Exception) { }
            stop.Cancel();
        }

        // The request's call, put to the XSI server as its HTTP request; a new channel stays open and forwards its events.
        private static async Task<XElement> Handle(XElement rq, Func<XElement, Task> send, CancellationToken closed)
        {
            var id = (string)rq.Element("requestId");
            var call = rq.Element(Xsp + "payload")?.Elements().FirstOrDefault();
            string V(string name) => (string)call?.Elements().FirstOrDefault(e => e.Name.LocalName == name);
            var body = call?.Elements().FirstOrDefault(e => e.Name.LocalName == "payload")?.Elements().FirstOrDefault();
            var uri = V("uri") ?? "";
            var method = new HttpMethod(V("method") ?? "GET");
            var isChannel = method == HttpMethod.Post && uri.EndsWith("/v2.0/channel");
            // Subscriptions go to one address: with no id a new one, with an id and expiry a renewal, else its end.
            var sub = Regex.Match(uri, @"^(/[^/]+/v2\.0)/user/([^/?]+)$");
            if (sub.Success && body != null)
            {
                var subId = (string)body.Elements().FirstOrDefault(e => e.Name.LocalName == "subscriptionId");
                var renew = body.Elements().Any(e => e.Name.LocalName == "expires");
                (method, uri) = subId == null ? (HttpMethod.Post, $"{sub.Groups[1]}/user/{sub.Groups[2]}/subscription")
                    : (renew ? HttpMethod.Put : HttpMethod.Delete, $"{sub.Groups[1]}/subscription/{subId}");
            }
            var message = new HttpRequestMessage(method, (isChannel ? "/com.broadsoft.async" : "") + uri);
            message.Headers.Authorization = new AuthenticationHeaderValue("Basic", (string)rq.Element("credentials") ?? "");
            if (body != null && method != HttpMethod.Delete)
                message.Content = new StringContent(body.ToString(SaveOptions.DisableFormatting), Encoding.UTF8, "application/xml");
            var res = await Http.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, closed);
            XElement Answer(XElement payload) => Doc("response", id, new XElement(Xsp + "statusCode", (int)res.StatusCode), payload == null ? null : new XElement(Xsp + "payload", payload));
            if (!isChannel || !res.IsSuccessStatusCode)
            {
                var text = await res.Content.ReadAsStringAsync(closed);
                res.Dispose();
                return Answer(text.TrimStart().StartsWith("<") ? XElement.Parse(text) : null);
            }
            // The event stream: first the channel (the answer), then heartbeats and events, until the connection closes.
            var stream = new StreamReader(await res.Content.ReadAsStreamAsync(closed));
            var pending = new StringBuilder();
            var buffer = new char[8192];
            async Task<XElement> Next()
            {
                Match m;
                while (!(m = StreamEnd.Match(pending.ToString())).Success)
                {
                    var n = await stream.ReadAsync(buffer, closed);
                    if (n == 0)
                        return null;
                    pending.Append(buffer, 0, n);
                }
                var doc = pending.ToString(0, m.Index + m.Length);
                pending.Remove(0, m.Index + m.Length);
                return XElement.Parse(doc);
            }
            var channel = await Next();
            _ = Task.Run(async () =>
            {
                try
                {
                    for (var e = await Next(); e != null; e = await Next())
                        if (e.Name.LocalName == "Event")
                            await send(Doc("event", Guid.NewGuid().ToString(), new XElement(Xsp + "payload", e)));
                }
                catch (Exception) { }
                finally { res.Dispose(); }
            });
            return Answer(channel);
        }
    }
}
