// Stands in for GoTo Connect (Device.Goto), Bearer token checked: the identity API (iam.servers.getgo.com
// identity/v1/Users/me), the API at https://api.jive.com (jif/v4 user data, users/v1/lines, calls/v2/calls to start a call
// from a line, call-history/v1/calls) and the realtime notifications (realtime.jive.com: v2/session, its subscriptions and
// its websocket that pushes the subscribed lines' call events). POST /network/calls on the realtime host stands for the
// network: {"line","legId","state","number"} starts a call leg at the line (RINGING) or moves one on (ANSWERED, HUNGUP);
// hung-up legs go into the call history. User, lines and the first history entry come from stubs/data/goto.json.
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Goto
    {
        public const string Host = "api.jive.com";
        public const string RealtimeHost = "realtime.jive.com";
        public const string IdentityHost = "iam.servers.getgo.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "goto.json"))).AsObject();
            var token = (string)data["token"];
            var sessions = new ConcurrentDictionary<string, HashSet<string>>();
            var sockets = new ConcurrentDictionary<WebSocket, string>();
            var calls = new ConcurrentDictionary<string, JsonObject>();
            app.UseWebSockets();

            async ValueTask<object> Authorized(EndpointFilterInvocationContext ctx, EndpointFilterDelegate next) =>
                ctx.HttpContext.Request.Headers.Authorization == "Bearer " + token
                    ? await next(ctx)
                    : Results.Json(new JsonObject { ["errorCode"] = "AUTHN_INVALID_TOKEN", ["message"] = "Invalid token" }, statusCode: 401);
            JsonObject Line(string id) => data["lines"].AsArray().FirstOrDefault(l => (string)l["id"] == id)?.AsObject();

            // A leg's new state goes to every session subscribed to its line; a hung-up leg goes into the call history.
            async Task Push(JsonObject leg, string state)
            {
                var id = (string)leg["legId"];
                var outgoing = (string)leg["direction"] == "recipient";
                leg["state"] = state;
                if (state == "ANSWERED")
                    leg["answerTime"] = DateTime.UtcNow.ToString("o");
                if (state == "HUNGUP")
                {
                    calls.TryRemove(id, out _);
                    data["history"].AsArray().Add(new JsonObject
                    {
                        ["account"] = (string)data["account"],
                        ["legId"] = id, ["originatorId"] = id, ["startTime"] = (string)leg["startTime"], ["answerTime"] = (string)leg["answerTime"],
                        ["direction"] = outgoing ? "OUTBOUND" : "INBOUND",
                        ["duration"] = (long)(DateTime.UtcNow - DateTime.Parse((string)leg["startTime"]).ToUniversalTime()).TotalMilliseconds,
                        // The history tells the call as made: the user's line called the number dialled.
                        ["caller"] = leg[outgoing ? "callee" : "caller"].DeepClone(), ["callee"] = leg[outgoing ? "caller" : "callee"].DeepClone()
                    });
                }
                else
                    calls[id] = leg;
                var line = (string)leg["line"];
                foreach (var s in sockets.Where(s => sessions.TryGetValue(s.Value, out var lines) && lines.Contains(line) && s.Key.State == WebSocketState.Open))
                {
                    var evt = new JsonObject
                    {
                        ["type"] = "announce", ["subId"] = s.Value, ["entityId"] = line,
                        ["data"] = new JsonObject
                        {
                            ["legId"] = id, ["created"] = DateTimeOffset.Parse((string)leg["startTime"]).ToUnixTimeMilliseconds(), ["participant"] = id,
                            ["callee"] = leg["callee"].DeepClone(), ["caller"] = leg["caller"].DeepClone(), ["direction"] = (string)leg["direction"],
                            ["state"] = state, ["ani"] = (string)leg["ani"], ["isClickToCall"] = outgoing
                        }
                    };
                    await s.Key.SendAsync(Encoding.UTF8.GetBytes(evt.ToJsonString()), WebSocketMessageType.Text, true, CancellationToken.None);
                }
            }
            // A leg at one of the user's lines: "recipient" for a call the user started (the line is rung first, showing the
            // number dialled), "initiator" for a call coming in from that number.
            JsonObject Leg(JsonObject line, string number, bool outgoing) => new JsonObject
            {
                ["legId"] = Guid.NewGuid().ToString("N"), ["line"] = (string)line["id"], ["startTime"] = DateTime.UtcNow.ToString("o"),
                ["direction"] = outgoing ? "recipient" : "initiator", ["ani"] = outgoing ? "<" + number + ">" : number,
                ["caller"] = new JsonObject { ["name"] = outgoing ? "Unknown" : "", ["number"] = number },
                ["callee"] = new JsonObject { ["name"] = (string)data["me"]["displayName"], ["number"] = (string)line["number"] }
            };

            var identity = app.MapGroup("/identity/v1").RequireHost(IdentityHost).AddEndpointFilter(Authorized);
            identity.MapGet("/Users/me", () => Results.Json(data["me"]));

            var api = app.MapGroup("").RequireHost(Host).AddEndpointFilter(Authorized);
            api.MapGet("/jif/v4/user/jiveId/{user}", (string user) => user == (string)data["me"]["userName"]
                ? Results.Json(new JsonObject { ["data"] = new JsonObject { ["tenants"] = new JsonObject { ["pbxes"] = data["pbxes"].DeepClone() } } })
                : Results.NotFound());
            api.MapGet("/users/v1/lines", () => Results.Json(new JsonObject { ["items"] = data["lines"].DeepClone() }));
            api.MapPost("/calls/v2/calls", async (JsonObject body) =>
            {
                if (Line((string)body["from"]?["lineId"]) is not JsonObject line || string.IsNullOrEmpty((string)body["dialString"]))
                    return Results.Json(new JsonObject { ["errorCode"] = "INVALID_ARGUMENTS" }, statusCode: 400);
                var leg = Leg(line, (string)body["dialString"], true);
                await Push(leg, "RINGING");
                return Results.Json(new JsonObject { ["call_id"] = (string)leg["legId"] }, statusCode: 201);
            });
            api.MapGet("/call-history/v1/calls", (string accountKey) => Results.Json(new JsonObject
            {
                ["items"] = new JsonArray(data["history"].AsArray().Where(h => (string)h["account"] == accountKey).Select(h => h.DeepClone()).ToArray())
            }));

            var realtime = app.MapGroup("/v2/session").RequireHost(RealtimeHost);
            realtime.MapPost("", () =>
            {
                var id = Guid.NewGuid().ToString("N");
                sessions[id] = new HashSet<string>();
                var self = $"https://{RealtimeHost}/v2/session/{id}";
                return Results.Json(new JsonObject { ["self"] = self, ["ws"] = $"wss://{RealtimeHost}/v2/session/{id}/ws", ["subscriptions"] = self + "/subscriptions" }, statusCode: 201);
            }).AddEndpointFilter(Authorized);
            realtime.MapPost("/{id}/subscriptions", (string id, JsonArray body) =>
            {
                if (!sessions.TryGetValue(id, out var lines))
                    return Results.NotFound();
                var result = new JsonObject();
                foreach (var sub in body)
                {
                    var ok = (string)sub["type"] == "dialog" && Line((string)sub["entity"]?["id"]) != null;
                    if (ok)
                        lines.Add((string)sub["entity"]["id"]);
                    result[(string)sub["id"]] = ok;
                }
                return Results.Json(result, statusCode: 207);
            }).AddEndpointFilter(Authorized);
            realtime.Map("/{id}/ws", async (string id, HttpContext http) =>
            {
                if (!http.WebSockets.IsWebSocketRequest || !sessions.ContainsKey(id))
                    return Results.NotFound();
                using var socket = await http.WebSockets.AcceptWebSocketAsync();
                sockets[socket] = id;
                var buffer = new byte[4096];
                try
                {
                    while (socket.State == WebSocketState.Open && !(await socket.ReceiveAsync(buffer, CancellationToken.None)).CloseStatus.HasValue) { }
                }
                catch (WebSocketException) { }
                sockets.TryRemove(socket, out _);
                sessions.TryRemove(id, out _);
                return Results.Empty;
            });

            app.MapPost("/network/calls", async (JsonObject body) =>
            {
                if (!calls.TryGetValue((string)body["legId"] ?? "", out var leg))
                {
                    if (Line((string)body["line"]) is not JsonObject line)
                        return Results.NotFound();
                    leg = Leg(line, (string)body["number"], false);
                }
                await Push(leg, (string)body["state"] ?? "RINGING");
                return Results.Json(leg.DeepClone());
            }).RequireHost(RealtimeHost);
        }
    }
}
