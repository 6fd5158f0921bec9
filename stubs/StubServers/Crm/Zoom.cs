// Stands in for Zoom Phone (Device.Zoom): the REST API at https://api.zoom.us/v2 (users/{u}, phone/users,
// phone/users/{u}/call_logs; Bearer token checked) and the event websocket of the branding's WebsocketServerString
// (wss://wsproxy.galnotec.com/zoom) that pushes phone.caller_*/phone.callee_* events. POST /zoom/events on the
// websocket host starts or moves on a call (the body is the event JSON); ended calls go into the call log.
// Users and the first call log come from stubs/data/zoom.json.
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Zoom
    {
        public const string Host = "api.zoom.us";
        public const string WsHost = "wsproxy.galnotec.com";

        private static readonly ConcurrentDictionary<WebSocket, bool> Sockets = new ConcurrentDictionary<WebSocket, bool>();

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "zoom.json"))).AsObject();
            var token = (string)data["token"];
            var calls = new ConcurrentDictionary<string, JsonObject>();
            app.UseWebSockets();

            var api = app.MapGroup("/v2").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
                ctx.HttpContext.Request.Headers.Authorization == "Bearer " + token
                    ? await next(ctx)
                    : Results.Json(new JsonObject { ["code"] = 124, ["message"] = "Invalid access token." }, statusCode: 401));
            api.MapGet("/users/{user}", (string user) => Results.Json(user == "me" ? data["me"] : data["phoneUsers"].AsArray().FirstOrDefault(u => (string)u["id"] == user)));
            api.MapGet("/phone/users", () => Results.Json(new JsonObject { ["users"] = data["phoneUsers"].DeepClone() }));
            api.MapGet("/phone/users/{user}/call_logs", (string user) => Results.Json(new JsonObject { ["call_logs"] = data["callLogs"].DeepClone() }));

            var ws = app.MapGroup("/zoom").RequireHost(WsHost);
            ws.Map("", async (HttpContext http) =>
            {
                if (!http.WebSockets.IsWebSocketRequest || http.Request.Headers.Authorization != "Bearer " + token)
                    return Results.Unauthorized();
                using var socket = await http.WebSockets.AcceptWebSocketAsync();
                Sockets[socket] = true;
                var buffer = new byte[4096];
                while (socket.State == WebSocketState.Open && !(await socket.ReceiveAsync(buffer, CancellationToken.None)).CloseStatus.HasValue) { }
                Sockets.TryRemove(socket, out _);
                return Results.Empty;
            });

            // A call event: kept while the call lasts, logged when it ends, and pushed to every connected client.
            ws.MapPost("/events", async (HttpRequest rq) =>
            {
                var evt = JsonNode.Parse(await new StreamReader(rq.Body).ReadToEndAsync()).AsObject();
                var name = (string)evt["event"];
                var call = evt["payload"]["object"].AsObject();
                var id = (string)call["call_id"];
                if (name.EndsWith("_ended") || name.EndsWith("_missed") || name.EndsWith("_rejected"))
                {
                    if (calls.TryRemove(id, out var started))
                        lock (data)
                            data["callLogs"].AsArray().Add(new JsonObject
                            {
                                ["id"] = id, ["caller_number"] = Number(started["caller"]),
                                ["callee_number"] = Number(started["callee"]),
                                ["direction"] = name.StartsWith("phone.callee") ? "inbound" : "outbound",
                                ["duration"] = name.EndsWith("_ended") ? 30 : 0, ["date_time"] = DateTime.UtcNow.ToString("o")
                            });
                }
                else
                    calls[id] = call;
                var bytes = Encoding.UTF8.GetBytes(evt.ToJsonString());
                foreach (var s in Sockets.Keys)
                    await s.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None);
                return Results.Json(new JsonObject { ["clients"] = Sockets.Count, ["calls"] = calls.Count });
            });
        }

        // A party's phone number, else its extension.
        private static string Number(JsonNode party) =>
            new[] { (string)party["phone_number"], (string)party["extension_number"] }.FirstOrDefault(n => !string.IsNullOrEmpty(n));
    }
}
