// Stands in for the Caltetix cloud phone API that stubs/ConnectSDK (the vendor's ConnectSDK) calls for Device.Caltetix
// (https://api.caltetix.example, Bearer token of the signed-in user): the user (addressbook/v3/me), the directory, the
// user's click-to-call devices, call control (make, terminate, transfer, merge) and call event subscriptions delivered
// through a websocket. POST /voice/v2/calls/events hands the service a call event for a user (a call that reaches or
// moves on at the user's phone): it keeps the call while it lasts and pushes the event to the user's subscriptions.
// Users come from stubs/data/caltetix.json.
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Caltetix
    {
        public const string Host = "api.caltetix.example";

        public static void Map(WebApplication app, string dataDir)
        {
            var users = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "caltetix.json")))["users"].AsArray().Select(u => u.AsObject()).ToArray();
            var subscriptions = new ConcurrentDictionary<string, JsonObject>();
            var sockets = new ConcurrentDictionary<WebSocket, string>();
            var calls = new ConcurrentDictionary<string, JsonObject>();
            app.UseWebSockets();

            JsonObject User(HttpRequest rq) => users.FirstOrDefault(u => "Bearer " + (string)u["token"] == rq.Headers.Authorization.ToString());
            JsonObject Public(JsonObject u)
            {
                var c = u.DeepClone().AsObject();
                c.Remove("token");
                c.Remove("devices");
                return c;
            }
            JsonObject Hub(string id) => new JsonObject { ["id"] = id, ["whenExpired"] = DateTime.UtcNow.AddHours(1).ToString("o") };
            var unauthorized = Results.Json(new JsonObject { ["error"] = "invalid_token" }, statusCode: 401);
            var noCall = Results.Json(new JsonObject { ["error"] = "call not found" }, statusCode: 404);

            // A call event goes to every open subscription socket of the call's user; a finished call is forgotten.
            async Task Push(string userId, JsonObject evt)
            {
                var id = (string)evt["callId"];
                if ((string)evt["eventType"] == "callFinished")
                    calls.TryRemove(id, out _);
                else
                    calls[id] = new JsonObject { ["userId"] = userId, ["callDirection"] = (string)evt["callDirection"], ["caller"] = evt["caller"]?.DeepClone() };
                var bytes = Encoding.UTF8.GetBytes(evt.ToJsonString());
                foreach (var s in sockets.Where(s => s.Value == userId && s.Key.State == WebSocketState.Open))
                    await s.Key.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None);
            }
            Task Finish(string id, JsonObject call) => Push((string)call["userId"], new JsonObject
            {
                ["eventType"] = "callFinished", ["callId"] = id, ["callDirection"] = (string)call["callDirection"], ["caller"] = call["caller"]?.DeepClone()
            });

            var ab = app.MapGroup("/addressbook/v3").RequireHost(Host);
            ab.MapGet("/me", (HttpRequest rq) => User(rq) is JsonObject u ? Results.Json(Public(u)) : unauthorized);
            ab.MapGet("/contacts", (HttpRequest rq) =>
                User(rq) == null ? unauthorized : Results.Json(new JsonObject { ["results"] = new JsonArray(users.Select(Public).ToArray()) }));

            var voice = app.MapGroup("/voice/v2/calls").RequireHost(Host);
            voice.MapGet("/devices", (HttpRequest rq) =>
                User(rq) is JsonObject u ? Results.Json(new JsonObject { ["clickToCallDevices"] = u["devices"].DeepClone() }) : unauthorized);

            // Click to call: the user's device rings out to the destination; the "calling" event follows once the device dials.
            voice.MapPost("", async (HttpRequest rq) =>
            {
                var u = User(rq);
                if (u == null)
                    return unauthorized;
                var body = JsonNode.Parse(await new StreamReader(rq.Body).ReadToEndAsync());
                if (!u["devices"].AsArray().Any(d => (string)d["id"] == (string)body["deviceId"]))
                    return Results.Json(new JsonObject { ["error"] = "unknown device" }, statusCode: 400);
                var dest = (string)body["destination"];
                var callee = users.FirstOrDefault(o => (string)o["pbx"]["extension"] == dest || o["phoneNumbers"].AsArray().Any(p => (string)p["internationalFormatNumber"] == dest));
                var id = Guid.NewGuid().ToString("N");
                var evt = new JsonObject
                {
                    ["eventType"] = "calling", ["callId"] = id, ["callType"] = "clickToCall", ["callDirection"] = "outgoing",
                    ["caller"] = new JsonObject { ["phoneNumber"] = dest, ["displayName"] = (string)callee?["displayName"] ?? "" }
                };
                calls[id] = new JsonObject { ["userId"] = (string)u["id"], ["callDirection"] = "outgoing", ["caller"] = evt["caller"].DeepClone() };
                _ = Task.Delay(300).ContinueWith(_ => Push((string)u["id"], evt));
                return Results.Json(new JsonObject { ["callId"] = id });
            });
            voice.MapDelete("/{id}", async (HttpRequest rq, string id) =>
            {
                var u = User(rq);
                if (u == null)
                    return unauthorized;
                if (!calls.TryGetValue(id, out var call) || (string)call["userId"] != (string)u["id"])
                    return noCall;
                await Finish(id, call);
                return Results.NoContent();
            });
            // A blind transfer hands the call on: it ends for the user.
            voice.MapPost("/{id}/transfer", async (HttpRequest rq, string id) =>
            {
                var u = User(rq);
                if (u == null)
                    return unauthorized;
                var body = JsonNode.Parse(await new StreamReader(rq.Body).ReadToEndAsync());
                if (!calls.TryGetValue(id, out var call) || (string)call["userId"] != (string)u["id"] || string.IsNullOrEmpty((string)body["destination"]))
                    return noCall;
                await Finish(id, call);
                return Results.NoContent();
            });
            // Merging the held call with the other one joins their remote parties: both calls end for the user.
            voice.MapPost("/{id}/merge", async (HttpRequest rq, string id) =>
            {
                var u = User(rq);
                if (u == null)
                    return unauthorized;
                var other = (string)JsonNode.Parse(await new StreamReader(rq.Body).ReadToEndAsync())["callId"];
                if (!calls.TryGetValue(id, out var held) || !calls.TryGetValue(other ?? "", out var active)
                    || (string)held["userId"] != (string)u["id"] || (string)active["userId"] != (string)u["id"])
                    return noCall;
                await Finish(id, held);
                await Finish(other, active);
                return Results.NoContent();
            });

            voice.MapPost("/subscriptions", (HttpRequest rq) =>
            {
                var u = User(rq);
                if (u == null)
                    return unauthorized;
                var id = Guid.NewGuid().ToString("N");
                subscriptions[id] = u;
                return Results.Json(Hub(id));
            });
            voice.MapPut("/subscriptions/{id}", (HttpRequest rq, string id) =>
                subscriptions.TryGetValue(id, out var u) && u == User(rq) ? Results.Json(Hub(id)) : unauthorized);
            voice.MapDelete("/subscriptions/{id}", (HttpRequest rq, string id) =>
                subscriptions.TryGetValue(id, out var u) && u == User(rq) && subscriptions.TryRemove(id, out _) ? Results.NoContent() : unauthorized);
            voice.Map("/subscriptions/{id}/events", async (HttpContext http, string id) =>
            {
                var u = User(http.Request);
                if (!http.WebSockets.IsWebSocketRequest || u == null || !subscriptions.TryGetValue(id, out var owner) || owner != u)
                    return Results.Unauthorized();
                using var socket = await http.WebSockets.AcceptWebSocketAsync();
                sockets[socket] = (string)u["id"];
                var buffer = new byte[4096];
                try
                {
                    while (socket.State == WebSocketState.Open && subscriptions.ContainsKey(id)
                        && !(await socket.ReceiveAsync(buffer, CancellationToken.None)).CloseStatus.HasValue) { }
                }
                catch (WebSocketException) { }
                sockets.TryRemove(socket, out _);
                return Results.Empty;
            });

            // A call event at a user's phone (not part of the vendor API): {"userId":..., "eventType":..., "callId":..., ...}.
            voice.MapPost("/events", async (HttpRequest rq) =>
            {
                var evt = JsonNode.Parse(await new StreamReader(rq.Body).ReadToEndAsync()).AsObject();
                var userId = (string)evt["userId"];
                evt.Remove("userId");
                await Push(userId, evt);
                return Results.Json(new JsonObject { ["calls"] = calls.Count });
            });
        }
    }
}
