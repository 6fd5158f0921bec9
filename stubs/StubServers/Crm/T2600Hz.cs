// Stands in for a 2600Hz Kazoo platform (Device.T2600Hz) on the configured server https://kazoo.acme.example/: the
// Crossbar v2 API (PUT v2/user_auth with md5(user:password) gives an auth token; with X-Auth-Token: account users, a user's
// devices, a user's cdrs, a device's quickcall, and channel hangup/transfer) and the Blackhole websocket
// (wss://kazoo.acme.example/blackhole, the branding's WebsocketServerString) that pushes call.* events to the bindings a
// client subscribed. POST /network/calls stands for the network: {"owner_id","caller_id_number","caller_id_name"} rings the
// user's phone with a new call; {"call_id","event"} moves a channel on (CHANNEL_ANSWER, CHANNEL_HOLD, CHANNEL_DESTROY).
// Destroyed channels go into the cdrs. Account, users, devices and the first cdr come from stubs/data/t2600hz.json.
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class T2600Hz
    {
        public const string Host = "kazoo.acme.example";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "t2600hz.json"))).AsObject();
            var account = data["account"].AsObject();
            var accountId = (string)account["id"];
            var users = data["users"].AsArray().Select(u => u.AsObject()).ToArray();
            var tokens = new ConcurrentDictionary<string, string>();
            var sockets = new ConcurrentDictionary<WebSocket, ConcurrentDictionary<string, bool>>();
            var channels = new ConcurrentDictionary<string, JsonObject>();
            app.UseWebSockets();

            JsonObject User(string id) => users.FirstOrDefault(u => (string)u["id"] == id);
            JsonNode Public(JsonObject u)
            {
                var c = u.DeepClone().AsObject();
                c.Remove("password");
                return c;
            }
            IResult Envelope(JsonNode payload, int status = 200) =>
                Results.Json(new JsonObject { ["auth_token"] = "", ["status"] = status == 200 ? "success" : "error", ["data"] = payload, ["request_id"] = Guid.NewGuid().ToString("N") }, statusCode: status);

            // A channel event goes to every socket that subscribed its binding (call.<EVENT>.*).
            async Task Push(JsonObject ch, string name)
            {
                var owner = User((string)ch["owner_id"]);
                var evt = new JsonObject
                {
                    ["event_name"] = name, ["event_category"] = "call_event", ["call_id"] = (string)ch["call_id"], ["call_direction"] = (string)ch["direction"],
                    ["caller_id_number"] = (string)ch["caller_id_number"], ["caller_id_name"] = (string)ch["caller_id_name"],
                    ["callee_id_number"] = (string)ch["callee_id_number"], ["callee_id_name"] = (string)ch["callee_id_name"],
                    ["presence_id"] = (string)owner["presence_id"] + "@" + (string)account["realm"],
                    ["channel_name"] = "sofia/sipinterface_1/" + (string)owner["presence_id"] + "@" + (string)account["realm"],
                    ["custom_channel_vars"] = new JsonObject
                    {
                        ["account_id"] = accountId, ["owner_id"] = (string)owner["id"], ["call_interaction_id"] = (string)ch["interaction"]
                    }
                };
                var bytes = Encoding.UTF8.GetBytes(new JsonObject
                {
                    ["action"] = "event", ["name"] = name, ["subscribed_key"] = "call." + name + ".*", ["routing_key"] = "call." + name + "." + (string)ch["call_id"], ["data"] = evt
                }.ToJsonString());
                foreach (var s in sockets.Where(s => s.Value.ContainsKey("call." + name + ".*") && s.Key.State == WebSocketState.Open))
                    await s.Key.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None);
            }
            async Task Move(JsonObject ch, string name)
            {
                if (name == "CHANNEL_ANSWER")
                    ch["answered"] = DateTime.UtcNow.ToString("o");
                if (name == "CHANNEL_DESTROY" && channels.TryRemove((string)ch["call_id"], out _))
                {
                    var started = DateTime.Parse((string)ch["created"]).ToUniversalTime();
                    data["cdrs"].AsArray().Add(new JsonObject
                    {
                        ["id"] = Guid.NewGuid().ToString("N"), ["call_id"] = (string)ch["call_id"], ["owner_id"] = (string)ch["owner_id"], ["direction"] = (string)ch["direction"],
                        ["caller_id_number"] = (string)ch["caller_id_number"], ["caller_id_name"] = (string)ch["caller_id_name"],
                        ["callee_id_number"] = (string)ch["callee_id_number"], ["callee_id_name"] = (string)ch["callee_id_name"],
                        ["duration_seconds"] = (long)(DateTime.UtcNow - started).TotalSeconds,
                        ["billing_seconds"] = ch["answered"] == null ? 0 : Math.Max(1, (long)(DateTime.UtcNow - DateTime.Parse((string)ch["answered"]).ToUniversalTime()).TotalSeconds),
                        ["iso_8601_combined"] = started.ToString("o"), ["interaction_id"] = (string)ch["interaction"]
                    });
                }
                await Push(ch, name);
            }
            async Task<JsonObject> Create(JsonObject owner, string direction, string callerNumber, string callerName, string calleeNumber, string calleeName)
            {
                var ch = new JsonObject
                {
                    ["call_id"] = Guid.NewGuid().ToString("N"), ["interaction"] = Guid.NewGuid().ToString("N"), ["owner_id"] = (string)owner["id"], ["direction"] = direction,
                    ["caller_id_number"] = callerNumber, ["caller_id_name"] = callerName, ["callee_id_number"] = calleeNumber, ["callee_id_name"] = calleeName,
                    ["created"] = DateTime.UtcNow.ToString("o")
                };
                channels[(string)ch["call_id"]] = ch;
                await Push(ch, "CHANNEL_CREATE");
                return ch;
            }

            var v2 = app.MapGroup("/v2").RequireHost(Host);
            v2.MapPut("/user_auth", (JsonObject body) =>
            {
                var creds = (string)body["data"]?["credentials"];
                var u = (string)body["data"]?["account_name"] == (string)account["name"]
                    ? users.FirstOrDefault(x => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes($"{x["username"]}:{x["password"]}"))).ToLowerInvariant() == creds)
                    : null;
                if (u == null)
                    return Results.Json(new JsonObject { ["status"] = "error", ["message"] = "invalid credentials", ["error"] = "401", ["data"] = new JsonObject { ["message"] = "invalid credentials" } }, statusCode: 401);
                var token = Guid.NewGuid().ToString("N");
                tokens[token] = (string)u["id"];
                return Results.Json(new JsonObject { ["auth_token"] = token, ["status"] = "success", ["data"] = new JsonObject { ["account_id"] = accountId, ["owner_id"] = (string)u["id"] } }, statusCode: 201);
            });
            var acc = v2.MapGroup("/accounts/{account}").AddEndpointFilter(async (ctx, next) =>
                tokens.ContainsKey(ctx.HttpContext.Request.Headers["X-Auth-Token"].ToString()) && (string)ctx.HttpContext.Request.RouteValues["account"] == accountId
                    ? await next(ctx)
                    : Envelope(new JsonObject { ["message"] = "invalid credentials" }, 401));
            acc.MapGet("/users", () => Envelope(new JsonArray(users.Select(Public).ToArray())));
            acc.MapGet("/users/{user}", (string user) => User(user) is JsonObject u ? Envelope(Public(u)) : Envelope(new JsonObject { ["message"] = "bad identifier" }, 404));
            acc.MapGet("/users/{user}/devices", (string user) =>
                Envelope(new JsonArray(data["devices"].AsArray().Where(d => (string)d["owner_id"] == user).Select(d => d.DeepClone()).ToArray())));
            acc.MapGet("/users/{user}/cdrs", (string user) =>
                Envelope(new JsonArray(data["cdrs"].AsArray().Where(c => (string)c["owner_id"] == user).Select(c => c.DeepClone()).ToArray())));
            // Quickcall rings the device's owner first (shown as their call to the destination).
            acc.MapGet("/devices/{device}/quickcall/{destination}", async (string device, string destination) =>
            {
                var d = data["devices"].AsArray().FirstOrDefault(x => (string)x["id"] == device);
                if (d == null)
                    return Envelope(new JsonObject { ["message"] = "bad identifier" }, 404);
                var owner = User((string)d["owner_id"]);
                var ch = await Create(owner, "outbound", (string)owner["caller_id"]["internal"]["number"], (string)owner["caller_id"]["internal"]["name"], destination, "");
                return Envelope(new JsonObject { ["call_id"] = (string)ch["call_id"], ["device_id"] = device, ["destination"] = destination });
            });
            acc.MapPost("/channels/{channel}", async (string channel, JsonObject body) =>
            {
                if (!channels.TryGetValue(channel, out var ch))
                    return Envelope(new JsonObject { ["message"] = "channel not found" }, 404);
                var action = (string)body["data"]?["action"];
                if (action == "transfer")
                    ch["transferred_to"] = (string)body["data"]["target"];
                else if (action != "hangup")
                    return Envelope(new JsonObject { ["message"] = "unknown action " + action }, 400);
                await Move(ch, "CHANNEL_DESTROY");
                return Envelope(JsonValue.Create(action));
            });

            app.Map("/blackhole", async (HttpContext http) =>
            {
                if (!http.WebSockets.IsWebSocketRequest)
                    return Results.BadRequest();
                using var socket = await http.WebSockets.AcceptWebSocketAsync();
                var bindings = sockets[socket] = new ConcurrentDictionary<string, bool>();
                var buffer = new byte[8192];
                try
                {
                    while (socket.State == WebSocketState.Open)
                    {
                        var r = await socket.ReceiveAsync(buffer, CancellationToken.None);
                        if (r.CloseStatus.HasValue)
                            break;
                        var msg = JsonNode.Parse(Encoding.UTF8.GetString(buffer, 0, r.Count)).AsObject();
                        var ok = (string)msg["action"] == "subscribe" && tokens.ContainsKey((string)msg["auth_token"] ?? "") && (string)msg["data"]?["account_id"] == accountId;
                        if (ok)
                            bindings[(string)msg["data"]["binding"]] = true;
                        await socket.SendAsync(Encoding.UTF8.GetBytes(new JsonObject
                        {
                            ["action"] = "reply", ["request_id"] = (string)msg["request_id"], ["status"] = ok ? "success" : "error",
                            ["data"] = new JsonObject { ["subscribed"] = new JsonArray(ok ? new JsonNode[] { (string)msg["data"]["binding"] } : new JsonNode[0]), ["subscriptions"] = new JsonArray(bindings.Keys.Select(k => (JsonNode)k).ToArray()) }
                        }.ToJsonString()), WebSocketMessageType.Text, true, CancellationToken.None);
                    }
                }
                catch (WebSocketException) { }
                sockets.TryRemove(socket, out _);
                return Results.Empty;
            }).RequireHost(Host);

            app.MapPost("/network/calls", async (JsonObject body) =>
            {
                if ((string)body["call_id"] is string id)
                {
                    if (!channels.TryGetValue(id, out var ch))
                        return Results.NotFound();
                    await Move(ch, (string)body["event"]);
                    return Results.Json(ch.DeepClone());
                }
                if (User((string)body["owner_id"]) is not JsonObject owner)
                    return Results.NotFound();
                var created = await Create(owner, "inbound", (string)body["caller_id_number"], (string)body["caller_id_name"] ?? "", (string)owner["caller_id"]["internal"]["number"], (string)owner["caller_id"]["internal"]["name"]);
                return Results.Json(created.DeepClone());
            }).RequireHost(Host);
        }
    }
}
