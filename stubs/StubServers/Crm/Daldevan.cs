// Stands in for the Daldevan Teams contact centre (Device.Daldevan): the REST API of the branding's
// DaldevanApiBaseURLString (https://api.daldevan.example/CCS/API/v1: login with the Teams (MSAL) access token, currentUser,
// the telephony system's partition devices by type range) and the call events websocket of DaldevanEventProxyUrlString
// (wss://events.daldevan.example/events, Authorization: the session id). POST /calls on the events host hands a call event
// (callStart, participantsUpdate, callEnd) to the service: it keeps the call while it lasts and pushes the event to the
// sessions of the users taking part. Users and devices come from stubs/data/daldevan.json.
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Daldevan
    {
        public const string Host = "api.daldevan.example";
        public const string EventsHost = "events.daldevan.example";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "daldevan.json"))).AsObject();
            var users = data["users"].AsArray().Select(u => u.AsObject()).ToArray();
            var sessions = new ConcurrentDictionary<string, JsonObject>();
            var sockets = new ConcurrentDictionary<WebSocket, JsonObject>();
            var calls = new ConcurrentDictionary<string, JsonObject>();
            app.UseWebSockets();

            JsonObject SessionUser(HttpRequest rq) =>
                sessions.GetValueOrDefault(rq.Headers.Cookie.ToString().Replace("JSESSIONID=", "").Trim());

            var api = app.MapGroup("/CCS/API/v1").RequireHost(Host);
            api.MapGet("/login", (HttpRequest rq) =>
            {
                var user = users.FirstOrDefault(u => (string)u["msalToken"] == rq.Headers["x-msal-access-token"]);
                if (user == null)
                    return Results.Json(new JsonObject { ["Result"] = "error", ["Message"] = "Invalid access token" }, statusCode: 401);
                var sid = Guid.NewGuid().ToString("N");
                sessions[sid] = user;
                return Results.Json(new JsonObject { ["sessionID"] = sid, ["nonce"] = Guid.NewGuid().ToString("N") });
            });
            api.MapGet("/currentUser", (HttpRequest rq) =>
            {
                var user = SessionUser(rq);
                if (user == null)
                    return Results.Json(new JsonObject { ["Result"] = "error" }, statusCode: 401);
                var d = user.DeepClone().AsObject();
                d.Remove("msalToken");
                return Results.Json(new JsonObject { ["Result"] = "success", ["Data"] = d });
            });
            api.MapGet("/internal/telsys/{telSys}/partition/{part}/device", (HttpRequest rq, string telSys, string part, string deviceTypeFilter) =>
            {
                var user = SessionUser(rq);
                if (user == null || !user["Scope"]["TelSysID"].AsArray().Any(t => (string)t == telSys))
                    return Results.Json(new JsonObject { ["Result"] = "error" }, statusCode: 401);
                var range = deviceTypeFilter.Split('-').Select(int.Parse).ToArray();
                var items = new JsonArray(data["devices"].AsArray().Where(d => (int)d["type"] >= range[0] && (int)d["type"] <= range[1]).Select(d => d.DeepClone()).ToArray());
                return Results.Json(new JsonObject { ["Result"] = "success", ["Data"] = new JsonObject { ["Items"] = items } });
            });

            var ev = app.MapGroup("").RequireHost(EventsHost);
            ev.Map("/events", async (HttpContext http) =>
            {
                var user = sessions.GetValueOrDefault(http.Request.Headers.Authorization.ToString());
                if (!http.WebSockets.IsWebSocketRequest || user == null || http.Request.Headers["x-domain"] != Host)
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

            // A call event: the call is kept from callStart to callEnd; the event goes to the sockets of its parties.
            ev.MapPost("/calls", async (HttpRequest rq) =>
            {
                var evt = JsonNode.Parse(await new StreamReader(rq.Body).ReadToEndAsync()).AsObject();
                var id = (string)evt["callId"];
                if ((string)evt["type"] == "callEnd")
                    calls.TryRemove(id, out _);
                else if ((string)evt["type"] == "callStart")
                    calls[id] = evt;
                if (!calls.TryGetValue(id, out var call))
                    call = evt;
                var parties = new[] { call["caller"], call["callee"] }.Concat(evt["participants"]?.AsArray() ?? new JsonArray())
                    .Select(p => (string)p?["userId"]).Where(u => u != null).ToHashSet();
                var bytes = Encoding.UTF8.GetBytes(evt.ToJsonString());
                var sent = 0;
                foreach (var s in sockets.Where(s => s.Key.State == WebSocketState.Open && parties.Contains((string)s.Value["TelSysUserProfile"]["UserGUID"])))
                {
                    await s.Key.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None);
                    sent++;
                }
                return Results.Json(new JsonObject { ["clients"] = sent, ["calls"] = calls.Count });
            });
        }
    }
}
