// Stands in for Telepo (Device.Telepo): the web API on the configured server (https://api.telepo.com: tickets sign-in,
// contacts info/list, remote call control list/call/hangup, communication log; signed with the ticket token "t") and the
// websocket proxy of the branding's WebsocketServerString (wss://wsproxy.galnotec.com/telepo: Auth, then call events).
// POST /telepo/calls on the proxy host stands for the network: {"user","call_id","state","direction","remote_number"} starts or
// moves on a call of that user (EARLY, CONFIRMED, TERMINATED); ended calls go into the communication log.
// Users, their remote devices and the first log entries come from stubs/data/telepo.json.
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Telepo
    {
        public const string Host = "api.telepo.com";
        public const string WsHost = "wsproxy.galnotec.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "telepo.json"))).AsObject();
            var domain = (string)data["domain"];
            var users = data["users"].AsArray().Select(u => u.AsObject()).ToArray();
            var tokens = new ConcurrentDictionary<string, JsonObject>();
            var sockets = new ConcurrentDictionary<WebSocket, JsonObject>();
            var calls = new ConcurrentDictionary<string, JsonObject>();
            app.UseWebSockets();

            static string Md5(string s) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();
            static string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
            JsonObject User(string name) => users.FirstOrDefault(u => (string)u["user"] == name);
            JsonObject Signed(HttpRequest rq, string user) => tokens.TryGetValue((string)rq.Query["t"] ?? "", out var u) && (string)u["user"] == user ? u : null;
            var refused = Results.Json(new JsonObject { ["error"] = "Unauthorized" }, statusCode: 401);
            string Sip(string number) => "sip:" + number.Replace("+", "%2b") + "@" + domain;

            // A call event goes to the user's signed-in proxy sockets; a terminated call goes into the user's log.
            async Task Push(JsonObject user, JsonObject call, string state)
            {
                var id = (string)call["call_id"];
                call["state"] = state;
                call["seq_num"] = ((long?)call["seq_num"] ?? 0) + 1;
                if (state == "CONFIRMED")
                    call["answered"] = DateTime.UtcNow.ToString("o");
                if (state == "TERMINATED" && calls.TryRemove(id, out _))
                {
                    var outgoing = (string)call["direction"] == "OUTGOING";
                    var answered = call["answered"] != null;
                    data["log"].AsArray().Add(new JsonObject
                    {
                        ["user"] = (string)user["user"], ["itemId"] = id, ["isSeen"] = false, ["startTime"] = (string)call["started"],
                        ["itemType"] = outgoing ? "OUTGOING_CALL" : answered ? "INCOMING_CALL" : "MISSED_CALL",
                        ["remoteParty"] = new JsonObject { ["displayName"] = "", ["number"] = (string)call["number"], ["contactId"] = "" },
                        ["duration"] = answered ? (int)(DateTime.UtcNow - DateTime.Parse((string)call["answered"]).ToUniversalTime()).TotalSeconds : 0
                    });
                }
                else if (state != "TERMINATED")
                    calls[id] = call;
                var evt = new JsonObject
                {
                    ["seq_num"] = (long)call["seq_num"], ["call_id"] = id, ["state"] = state, ["direction"] = (string)call["direction"],
                    ["local_number"] = Sip((string)user["preferredNumber"]), ["remote_number"] = Sip((string)call["number"]),
                    ["timestamp"] = DateTime.UtcNow.ToString("o")
                };
                var bytes = Encoding.UTF8.GetBytes(evt.ToJsonString());
                foreach (var s in sockets.Where(s => s.Value == user && s.Key.State == WebSocketState.Open))
                    await s.Key.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None);
            }

            var api = app.MapGroup("/api").RequireHost(Host);
            // The ticket: D<base64 domain>.<base64 "P:md5(user:apis:md5(user:domain:password)):user:apis">.
            api.MapPost("/tickets/{dom}/{user}", (string dom, string user, HttpRequest rq) =>
            {
                var u = User(user);
                var apis = string.Join(":", rq.Query["api"].ToArray());
                var ticket = u == null ? null : "D" + B64(dom) + "." + B64("P:" + Md5($"{user}:{apis}:{Md5($"{user}:{dom}:{u["password"]}")}") + $":{user}:{apis}");
                if (dom != domain || ticket == null || ticket != (string)rq.Query["t"])
                    return refused;
                var token = Guid.NewGuid().ToString("N");
                tokens[token] = u;
                return Results.Json(new JsonObject { ["name"] = user, ["token"] = token, ["baseUrl"] = "https://" + Host + "/api/", ["allowedApis"] = new JsonArray(rq.Query["api"].Select(a => (JsonNode)a).ToArray()) });
            });
            api.MapGet("/contacts/info/{dom}/{id}", (string dom, string id, HttpRequest rq) =>
            {
                var u = Signed(rq, id.Split('@')[0]);
                return u == null ? refused : Results.Json(new JsonObject
                {
                    ["id"] = (string)u["id"], ["firstname"] = (string)u["firstname"], ["lastname"] = (string)u["lastname"], ["company"] = (string)u["company"],
                    ["preferredNumber"] = (string)u["preferredNumber"], ["type"] = "user", ["incall"] = calls.Values.Any(c => (string)c["user"] == (string)u["user"])
                });
            });
            api.MapGet("/contacts/list/{dom}/{user}", (string dom, string user, HttpRequest rq) => Signed(rq, user) == null ? refused : Results.Json(new JsonObject
            {
                ["contacts"] = new JsonArray(users.Select(u => (JsonNode)new JsonObject { ["id"] = (string)u["id"], ["firstname"] = (string)u["firstname"], ["lastname"] = (string)u["lastname"] }).ToArray())
            }));
            api.MapGet("/call/remote/{dom}/{user}/list", (string dom, string user, HttpRequest rq) =>
                Signed(rq, user) is JsonObject u ? Results.Json(new JsonObject { ["devices"] = new JsonObject { ["device"] = u["devices"].DeepClone() } }) : refused);
            api.MapPost("/call/remote/{dom}/{user}/{type}/call", async (string dom, string user, string type, HttpRequest rq) =>
            {
                if (Signed(rq, user) is not JsonObject u)
                    return refused;
                if (!u["devices"].AsArray().Any(d => (string)d["deviceType"] == type))
                    return Results.Json(new JsonObject { ["error"] = "no such device " + type }, statusCode: 400);
                var number = (string)rq.Query["destination"];
                while (number.Contains('%'))
                    number = Uri.UnescapeDataString(number);
                var call = new JsonObject { ["call_id"] = Guid.NewGuid().ToString("N"), ["user"] = (string)u["user"], ["direction"] = "OUTGOING", ["number"] = number, ["device"] = type, ["started"] = DateTime.UtcNow.ToString("o") };
                await Push(u, call, "EARLY");
                return Results.Json(new JsonObject { ["call"] = new JsonObject { ["callId"] = (string)call["call_id"] } });
            });
            api.MapPost("/call/remote/{dom}/{user}/hangup/{id}", async (string dom, string user, string id, HttpRequest rq) =>
            {
                if (Signed(rq, user) is not JsonObject u)
                    return refused;
                if (!calls.TryGetValue(id, out var call) || (string)call["user"] != (string)u["user"])
                    return Results.Json(new JsonObject { ["error"] = "no such call" }, statusCode: 404);
                await Push(u, call, "TERMINATED");
                return Results.Ok();
            });
            api.MapGet("/communicationlog/{dom}/{user}", (string dom, string user, HttpRequest rq) => Signed(rq, user) == null ? refused : Results.Json(new JsonObject
            {
                ["communicationLog"] = new JsonObject
                {
                    ["flushCache"] = false, ["generatedAt"] = DateTime.UtcNow.ToString("o"), ["hintCount"] = 0,
                    ["historyItems"] = new JsonObject { ["historyItem"] = new JsonArray(data["log"].AsArray().Where(i => (string)i["user"] == user).Select(i => i.DeepClone()).ToArray()) }
                }
            }));

            var ws = app.MapGroup("/telepo").RequireHost(WsHost);
            ws.Map("", async (HttpContext http) =>
            {
                if (!http.WebSockets.IsWebSocketRequest)
                    return Results.BadRequest();
                using var socket = await http.WebSockets.AcceptWebSocketAsync();
                var buffer = new byte[8192];
                try
                {
                    while (socket.State == WebSocketState.Open)
                    {
                        var r = await socket.ReceiveAsync(buffer, CancellationToken.None);
                        if (r.CloseStatus.HasValue)
                            break;
                        var msg = JsonNode.Parse(Encoding.UTF8.GetString(buffer, 0, r.Count)).AsObject();
                        if ((string)msg["Type"] != "Auth")
                            continue;
                        var name = ((string)msg["Username"] ?? "").Split('@');
                        var u = User(name[0]);
                        var ok = u != null && name.Length == 2 && name[1] == domain && (string)u["password"] == (string)msg["Password"] && (string)msg["Provider"] == Host;
                        if (ok)
                            sockets[socket] = u;
                        await socket.SendAsync(Encoding.UTF8.GetBytes(new JsonObject { ["Success"] = ok, ["Authorized"] = ok }.ToJsonString()), WebSocketMessageType.Text, true, CancellationToken.None);
                    }
                }
                catch (WebSocketException) { }
                sockets.TryRemove(socket, out _);
                return Results.Empty;
            });
            ws.MapPost("/calls", async (JsonObject body) =>
            {
                var u = User((string)body["user"]);
                var id = (string)body["call_id"];
                if (u == null)
                    return Results.NotFound();
                if (!calls.TryGetValue(id, out var call))
                {
                    if ((string)body["state"] == "TERMINATED")
                        return Results.NotFound();
                    call = new JsonObject { ["call_id"] = id, ["user"] = (string)u["user"], ["direction"] = (string)body["direction"] ?? "INCOMING", ["number"] = (string)body["remote_number"], ["started"] = DateTime.UtcNow.ToString("o") };
                }
                await Push(u, call, (string)body["state"]);
                return Results.Json(new JsonObject { ["clients"] = sockets.Count(s => s.Value == u), ["calls"] = calls.Count });
            });
        }
    }
}
