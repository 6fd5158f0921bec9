// Stands in for the UC-One desktop app's local CTI interface that Device.UcOne drives on http://localhost:5505:
// POST /connect (registers the CTI client, gives a session id), GET /api?cmd=...&session_id= (SubscribeEvents,
// RequestContacts, RequestGroups, StartCommunication, CallAnswer, CallHangup, CallHold, CallSendDtmf; the app acts on its
// current call) and the notification websocket /channel?session_id= (registration, ContactProperties, NewCall, CallState).
// The app's user accepts the CTI client unless POST /consent {"accepted":false} said otherwise for the next registration.
// POST /calls {"address","direction","state"} stands for the network: a call reaching the app or moving on (far end
// answers); GET /calls lists the calls the app has (with the DTMF digits sent on each). Contacts: stubs/data/ucone.json.
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Server.Kestrel.Core;

namespace StubServers.Crm
{
    public static class UcOne
    {
        public const string Host = "localhost:5505";

        public static void Listen(KestrelServerOptions k) => k.ListenLocalhost(5505);

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "ucone.json"))).AsObject();
            var accept = (bool)data["accept"];
            var sessions = new ConcurrentDictionary<string, WebSocket>();
            var calls = new List<JsonObject>();
            app.UseWebSockets();

            async Task Push(string evt, JsonObject parameters)
            {
                var bytes = Encoding.UTF8.GetBytes(new JsonObject { ["notification"] = new JsonObject { ["event"] = evt, ["parameters"] = parameters } }.ToJsonString());
                foreach (var s in sessions.Values.Where(s => s?.State == WebSocketState.Open))
                    await s.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None);
            }
            // A call's new state goes out as NewCall the first time, then as CallState; a closed call is dropped.
            Task Update(JsonObject call, string state, bool isNew = false)
            {
                call["state"] = state;
                if (state == "closed")
                    calls.Remove(call);
                return Push(isNew ? "NewCall" : "CallState", call.DeepClone().AsObject());
            }
            JsonObject Current(params string[] states) => calls.LastOrDefault(c => states.Contains((string)c["state"]));

            var ucone = app.MapGroup("").RequireHost(Host);
            ucone.MapPost("/connect", () =>
            {
                var id = Guid.NewGuid().ToString("N");
                sessions[id] = null;
                return Results.Json(new JsonObject { ["session_id"] = id });
            });
            ucone.Map("/channel", async (HttpContext http, string session_id) =>
            {
                if (!http.WebSockets.IsWebSocketRequest || session_id == null || !sessions.ContainsKey(session_id))
                    return Results.Unauthorized();
                using var socket = await http.WebSockets.AcceptWebSocketAsync();
                var accepted = accept;
                accept = (bool)data["accept"];
                await socket.SendAsync(Encoding.UTF8.GetBytes(new JsonObject { ["notification"] = new JsonObject
                    { ["event"] = "registration", ["parameters"] = new JsonObject { ["accepted"] = accepted } } }.ToJsonString()),
                    WebSocketMessageType.Text, true, CancellationToken.None);
                if (accepted)
                    sessions[session_id] = socket;
                var buffer = new byte[4096];
                try
                {
                    while (socket.State == WebSocketState.Open && !(await socket.ReceiveAsync(buffer, CancellationToken.None)).CloseStatus.HasValue) { }
                }
                catch (WebSocketException) { }
                sessions.TryRemove(session_id, out _);
                return Results.Empty;
            });
            ucone.MapGet("/api", async (string cmd, string session_id, HttpRequest rq) =>
            {
                if (session_id == null || !sessions.TryGetValue(session_id, out var socket) || socket == null)
                    return Results.Json(new JsonObject { ["error"] = "unknown session" }, statusCode: 401);
                string Arg(string name)
                {
                    var v = (string)rq.Query[name];
                    while (v != null && v.Contains('%'))
                        v = Uri.UnescapeDataString(v);
                    return v;
                }
                switch (cmd)
                {
                    case "SubscribeEvents":
                    case "RequestGroups":
                        break;
                    case "RequestContacts":
                        foreach (var c in data["contacts"].AsArray())
                            await Push("ContactProperties", new JsonObject
                            {
                                ["id"] = (long)c["id"], ["comms_caps"] = "voice",
                                ["properties"] = new JsonArray(c["properties"].AsObject().Select(p => (JsonNode)new JsonObject
                                    { ["property"] = new JsonObject { ["key"] = p.Key, ["value"] = (string)p.Value } }).ToArray())
                            });
                        break;
                    case "StartCommunication":
                        var call = new JsonObject { ["address"] = "sip:" + Arg("addr") + "@ucone.local", ["contact_id"] = -1, ["direction"] = "outgoing", ["type"] = "voice" };
                        calls.Add(call);
                        await Update(call, "ringing", true);
                        break;
                    case "CallAnswer":
                        if (calls.LastOrDefault(c => (string)c["state"] == "ringing" && (string)c["direction"] == "incoming") is JsonObject ringing)
                            await Update(ringing, "open");
                        break;
                    case "CallHangup":
                        if (Current("open", "ringing", "onhold") is JsonObject active)
                            await Update(active, "closed");
                        break;
                    case "CallHold":
                        if (Current(Arg("hold") == "1" ? "open" : "onhold") is JsonObject held)
                            await Update(held, Arg("hold") == "1" ? "onhold" : "open");
                        break;
                    case "CallSendDtmf":
                        if (Current("open") is JsonObject talking)
                            talking["dtmf"] = (string)talking["dtmf"] + Arg("dtmf");
                        break;
                    default:
                        return Results.Json(new JsonObject { ["error"] = "unknown command " + cmd }, statusCode: 400);
                }
                return Results.Json(new JsonObject { ["result"] = "ok" });
            });

            ucone.MapPost("/consent", (JsonObject body) => { accept = (bool)body["accepted"]; return Results.Ok(); });
            ucone.MapGet("/calls", () => Results.Json(new JsonArray(calls.Select(c => c.DeepClone()).ToArray())));
            ucone.MapPost("/calls", async (JsonObject body) =>
            {
                var call = calls.FirstOrDefault(c => (string)c["address"] == (string)body["address"]);
                var isNew = call == null;
                if (isNew)
                    calls.Add(call = new JsonObject { ["address"] = (string)body["address"], ["contact_id"] = -1, ["direction"] = (string)body["direction"] ?? "incoming", ["type"] = "voice" });
                await Update(call, (string)body["state"] ?? "ringing", isNew);
                return Results.Json(call.DeepClone());
            });
        }
    }
}
