// Stands in for a VelnoRel hosted phone system (Device.VelnoRel: VelnoRelProvider and VelnoRelDevice) at the server
// the login names (velnorel.example): ns-api/oauth2/token (password and refresh_token grants) and the ns-api endpoint
// POST /ns-api/?object=..&action=.. with a Bearer token: subscriber read, device read/create, uiconfig read/update,
// ndpserver read, cdr2 read, and call call/answer/disconnect/hold_orig/hold_term/unhold/xfer; plus the socket.io event
// channel (/socket.io, Engine.IO 4 over a websocket: "subscribe" {type:"call", subscriber, domain, bearer}) that pushes a
// "call" event with the call's record to each subscriber on it (remove:"yes" once the call is gone for them).
// POST /network/calls stands for the network: {"to","from","name"} rings subscriber "to" with a call from outside,
// {"callid","action"} lets the far end of a call "answer" or "hangup". Ended calls go into the cdr2 store.
// Other ns-api objects of the same server can be served from another file through VelnoRel.Objects (object name ->
// handler taking the request and the signed-in subscriber). Seeded from stubs/data/velnorel.json.
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class VelnoRel
    {
        public const string Host = "velnorel.example";

        public static readonly ConcurrentDictionary<string, Func<HttpRequest, JsonObject, Task<IResult>>> Objects = new();

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "velnorel.json"))).AsObject();
            var subscribers = data["subscribers"].AsArray().Select(s => s.AsObject()).ToArray();
            var tokens = new ConcurrentDictionary<string, JsonObject>();
            var refreshTokens = new ConcurrentDictionary<string, JsonObject>();
            var sockets = new ConcurrentDictionary<WebSocket, string>();
            var calls = new List<JsonObject>();
            var sending = new SemaphoreSlim(1);
            var pushes = Task.CompletedTask;
            var sync = new object();
            app.UseWebSockets();

            string Uid(JsonObject s) => (string)s["user"] + "@" + (string)s["domain"];
            JsonObject Local(string user, string domain) => subscribers.FirstOrDefault(s => (string)s["user"] == user && (string)s["domain"] == domain);
            JsonArray Array(IEnumerable<JsonNode> items) => new JsonArray(items.Select(i => i.DeepClone()).ToArray());
            long Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            string Q(HttpRequest rq, string key) => (string)rq.Query[key] ?? (rq.HasFormContentType ? (string)rq.Form[key] : null);

            // The call's record as it is now goes to the sockets of its local parties, a moment later (the platform pushes
            // after it has answered the request), in the order the changes were made.
            void Push(JsonObject call, bool remove = false)
            {
                var record = call.DeepClone().AsObject();
                if (remove)
                    record["remove"] = "yes";
                var uids = new[] { ((string)call["orig_sub"], (string)call["orig_domain"]), ((string)call["term_sub"], (string)call["term_domain"]) }
                    .Where(p => p.Item1 != null && Local(p.Item1, p.Item2) != null).Select(p => p.Item1 + "@" + p.Item2).ToArray();
                var frame = Encoding.UTF8.GetBytes("42" + new JsonArray("call", record).ToJsonString());
                lock (sync)
                    pushes = pushes.ContinueWith(_ => Task.Delay(150)).Unwrap().ContinueWith(async _ =>
                    {
                        foreach (var s in sockets.Where(s => uids.Contains(s.Value)).Select(s => s.Key).ToArray())
                            await Send(s, frame);
                    }).Unwrap();
            }
            async Task Send(WebSocket socket, byte[] frame)
            {
                await sending.WaitAsync();
                try
                {
                    if (socket.State == WebSocketState.Open)
                        await socket.SendAsync(frame, WebSocketMessageType.Text, true, CancellationToken.None);
                }
                catch (WebSocketException) { }
                finally
                {
                    sending.Release();
                }
            }

            JsonObject NewCall(string origUser, string origDomain, string origName, string termUser, string termDomain, string callId = null)
            {
                var term = Local(termUser, termDomain);
                var call = new JsonObject
                {
                    ["orig_callid"] = callId ?? Guid.NewGuid().ToString("N"), ["orig_sub"] = origUser, ["orig_domain"] = origDomain,
                    ["orig_from_user"] = origUser, ["orig_from_name"] = origName ?? "", ["orig_to_user"] = termUser,
                    ["term_callid"] = Guid.NewGuid().ToString("N"), ["term_sub"] = term != null ? termUser : null, ["term_domain"] = term != null ? termDomain : null,
                    ["term_user"] = termUser, ["time_start"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"), ["hostname"] = "core1." + Host,
                    ["sessionId"] = Guid.NewGuid().ToString("N"), ["start"] = Now()
                };
                lock (calls) calls.Add(call);
                Push(call);
                return call;
            }
            // Gone for both parties; each local party gets it in its cdr2 list (type 1 incoming, 0 outgoing).
            void End(JsonObject call)
            {
                lock (calls) calls.Remove(call);
                Push(call, true);
                foreach (var incoming in new[] { false, true })
                {
                    var user = (string)call[incoming ? "term_sub" : "orig_sub"];
                    var domain = (string)call[incoming ? "term_domain" : "orig_domain"];
                    if (user == null || Local(user, domain) == null)
                        continue;
                    var answered = call["answered"] != null ? (long?)call["answered"] : null;
                    data["cdrs"].AsArray().Add(new JsonObject
                    {
                        ["uid"] = user + "@" + domain, ["domain"] = domain, ["cdr_id"] = (string)call[incoming ? "term_callid" : "orig_callid"], ["type"] = incoming ? 1 : 0,
                        ["time_start"] = (long)call["start"], ["time_answer"] = answered, ["time_release"] = Now(), ["duration"] = answered.HasValue ? Now() - answered.Value : 0,
                        ["number"] = (string)call[incoming ? "orig_from_user" : "term_user"], ["name"] = incoming ? (string)call["orig_from_name"] : "", ["onnet"] = 0, ["hide"] = 0
                    });
                }
            }
            void Answer(JsonObject call)
            {
                call["answered"] = Now();
                call["time_answer"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
                Push(call);
            }
            // The call whose leg of the signed-in subscriber has the given id; orig tells which leg.
            JsonObject CallOf(string callId, JsonObject me, out bool orig)
            {
                JsonObject found;
                lock (calls)
                    found = calls.FirstOrDefault(c => ((string)c["orig_callid"] == callId && (string)c["orig_sub"] == (string)me["user"])
                        || ((string)c["term_callid"] == callId && (string)c["term_sub"] == (string)me["user"]));
                orig = found != null && (string)found["orig_callid"] == callId;
                return found;
            }
            // The far party of a call as seen from one leg: its number and whether it is one of ours.
            (string User, string Domain, string Name) Other(JsonObject call, bool orig) => orig
                ? ((string)call["term_user"], (string)call["term_domain"] ?? (string)call["orig_domain"], "")
                : ((string)call["orig_from_user"], (string)call["orig_domain"], (string)call["orig_from_name"]);

            app.MapPost("/ns-api/oauth2/token", async (HttpRequest rq) =>
            {
                var form = await rq.ReadFormAsync();
                JsonObject s = null;
                if (form["grant_type"] == "password")
                    s = subscribers.FirstOrDefault(x => (string)x["subscriber_login"] == form["username"] && (string)x["password"] == form["password"]);
                else if (form["grant_type"] == "refresh_token")
                    refreshTokens.TryGetValue((string)form["refresh_token"] ?? "", out s);
                if (s == null)
                    return Results.Json(new JsonObject { ["error"] = "invalid_grant", ["error_description"] = $"Password for user {form["username"]} is incorrect or user does not exist" }, statusCode: 403);
                var token = Guid.NewGuid().ToString("N");
                var refresh = Guid.NewGuid().ToString("N");
                tokens[token] = s;
                refreshTokens[refresh] = s;
                return Results.Json(new JsonObject
                {
                    ["access_token"] = token, ["refresh_token"] = refresh, ["expires_in"] = 3600, ["token_type"] = "Bearer",
                    ["domain"] = (string)s["domain"], ["apiversion"] = "44.1.0", ["uid"] = Uid(s)
                });
            }).RequireHost(Host);

            app.MapPost("/ns-api/", async (HttpRequest rq) =>
            {
                var auth = (string)rq.Headers.Authorization ?? "";
                if (!auth.StartsWith("Bearer ") || !tokens.TryGetValue(auth.Substring(7), out var me))
                    return Results.Json(new JsonObject { ["error"] = "invalid_token" }, statusCode: 401);
                if (rq.HasFormContentType)
                    await rq.ReadFormAsync();
                var obj = Q(rq, "object");
                var action = Q(rq, "action");
                bool orig;
                switch (obj, action)
                {
                    case ("subscriber", "read"):
                        return Results.Json(Array(subscribers.Where(s => (string)s["subscriber_login"] == Q(rq, "login") || Uid(s) == Q(rq, "login"))
                            .Select(s => { var c = s.DeepClone().AsObject(); c.Remove("password"); return c; })));
                    case ("device", "read"):
                        return Results.Json(Array(data["devices"].AsArray().Where(d => (string)d["subscriber_name"] == Q(rq, "user")
                            && (string)d["subscriber_domain"] == Q(rq, "domain") && (Q(rq, "device") == null || (string)d["aor"] == Q(rq, "device")))));
                    case ("device", "create"):
                        var aor = Q(rq, "device");
                        data["devices"].AsArray().Add(new JsonObject
                        {
                            ["aor"] = aor, ["subscriber_name"] = Q(rq, "user"), ["subscriber_domain"] = Q(rq, "domain"), ["user_agent"] = "",
                            ["aor_user"] = aor.Replace("sip:", "").Split('@')[0], ["authentication_key"] = Guid.NewGuid().ToString("N").Substring(0, 12)
                        });
                        return Results.Ok();
                    case ("uiconfig", "read"):
                        return Results.Json(Array(data["uiconfigs"].AsArray().Where(u => (string)u["user"] == Q(rq, "user") && (string)u["config_name"] == Q(rq, "config_name"))
                            .Select(u => new JsonObject { ["config_name"] = (string)u["config_name"], ["config_value"] = (string)u["config_value"] })));
                    case ("uiconfig", "update"):
                        var configs = data["uiconfigs"].AsArray();
                        foreach (var old in configs.Where(u => (string)u["user"] == Q(rq, "user") && (string)u["config_name"] == Q(rq, "config_name")).ToArray())
                            configs.Remove(old);
                        configs.Add(new JsonObject { ["user"] = Q(rq, "user"), ["config_name"] = Q(rq, "config_name"), ["config_value"] = Q(rq, "config_value") });
                        return Results.Ok();
                    case ("ndpserver", "read"):
                        return Results.Json(Array(data["ndpservers"].AsArray().Where(n => Q(rq, "server") == null || (string)n["name"] == Q(rq, "server"))));
                    case ("cdr2", "read"):
                        var from = DateTimeOffset.Parse(Q(rq, "start_date") + "Z").ToUnixTimeSeconds();
                        var to = DateTimeOffset.Parse(Q(rq, "end_date") + "Z").ToUnixTimeSeconds();
                        return Results.Json(Array(data["cdrs"].AsArray().Where(c => (string)c["uid"] == Q(rq, "uid") && (long)c["time_start"] >= from && (long)c["time_start"] < to)
                            .Reverse().Take(int.TryParse(Q(rq, "limit"), out var limit) ? limit : 100)));
                    case ("call", "call"):
                        NewCall((string)me["user"], (string)me["domain"], $"{me["first_name"]} {me["last_name"]}", Q(rq, "destination"), (string)me["domain"], Q(rq, "callid"));
                        return Results.Ok();
                    case ("call", "answer"):
                        if (CallOf(Q(rq, "callid"), me, out orig) is not JsonObject ringing || orig)
                            return Results.NotFound();
                        Answer(ringing);
                        return Results.Ok();
                    case ("call", "disconnect"):
                        if (CallOf(Q(rq, "callid"), me, out _) is not JsonObject gone)
                            return Results.NotFound();
                        End(gone);
                        return Results.Ok();
                    case ("call", "hold_orig" or "hold_term" or "unhold"):
                        if (CallOf(Q(rq, "callid"), me, out orig) is not JsonObject held)
                            return Results.NotFound();
                        held[orig ? "orig_call_info" : "term_call_info"] = action == "unhold" ? "active" : "held";
                        Push(held);
                        return Results.Ok();
                    case ("call", "xfer"):
                        if (CallOf(Q(rq, "callid"), me, out orig) is not JsonObject xfer)
                            return Results.NotFound();
                        var far = Other(xfer, orig);
                        End(xfer);
                        if (Q(rq, "dest_sessionId") is string session)
                        {
                            // Attended: the held call's far party and the consulted party are joined, and the user leaves both.
                            JsonObject consult;
                            lock (calls) consult = calls.FirstOrDefault(c => (string)c["sessionId"] == session);
                            if (consult == null)
                                return Results.NotFound();
                            var target = Other(consult, (string)consult["orig_sub"] == (string)me["user"]);
                            End(consult);
                            Answer(NewCall(far.User, far.Domain, far.Name, target.User, target.Domain));
                        }
                        else
                        {
                            // Blind: the far party is put through to the destination (sip:NNN@domain), which rings.
                            var dest = Q(rq, "destination").Replace("sip:", "").Split('@');
                            NewCall(far.User, far.Domain, far.Name, dest[0], dest.Length > 1 ? dest[1] : (string)me["domain"]);
                        }
                        return Results.Ok();
                }
                return Objects.TryGetValue(obj ?? "", out var handler) ? await handler(rq, me) : Results.NotFound();
            }).RequireHost(Host);

            // Engine.IO 4 over a websocket: open packet, socket.io connect, then "42" event frames; "2"/"3" ping/pong.
            app.Map("/socket.io", async (HttpContext http) =>
            {
                if (!http.WebSockets.IsWebSocketRequest)
                    return Results.BadRequest();
                using var socket = await http.WebSockets.AcceptWebSocketAsync();
                Task SendText(string text) => Send(socket, Encoding.UTF8.GetBytes(text));
                await SendText("0" + new JsonObject { ["sid"] = Guid.NewGuid().ToString("N"), ["upgrades"] = new JsonArray(), ["pingInterval"] = 25000, ["pingTimeout"] = 60000, ["maxPayload"] = 1000000 }.ToJsonString());
                var buffer = new byte[8192];
                try
                {
                    while (socket.State == WebSocketState.Open)
                    {
                        var r = await socket.ReceiveAsync(buffer, CancellationToken.None);
                        if (r.CloseStatus.HasValue)
                            break;
                        var text = Encoding.UTF8.GetString(buffer, 0, r.Count);
                        if (text.StartsWith("40"))
                            await SendText("40" + new JsonObject { ["sid"] = Guid.NewGuid().ToString("N") }.ToJsonString());
                        else if (text == "2")
                            await SendText("3");
                        else if (text.StartsWith("42"))
                        {
                            var args = JsonNode.Parse(text.Substring(2)).AsArray();
                            var a = args.Count > 1 ? args[1].AsObject() : new JsonObject();
                            // A subscription counts only with a valid token of that same subscriber.
                            if ((string)args[0] == "subscribe" && (string)a["type"] == "call" && tokens.TryGetValue((string)a["bearer"] ?? "", out var s)
                                && (string)s["user"] == (string)a["subscriber"])
                                sockets[socket] = Uid(s);
                        }
                    }
                }
                catch (WebSocketException) { }
                sockets.TryRemove(socket, out _);
                return Results.Empty;
            }).RequireHost(Host);

            app.MapPost("/network/calls", (JsonObject body) =>
            {
                if ((string)body["callid"] is string id)
                {
                    JsonObject call;
                    lock (calls) call = calls.FirstOrDefault(c => (string)c["orig_callid"] == id || (string)c["term_callid"] == id);
                    if (call == null)
                        return Results.NotFound();
                    if ((string)body["action"] == "answer")
                        Answer(call);
                    else
                        End(call);
                    return Results.Ok();
                }
                if (subscribers.FirstOrDefault(s => (string)s["user"] == (string)body["to"]) is not JsonObject to)
                    return Results.NotFound();
                var incoming = NewCall((string)body["from"], "pstn", (string)body["name"], (string)to["user"], (string)to["domain"]);
                return Results.Json(new JsonObject { ["callid"] = (string)incoming["term_callid"] });
            }).RequireHost(Host);
        }
    }
}
