// Stands in for Microsoft Graph's users and presence API (https://graph.microsoft.com/v1.0/, Bearer token from the
// Teams MSAL sign-in) that Device.Graph calls: GET me/presence, users, users/{id or mail}, users/{id}/presence,
// users/{id}/photo/$value (none: 404), POST users/{id}/presence/setPresence (changes the user's presence; also with an
// app-only token of MicrosoftLogin.cs); and for the Teams recording bot's call events websocket of
// WebsocketServerString (wss://recordingbot.example/events, Authorization: "bearer <token>"): POST /calls on that host
// hands a call event ({"eventName":"CallUpdated","call":{...}}) to the sockets of the users named in its "users" list.
// Users, tokens and presence come from stubs/data/teams.json.
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Teams
    {
        public const string Host = "graph.microsoft.com";
        public const string BotHost = "recordingbot.example";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "teams.json"))).AsObject();
            var users = data["users"].AsArray().Select(u => u.AsObject()).ToArray();
            var presence = new ConcurrentDictionary<string, JsonObject>(data["presence"].AsObject().ToDictionary(p => p.Key, p => p.Value.AsObject()));
            var sockets = new ConcurrentDictionary<WebSocket, string>();
            app.UseWebSockets();

            string Me(HttpRequest rq)
            {
                var header = rq.Headers.Authorization.ToString();
                return header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? (string)data["tokens"][header.Substring(7)] : null;
            }
            JsonObject Find(string idOrMail) =>
                users.FirstOrDefault(u => (string)u["id"] == idOrMail || string.Equals((string)u["mail"], idOrMail, StringComparison.OrdinalIgnoreCase));
            IResult Presence(string id)
            {
                var p = presence.GetValueOrDefault(id) ?? new JsonObject { ["availability"] = "PresenceUnknown", ["activity"] = "PresenceUnknown" };
                return Results.Json(new JsonObject
                {
                    ["id"] = id, ["availability"] = p["availability"]?.DeepClone(), ["activity"] = p["activity"]?.DeepClone(),
                    ["outOfOfficeSettings"] = new JsonObject { ["isOutOfOffice"] = (bool?)p["outOfOffice"] ?? false }
                });
            }

            var graph = app.MapGroup("/v1.0").RequireHost(Host);
            graph.MapGet("/me/presence", (HttpRequest rq) => Me(rq) is string me ? Presence(me) : Refused());
            graph.MapGet("/users", (HttpRequest rq) =>
                Me(rq) == null ? Refused() : Results.Json(new JsonObject { ["value"] = new JsonArray(users.Select(u => u.DeepClone()).ToArray()) }));
            graph.MapGet("/users/{id}", (HttpRequest rq, string id) =>
                Me(rq) == null ? Refused() : Find(id) is JsonObject u ? Results.Json(u.DeepClone()) : NotFound($"Resource '{id}' does not exist."));
            graph.MapGet("/users/{id}/presence", (HttpRequest rq, string id) =>
                Me(rq) == null ? Refused() : Find(id) is JsonObject u ? Presence((string)u["id"]) : NotFound($"Resource '{id}' does not exist."));
            graph.MapGet("/users/{id}/photo/$value", (HttpRequest rq, string id) =>
                Me(rq) == null ? Refused() : NotFound("The photo wasn't found."));
            graph.MapPost("/users/{id}/presence/setPresence", async (HttpRequest rq, string id) =>
            {
                if (Me(rq) == null && !MicrosoftLogin.Issued(rq.Headers.Authorization.ToString()))
                    return Refused();
                if (Find(id) == null)
                    return NotFound($"Resource '{id}' does not exist.");
                var body = (await JsonNode.ParseAsync(rq.Body)).AsObject();
                presence[id] = new JsonObject { ["availability"] = body["availability"]?.DeepClone(), ["activity"] = body["activity"]?.DeepClone() };
                return Results.Ok();
            });

            var bot = app.MapGroup("").RequireHost(BotHost);
            bot.Map("/events", async (HttpContext http) =>
            {
                var auth = http.Request.Headers.Authorization.ToString();
                var user = auth.StartsWith("bearer ", StringComparison.OrdinalIgnoreCase) ? (string)data["tokens"][auth.Substring(7)] : null;
                if (!http.WebSockets.IsWebSocketRequest || user == null)
                    return Results.Unauthorized();
                using var socket = await http.WebSockets.AcceptWebSocketAsync();
                sockets[socket] = user;
                var buffer = new byte[4096];
                try
                {
                    while (socket.State == WebSocketState.Open && !(await socket.ReceiveAsync(buffer, CancellationToken.None)).CloseStatus.HasValue) { }
                }
                catch (WebSocketException) { }
                sockets.TryRemove(socket, out _);
                return Results.Empty;
            });
            bot.MapPost("/calls", async (HttpRequest rq) =>
            {
                var evt = JsonNode.Parse(await new StreamReader(rq.Body).ReadToEndAsync()).AsObject();
                var to = evt["users"].AsArray().Select(u => (string)u).ToHashSet();
                evt.Remove("users");
                var bytes = Encoding.UTF8.GetBytes(evt.ToJsonString());
                var sent = 0;
                foreach (var s in sockets.Where(s => s.Key.State == WebSocketState.Open && to.Contains(s.Value)))
                {
                    await s.Key.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None);
                    sent++;
                }
                return Results.Json(new JsonObject { ["clients"] = sent });
            });
        }

        private static IResult Refused() =>
            Results.Json(new JsonObject { ["error"] = new JsonObject { ["code"] = "InvalidAuthenticationToken", ["message"] = "Access token validation failure." } }, statusCode: 401);

        private static IResult NotFound(string message) =>
            Results.Json(new JsonObject { ["error"] = new JsonObject { ["code"] = "Request_ResourceNotFound", ["message"] = message } }, statusCode: 404);
    }
}
