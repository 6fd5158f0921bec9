// Stands in for a BroadWorks Xtended Services Interface server (Device.Xsi, XSI-HTTP) on http://xsi.broadworks.example:
// XSI-Actions (profile with access devices and portal password, group/enterprise directory, call logs, busy lamp field, user services, call control) and
// XSI-Events (a streaming event channel answered with heartbeats, subscriptions to a user's calls, event responses).
// Users sign in with Basic auth; users, their call logs and services come from stubs/data/xsi.json and live in memory.
// Calls between users of the store ring each other. POST /network/calls {"to","from"} stands for a call from the network
// reaching a user, POST /network/answer {"callId"} for the far end answering a user's outgoing call; GET /network/calls
// lists the calls (with the DTMF digits sent on each), GET /network/subscriptions the users whose calls are subscribed to.
using System.Collections.Concurrent;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Channels;
using System.Xml.Linq;

namespace StubServers.Crm
{
    public static class Xsi
    {
        public const string Host = "xsi.broadworks.example";
        private const string Actions = "/com.broadsoft.xsi-actions/v2.0";
        private const string Events = "/com.broadsoft.xsi-events/v2.0";
        private static readonly XNamespace Ns = "http://schema.broadsoft.com/xsi";
        private static readonly XNamespace Xi = "http://www.w3.org/2001/XMLSchema-instance";

        private class XCall
        {
            public string Id, User, Personality, State, RemoteName, RemoteAddress, Digits = "";
            public long Start;
            public bool Answered;
            public XCall Peer;
        }

        private class Sub
        {
            public string Id, Subscriber, Target, SetId, AppId;
        }

        private class Chan
        {
            public string Id, SetId;
            public Channel<string> Queue = Channel.CreateUnbounded<string>();
        }

        private static XElement X(string name, params object[] content) => new XElement(Ns + name, content);

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "xsi.json"))).AsObject();
            var users = data["users"].AsArray().Select(u => u.AsObject()).ToList();
            var logs = data["callLogs"].AsObject();
            var services = new Dictionary<string, XElement>(StringComparer.OrdinalIgnoreCase);
            var blf = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            var calls = new List<XCall>();
            var subs = new ConcurrentDictionary<string, Sub>();
            var chans = new ConcurrentDictionary<string, Chan>();
            var seq = 0;

            JsonObject User(string id) => users.FirstOrDefault(u => string.Equals((string)u["userId"], id, StringComparison.OrdinalIgnoreCase));
            JsonObject ByAddress(string a) => users.FirstOrDefault(u => a == (string)u["extension"] || a == (string)u["number"]);
            // The signed-in user, from Basic auth.
            JsonObject Auth(HttpRequest rq)
            {
                var h = (string)rq.Headers.Authorization;
                if (h == null || !h.StartsWith("Basic ")) return null;
                var pair = Encoding.UTF8.GetString(Convert.FromBase64String(h.Substring(6))).Split(':', 2);
                var u = User(pair[0]);
                return u != null && (string)u["password"] == pair[1] ? u : null;
            }
            IResult Xml(XElement e) => Results.Text(new XDocument(new XDeclaration("1.0", "UTF-8", null), e).Declaration + e.ToString(), "application/xml");
            var refused = Results.Unauthorized();
            async Task<XElement> Body(HttpRequest rq) => XElement.Parse(await new StreamReader(rq.Body).ReadToEndAsync());
            XElement Details(JsonObject u) => X("directoryDetails", X("userId", (string)u["userId"]), X("firstName", (string)u["firstName"]), X("lastName", (string)u["lastName"]),
                X("groupId", (string)u["groupId"]), X("number", (string)u["number"]), X("extension", (string)u["extension"]),
                X("additionalDetails", X("emailAddress", (string)u["userId"]), X("department", (string)u["department"])));

            XElement CallXml(XCall c) => X("call", X("callId", c.Id), X("extTrackingId", "t-" + c.Id), X("personality", c.Personality), X("state", c.State),
                X("remoteParty", X("name", c.RemoteName), X("address", "tel:" + c.RemoteAddress), X("callType", "Network")), X("startTime", c.Start));

            // A call event goes to every channel of the subscriptions to the call's user.
            void Push(XCall c, string type)
            {
                foreach (var s in subs.Values.Where(s => string.Equals(s.Target, c.User, StringComparison.OrdinalIgnoreCase)))
                foreach (var ch in chans.Values.Where(ch => ch.SetId == s.SetId))
                {
                    var ev = new XElement(Ns + "Event", new XAttribute(XNamespace.Xmlns + "xsi", Ns), new XAttribute(XNamespace.Xmlns + "xsi1", Xi), new XAttribute(Xi + "type", "xsi:SubscriptionEvent"),
                        X("eventID", Guid.NewGuid().ToString()), X("sequenceNumber", Interlocked.Increment(ref seq)), X("userId", s.Subscriber), X("externalApplicationId", s.AppId),
                        X("subscriptionId", s.Id), X("channelId", ch.Id), X("targetId", s.Target),
                        X("eventData", new XAttribute(Xi + "type", "xsi:" + type), CallXml(c)));
                    ch.Queue.Writer.TryWrite(ev.ToString(SaveOptions.DisableFormatting));
                }
            }
            // Events of a call just created go out a moment later, after the answer that names it.
            void PushLater(XCall c, string type) => Task.Delay(300).ContinueWith(_ => Push(c, type));
            void Log(XCall c)
            {
                var kind = c.Personality == "Originator" ? "placed" : c.Answered ? "received" : "missed";
                var list = logs[c.User] as JsonArray ?? (JsonArray)(logs[c.User] = new JsonArray());
                list.Add(new JsonObject { ["type"] = kind, ["phoneNumber"] = c.RemoteAddress, ["name"] = c.RemoteName, ["time"] = DateTime.UtcNow.ToString("o"), ["callLogId"] = c.Id });
            }
            void Release(XCall c)
            {
                if (!calls.Remove(c)) return;
                c.State = "Released";
                Log(c);
                Push(c, "CallReleasedEvent");
            }
            XCall NewCall(string user, string personality, string remoteName, string remoteAddress) =>
                new XCall { Id = "callhalf-" + Guid.NewGuid().ToString("N").Substring(0, 10), User = user, Personality = personality, State = "Alerting", RemoteName = remoteName, RemoteAddress = remoteAddress, Start = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
            // A call reaching a user of the store rings there; the two halves move on together.
            XCall Ring(JsonObject to, string fromName, string fromAddress, XCall origin = null)
            {
                var t = NewCall((string)to["userId"], "Terminator", fromName, fromAddress);
                t.Peer = origin;
                if (origin != null) origin.Peer = t;
                calls.Add(t);
                PushLater(t, "CallReceivedEvent");
                return t;
            }
            string Name(JsonObject u) => (string)u["firstName"] + " " + (string)u["lastName"];

            var actions = app.MapGroup(Actions + "/user/{user}").RequireHost(Host);
            actions.AddEndpointFilter(async (ctx, next) =>
            {
                var me = Auth(ctx.HttpContext.Request);
                return me == null || !string.Equals((string)me["userId"], (string)ctx.HttpContext.Request.RouteValues["user"], StringComparison.OrdinalIgnoreCase) ? refused : await next(ctx);
            });
            actions.MapGet("/profile", (string user) =>
            {
                var u = User(user);
                return Xml(X("Profile", X("details", X("userId", (string)u["userId"]), X("firstName", (string)u["firstName"]), X("lastName", (string)u["lastName"]), X("groupId", (string)u["groupId"]),
                    X("serviceProvider", new XAttribute("isEnterprise", "false"), "sp1"), X("number", (string)u["number"]), X("extension", (string)u["extension"])),
                    X("additionalDetails", X("emailAddress", (string)u["userId"]))));
            });
            actions.MapGet("/profile/device", (string user) => Xml(X("AccessDevices", (User(user)["devices"] as JsonArray ?? new JsonArray()).Select(d =>
                X("accessDevice", X("deviceName", (string)d["deviceName"]), X("deviceLinePort", (string)d["deviceLinePort"]), X("deviceType", (string)d["deviceType"]))))));
            // The portal password changes only when the old one is given right.
            actions.MapPut("/profile/password/portal", async (string user, HttpRequest rq) =>
            {
                var body = await Body(rq);
                var u = User(user);
                if ((string)body.Element(Ns + "oldPassword") != (string)u["password"])
                    return Results.Text(X("ErrorInfo", X("summary", "The old password is wrong."), X("summaryEnglish", "The old password is wrong."), X("errorCode", 4001)).ToString(), "application/xml", statusCode: 400);
                u["password"] = (string)body.Element(Ns + "newPassword");
                return Results.Ok();
            });
            // Criteria: "*" wildcards, "/i" ignores case; all must match unless searchCriteriaModeOr=True.
            actions.MapGet("/directories/{mode:regex(^(group|enterprise)$)}", (string mode, HttpRequest rq) =>
            {
                var fields = new[] { "userId", "firstName", "lastName", "number", "extension", "emailAddress", "department" };
                var criteria = fields.Where(f => !string.IsNullOrEmpty(rq.Query[f])).Select(f =>
                {
                    var v = (string)rq.Query[f];
                    var ci = v.EndsWith("/i");
                    if (ci) v = v.Substring(0, v.Length - 2);
                    var re = new Regex("^" + Regex.Escape(v.Replace("\\/", "/")).Replace("\\*", ".*") + "$", ci ? RegexOptions.IgnoreCase : RegexOptions.None);
                    return (Func<JsonObject, bool>)(u => re.IsMatch((string)u[f == "emailAddress" ? "userId" : f] ?? ""));
                }).ToList();
                var or = rq.Query["searchCriteriaModeOr"] == "True";
                var found = users.Where(u => criteria.Count == 0 || (or ? criteria.Any(c => c(u)) : criteria.All(c => c(u)))).ToList();
                var start = int.TryParse(rq.Query["start"], out var s) ? s : 1;
                var count = int.TryParse(rq.Query["results"], out var r) ? r : 50;
                var page = found.Skip(start - 1).Take(count).ToList();
                var root = mode == "group" ? "Group" : "Enterprise";
                return Xml(X(root, X("startIndex", start), X("numberOfRecords", page.Count), X("totalAvailableRecords", found.Count), X(mode + "Directory", page.Select(Details))));
            });
            actions.MapGet("/directories/calllogs", (string user) =>
            {
                var list = (logs[user] as JsonArray ?? new JsonArray()).Select(e => e.AsObject()).ToList();
                XElement Kind(string k) => X(k, list.Where(e => (string)e["type"] == k).Select(e => X("callLogsEntry", X("phoneNumber", (string)e["phoneNumber"]),
                    X("name", (string)e["name"] ?? "Unavailable"), X("time", (string)e["time"]), X("callLogId", (string)e["callLogId"]))));
                return Xml(X("CallLogs", Kind("placed"), Kind("received"), Kind("missed")));
            });
            actions.MapGet("/services/busylampfield", (string user) =>
                Xml(X("BusyLampField", X("listURI", "blf-" + user), X("users", (blf.GetValueOrDefault(user) ?? new List<string>()).Select(id => X("userDetails", X("userId", id)))))));
            actions.MapPut("/services/busylampfield", async (string user, HttpRequest rq) =>
            {
                blf[user] = (await Body(rq)).Descendants(Ns + "userId").Select(e => e.Value).ToList();
                return Results.Ok();
            });
            // Other services keep what was last put; do not disturb starts off.
            actions.MapGet("/services/{name}", (string user, string name) =>
                services.TryGetValue(user + "/" + name, out var e) ? Xml(e)
                : name.Equals("donotdisturb", StringComparison.OrdinalIgnoreCase) ? Xml(X("DoNotDisturb", X("active", false), X("ringSplash", false)))
                : Results.NotFound());
            actions.MapPut("/services/{name}", async (string user, string name, HttpRequest rq) =>
            {
                services[user + "/" + name] = await Body(rq);
                return Results.Ok();
            });
            actions.MapGet("/calls", (string user) => Xml(X("Calls", calls.Where(c => c.User == user).Select(c => X("call", X("callId", c.Id), X("extTrackingId", "t-" + c.Id))))));
            actions.MapPost("/calls/new", (string user, string address) =>
            {
                var target = ByAddress(address);
                var me = User(user);
                var c = NewCall(user, "Originator", target != null ? Name(target) : null, address);
                calls.Add(c);
                PushLater(c, "CallOriginatedEvent");
                if (target != null) Ring(target, Name(me), (string)me["extension"], c);
                return Xml(X("CallStartInfo", X("callId", c.Id), X("externalTrackingId", "t-" + c.Id)));
            });
            XCall Mine(string user, string id) => calls.FirstOrDefault(c => c.Id == id && c.User == user);
            actions.MapPut("/calls/{id}/Talk", (string user, string id) =>
            {
                var c = Mine(user, id);
                if (c == null) return Results.NotFound();
                var answering = c.State == "Alerting";
                c.State = "Active";
                c.Answered = true;
                Push(c, answering ? "CallAnsweredEvent" : "CallRetrievedEvent");
                if (answering && c.Peer != null)
                {
                    c.Peer.State = "Active";
                    c.Peer.Answered = true;
                    Push(c.Peer, "CallAnsweredEvent");
                }
                return Results.Ok();
            });
            actions.MapPut("/calls/{id}/Hold", (string user, string id) =>
            {
                var c = Mine(user, id);
                if (c == null || c.State != "Active") return Results.NotFound();
                c.State = "Held";
                Push(c, "CallHeldEvent");
                return Results.Ok();
            });
            actions.MapPut("/calls/{id}/TransmitDTMF", (string user, string id, string PlayDTMF) =>
            {
                var c = Mine(user, id);
                if (c == null) return Results.NotFound();
                c.Digits += PlayDTMF;
                return Results.Ok();
            });
            // The far end goes on to the address; the user's half of the call ends.
            actions.MapPut("/calls/{id}/BlindTransfer", (string user, string id, string address) =>
            {
                var c = Mine(user, id);
                if (c == null) return Results.NotFound();
                var target = ByAddress(address);
                if (target != null) Ring(target, c.RemoteName, c.RemoteAddress);
                Release(c);
                return Results.Ok();
            });
            actions.MapDelete("/calls/{id}", (string user, string id) =>
            {
                var c = Mine(user, id);
                if (c == null) return Results.NotFound();
                Release(c);
                if (c.Peer != null) Release(c.Peer);
                return Results.Ok();
            });

            // The event channel stays open and carries the channel, heartbeats and events until it is deleted.
            app.MapPost("/com.broadsoft.async" + Events + "/channel", async (HttpContext http) =>
            {
                if (Auth(http.Request) == null) { http.Response.StatusCode = 401; return; }
                var body = await Body(http.Request);
                var ch = new Chan { Id = Guid.NewGuid().ToString(), SetId = body.Element(Ns + "channelSetId")?.Value };
                chans[ch.Id] = ch;
                http.Response.ContentType = "application/xml";
                async Task Send(string xml)
                {
                    await http.Response.WriteAsync(xml, http.RequestAborted);
                    await http.Response.Body.FlushAsync(http.RequestAborted);
                }
                try
                {
                    await Send(X("Channel", X("channelId", ch.Id), X("channelSetId", ch.SetId), X("expires", 3600)).ToString(SaveOptions.DisableFormatting));
                    await foreach (var doc in ch.Queue.Reader.ReadAllAsync(http.RequestAborted)) await Send(doc);
                }
                catch (OperationCanceledException) { }
                finally { chans.TryRemove(ch.Id, out _); }
            }).RequireHost(Host);
            var events = app.MapGroup(Events).RequireHost(Host);
            events.AddEndpointFilter(async (ctx, next) => Auth(ctx.HttpContext.Request) == null ? refused : await next(ctx));
            events.MapPut("/channel/{id}/heartbeat", (string id) =>
            {
                if (!chans.TryGetValue(id, out var ch)) return Results.NotFound();
                ch.Queue.Writer.TryWrite(X("ChannelHeartBeat").ToString(SaveOptions.DisableFormatting));
                return Results.Ok();
            });
            events.MapDelete("/channel/{id}", (string id) =>
            {
                if (chans.TryGetValue(id, out var ch)) ch.Queue.Writer.TryComplete();
                return Results.Ok();
            });
            events.MapPost("/channel/eventresponse", () => Results.Ok());
            events.MapPost("/user/{target}/subscription", async (string target, HttpRequest rq) =>
            {
                if (User(target) == null) return Results.NotFound();
                var body = await Body(rq);
                var s = new Sub { Id = Guid.NewGuid().ToString(), Subscriber = (string)Auth(rq)["userId"], Target = target, SetId = body.Element(Ns + "channelSetId")?.Value, AppId = body.Element(Ns + "applicationId")?.Value };
                subs[s.Id] = s;
                return Xml(X("Subscription", X("subscriptionId", s.Id), X("targetIdType", "User"), X("targetId", target), X("event", body.Element(Ns + "event")?.Value), X("expires", 3600)));
            });
            events.MapPut("/subscription/{id}", (string id) => subs.ContainsKey(id)
                ? Xml(X("Subscription", X("subscriptionId", id), X("expires", 3600))) : Results.NotFound());
            events.MapDelete("/subscription/{id}", (string id) => subs.TryRemove(id, out _) ? Results.Ok() : Results.NotFound());

            var network = app.MapGroup("/network").RequireHost(Host);
            network.MapPost("/calls", (JsonObject rq) =>
            {
                var to = User((string)rq["to"]);
                if (to == null) return Results.NotFound();
                return Results.Json(new JsonObject { ["callId"] = Ring(to, (string)rq["name"], (string)rq["from"]).Id });
            });
            network.MapPost("/answer", (JsonObject rq) =>
            {
                var c = calls.FirstOrDefault(x => x.Id == (string)rq["callId"] && x.State == "Alerting");
                if (c == null) return Results.NotFound();
                c.State = "Active";
                c.Answered = true;
                Push(c, "CallAnsweredEvent");
                return Results.Ok();
            });
            network.MapGet("/subscriptions", () => Results.Json(new JsonArray(subs.Values.Select(x => (JsonNode)x.Target).ToArray())));
            network.MapGet("/calls", () => Results.Json(new JsonArray(calls.Select(c => (JsonNode)new JsonObject
                { ["callId"] = c.Id, ["user"] = c.User, ["state"] = c.State, ["remote"] = c.RemoteAddress, ["digits"] = c.Digits }).ToArray())));
        }
    }
}
