// Stands in for a CalneTo phone system (Device.CalneTo) on the configured server https://calneto.acme.example: the REST
// API /api/1 (auth/verify with the api_key, users/profile, contacts, calls; every request carries api_key) and the
// socket.io channel (/socket.io, Engine.IO 4 over a websocket, signed in with the verify token) that takes the call commands
// make_call, answer, hangup, transfer_blind, transfer_complete and pushes "call" events ({event, call}).
// POST /network/calls stands for the network: {"user_id","number","name"} rings that user's phone with a new call,
// {"call_id","state"} moves a call on ("active" when the far end answers, "ended" when it hangs up).
// Ended calls go into the user's call list. Users and the first call entry come from stubs/data/calneto.json.
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class CalneTo
    {
        public const string Host = "calneto.acme.example";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "calneto.json"))).AsObject();
            var users = data["users"].AsArray().Select(u => u.AsObject()).ToArray();
            var tokens = new ConcurrentDictionary<string, JsonObject>();
            var sockets = new ConcurrentDictionary<WebSocket, JsonObject>();
            var calls = new ConcurrentDictionary<string, JsonObject>();
            app.UseWebSockets();

            JsonObject ByKey(HttpRequest rq) => users.FirstOrDefault(u => (string)u["api_key"] == (string)rq.Query["api_key"]);
            IResult Error(string code, string message) => Results.Json(new JsonObject { ["code"] = code, ["message"] = message }, statusCode: 400);
            JsonNode Public(JsonObject u)
            {
                var c = u.DeepClone().AsObject();
                c.Remove("api_key");
                return c;
            }
            string PhoneOf(JsonObject u) => u["phones"].AsObject().Select(p => p.Key).FirstOrDefault();

            // A call's change goes to the user's sockets as a socket.io "call" event; an ended call goes into the user's call list.
            async Task Push(JsonObject call, string evt, string state)
            {
                call["state"] = state;
                var user = users.First(u => (string)u["user_id"] == (string)call["user_id"]);
                if (state == "active" && call["answered"] == null)
                    call["answered"] = DateTime.UtcNow.ToString("o");
                if (state == "ended" && calls.TryRemove((string)call["call_id"], out _))
                {
                    var outgoing = (string)call["direction"] == "out";
                    var status = call["answered"] == null ? "missed" : "answered";
                    var own = (string)user["numbers"].AsObject().Select(n => n.Value).First(n => (string)n["type"] == "internal")["number"];
                    data["calls"].AsArray().Add(new JsonObject
                    {
                        ["user_id"] = (string)user["user_id"], ["call_entry_id"] = (string)call["call_id"], ["from_user_id"] = outgoing ? (string)user["user_id"] : "",
                        ["from_number"] = outgoing ? own : (string)call["number"], ["to_number"] = outgoing ? (string)call["number"] : own,
                        ["from_status"] = status, ["to_status"] = status,
                        ["attempt"] = new JsonObject { ["date"] = (string)call["created"] }, ["end"] = new JsonObject { ["date"] = DateTime.UtcNow.ToString("o") }
                    });
                }
                var payload = new JsonObject
                {
                    ["call_id"] = (string)call["call_id"], ["state"] = state, ["on_hold"] = false, ["direction"] = (string)call["direction"],
                    ["originate"] = (bool)call["originate"], ["number"] = (string)call["number"], ["name"] = (string)call["name"], ["phone_id"] = (string)call["phone_id"]
                };
                var frame = Encoding.UTF8.GetBytes("42" + new JsonArray("call", new JsonObject { ["event"] = evt, ["call"] = payload }).ToJsonString());
                foreach (var s in sockets.Where(s => s.Value == user && s.Key.State == WebSocketState.Open))
                    await s.Key.SendAsync(frame, WebSocketMessageType.Text, true, CancellationToken.None);
            }
            JsonObject NewCall(JsonObject user, string direction, bool originate, string number, string name, string phoneId)
            {
                var call = new JsonObject
                {
                    ["call_id"] = Guid.NewGuid().ToString("N"), ["user_id"] = (string)user["user_id"], ["direction"] = direction, ["originate"] = originate,
                    ["number"] = number, ["name"] = name ?? "", ["phone_id"] = phoneId, ["created"] = DateTime.UtcNow.ToString("o")
                };
                calls[(string)call["call_id"]] = call;
                return call;
            }

            var api = app.MapGroup("/api/1").RequireHost(Host);
            api.MapPost("/auth/verify", (HttpRequest rq) =>
            {
                if (ByKey(rq) is not JsonObject u)
                    return Error("server.session.auth_failed", "Invalid API key");
                var token = Guid.NewGuid().ToString("N");
                tokens[token] = u;
                return Results.Json(new JsonObject { ["data"] = new JsonObject { ["token"] = token } });
            });
            api.MapGet("/users/profile", (HttpRequest rq) =>
                ByKey(rq) is JsonObject u ? Results.Json(new JsonObject { ["data"] = new JsonObject { ["user"] = Public(u) } }) : Error("server.session.auth_failed", "Invalid API key"));
            api.MapGet("/contacts", (HttpRequest rq, int? page) =>
            {
                if (ByKey(rq) == null)
                    return Error("server.session.auth_failed", "Invalid API key");
                var perPage = int.TryParse(rq.Query["per-page"], out var pp) ? pp : 100;
                var items = users.Skip(((page ?? 1) - 1) * perPage).Take(perPage).Select(u => (JsonNode)new JsonObject { ["reference_user"] = Public(u) });
                return Results.Json(new JsonObject { ["data"] = new JsonObject { ["contacts"] = new JsonArray(items.ToArray()) } });
            });
            api.MapGet("/calls", (HttpRequest rq, int? page) =>
            {
                if (ByKey(rq) is not JsonObject u)
                    return Error("server.session.auth_failed", "Invalid API key");
                var perPage = int.TryParse(rq.Query["per-page"], out var pp) ? pp : 100;
                var mine = data["calls"].AsArray().Where(c => (string)c["user_id"] == (string)u["user_id"]).Reverse().ToArray();
                return Results.Json(new JsonObject { ["data"] = new JsonObject
                {
                    ["total"] = mine.Length, ["calls"] = new JsonArray(mine.Skip(((page ?? 1) - 1) * perPage).Take(perPage).Select(c => c.DeepClone()).ToArray())
                } });
            });

            // Engine.IO 4 over a websocket: open packet, socket.io connect, then "42" event frames; "2"/"3" ping/pong.
            app.Map("/socket.io", async (HttpContext http) =>
            {
                if (!http.WebSockets.IsWebSocketRequest || !tokens.TryGetValue((string)http.Request.Query["token"] ?? "", out var user))
                    return Results.Unauthorized();
                using var socket = await http.WebSockets.AcceptWebSocketAsync();
                async Task Send(string text) => await socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None);
                await Send("0" + new JsonObject { ["sid"] = Guid.NewGuid().ToString("N"), ["upgrades"] = new JsonArray(), ["pingInterval"] = 25000, ["pingTimeout"] = 60000, ["maxPayload"] = 1000000 }.ToJsonString());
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
                        {
                            sockets[socket] = user;
                            await Send("40" + new JsonObject { ["sid"] = Guid.NewGuid().ToString("N") }.ToJsonString());
                        }
                        else if (text == "2")
                            await Send("3");
                        else if (text.StartsWith("42"))
                        {
                            var args = JsonNode.Parse(text.Substring(2)).AsArray();
                            var name = (string)args[0];
                            var a = args.Count > 1 ? args[1].AsObject() : new JsonObject();
                            var call = (string)a["call_id"] is string id && calls.TryGetValue(id, out var c) && (string)c["user_id"] == (string)user["user_id"] ? c : null;
                            switch (name)
                            {
                                case "make_call":
                                    await Push(NewCall(user, "out", true, (string)a["number"], "", (string)a["phone_id"] ?? PhoneOf(user)), "alerting", "starting");
                                    break;
                                case "answer" when call != null:
                                    await Push(call, "changed", "active");
                                    break;
                                case "hangup" when call != null:
                                    await Push(call, "changed", "ended");
                                    break;
                                case "transfer_blind" when call != null:
                                    call["transferred_to"] = (string)a["number"];
                                    await Push(call, "changed", "ended");
                                    break;
                                case "transfer_complete" when call != null && calls.TryGetValue((string)a["consult_call_id"] ?? "", out var consult):
                                    await Push(call, "changed", "ended");
                                    await Push(consult, "changed", "ended");
                                    break;
                            }
                        }
                    }
                }
                catch (WebSocketException) { }
                sockets.TryRemove(socket, out _);
                return Results.Empty;
            }).RequireHost(Host);

            app.MapPost("/network/calls", async (JsonObject body) =>
            {
                JsonObject call;
                if ((string)body["call_id"] is string id)
                {
                    if (!calls.TryGetValue(id, out call))
                        return Results.NotFound();
                    await Push(call, "changed", (string)body["state"]);
                }
                else
                {
                    if (users.FirstOrDefault(u => (string)u["user_id"] == (string)body["user_id"]) is not JsonObject user)
                        return Results.NotFound();
                    call = NewCall(user, "in", false, (string)body["number"], (string)body["name"], PhoneOf(user));
                    await Push(call, "alerting", "ringing");
                }
                return Results.Json(new JsonObject { ["call_id"] = (string)call["call_id"] });
            }).RequireHost(Host);
        }
    }
}
