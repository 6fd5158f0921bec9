// Stands in for the UC server that Device.UcServer talks to: XML <Packet> requests over TCP port 21050 (on the configured
// server, ucserver.acme.example), each answered with its RequestId and a Result: Login (hashed password), RequestResource,
// Get (User, Device, Equipment, ConnectionHistory), Monitor/MonitorEnd (device, its connections, peers), Ping, and the call
// commands MakeCall, Answer, Hangup, Hold, Unhold, SendDtmf, Deflect, TransferComplete, ConferenceComplete. Monitored
// connections are pushed as ADD/UPDATE/REMOVE packets; removed ones go into the connection history.
// POST https://ucserver.acme.example/network/calls stands for the network: {"extension","from","name"} rings that extension,
// {"id","state"} moves a connection on (CONNECTED when the far end answers, DISCONNECTED when it hangs up).
// Users, devices, equipment and the first history entry come from stubs/data/ucserver.json.
using System.Buffers;
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using Microsoft.AspNetCore.Connections;
using Microsoft.AspNetCore.Server.Kestrel.Core;

namespace StubServers.Crm
{
    public static class UcServer
    {
        public const string Host = "ucserver.acme.example";

        private sealed class Session
        {
            public ConnectionContext Connection;
            public readonly SemaphoreSlim Write = new SemaphoreSlim(1);
            public JsonObject User;
            public readonly Dictionary<string, string> Monitors = new Dictionary<string, string>();
            // Events carry the RequestId of the Monitor request that asked for them.
            public readonly Dictionary<string, string> MonitorRequests = new Dictionary<string, string>();
        }

        private static JsonObject _data;
        private static readonly object Sync = new object();
        private static readonly List<Session> Sessions = new List<Session>();
        private static readonly Dictionary<string, XElement> Calls = new Dictionary<string, XElement>();

        public static void Listen(KestrelServerOptions k) => k.Listen(IPAddress.Loopback, 21050, l => l.Run(Serve));

        public static void Map(WebApplication app, string dataDir)
        {
            _data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "ucserver.json"))).AsObject();
            app.MapPost("/network/calls", async (JsonObject body) =>
            {
                XElement call;
                lock (Sync)
                {
                    if ((string)body["id"] is string id)
                    {
                        if (!Calls.TryGetValue(id, out call))
                            return Results.NotFound();
                    }
                    else
                    {
                        var device = Devices().FirstOrDefault(d => (string)d["ShortName"] == (string)body["extension"]);
                        if (device == null)
                            return Results.NotFound();
                        call = NewCall(Guid.NewGuid().ToString("N"), (string)device["Id"], "I",
                            (string)body["from"], (string)body["name"] ?? "", (string)device["ShortName"], (string)device["Name"]);
                    }
                }
                await Move(call, (string)body["state"] ?? "RINGING");
                return Results.Json(new JsonObject { ["id"] = (string)call.Element("Id") });
            }).RequireHost(Host);
        }

        private static IEnumerable<JsonObject> Devices() => _data["devices"].AsArray().Select(d => d.AsObject());

        private static XElement Entity(JsonObject o) => new XElement("Entity", o.Select(p => p.Value is JsonObject c ? Entity(c).Elements().Aggregate(new XElement(p.Key), (e, x) => { e.Add(x); return e; }) : new XElement(p.Key, (string)p.Value)));

        private static XElement NewCall(string id, string deviceId, string direction, string callerTel, string callerName, string calledTel, string calledName)
        {
            var call = new XElement("Values", new XElement("Id", id), new XElement("DeviceId", deviceId), new XElement("Direction", direction),
                new XElement("Start", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture)), new XElement("Completed", "0"),
                new XElement("Call", new XElement("CallerContact", new XElement("Tel", callerTel), new XElement("DisplayName", callerName), new XElement("Id", "")),
                    new XElement("CalledContact", new XElement("Tel", calledTel), new XElement("DisplayName", calledName), new XElement("Id", ""))));
            Calls[id] = call;
            return call;
        }

        // A connection's new state goes to the sessions monitoring its device's connections; a removed one is logged.
        private static async Task Move(XElement call, string state)
        {
            var id = (string)call.Element("Id");
            string evt;
            lock (Sync)
            {
                var isNew = call.Element("State") == null;
                if (state == "CONNECTED" && call.Element("Answered") == null)
                    call.Add(new XElement("Answered", DateTime.UtcNow.ToString("o")));
                call.SetElementValue("State", state);
                evt = state == "DISCONNECTED" ? "REMOVE" : isNew ? "ADD" : "UPDATE";
                if (evt == "REMOVE" && Calls.Remove(id))
                {
                    var answered = (string)call.Element("Answered");
                    var c = call.Element("Call");
                    _data["history"].AsArray().Add(new JsonObject
                    {
                        ["Id"] = id, ["DeviceId"] = (string)call.Element("DeviceId"), ["Start"] = (string)call.Element("Start"), ["Direction"] = (string)call.Element("Direction"),
                        ["CallHistory"] = new JsonObject
                        {
                            ["CallerTel"] = (string)c.Element("CallerContact").Element("Tel"), ["CalledTel"] = (string)c.Element("CalledContact").Element("Tel"),
                            ["Missed"] = answered == null ? "1" : "0", ["Trunk"] = "1",
                            ["DurationTotal"] = answered == null ? "0" : ((int)(DateTime.UtcNow - DateTime.Parse(answered).ToUniversalTime()).TotalSeconds).ToString()
                        },
                        ["CallerContact"] = new JsonObject { ["Name"] = (string)c.Element("CallerContact").Element("DisplayName"), ["ForeignId"] = "" },
                        ["CalledContact"] = new JsonObject { ["Name"] = (string)c.Element("CalledContact").Element("DisplayName"), ["ForeignId"] = "" }
                    });
                }
            }
            var extension = (string)Devices().First(d => (string)d["Id"] == (string)call.Element("DeviceId"))["ShortName"];
            foreach (var s in SessionsSnapshot())
                foreach (var m in s.Monitors.Where(m => m.Value == "Connection:" + extension).ToArray())
                    await Send(s, new XElement("Packet", new XElement("RequestId", s.MonitorRequests[m.Key]), new XElement("MonitorId", m.Key), new XElement("Event", evt), new XElement("Id", id), new XElement(call)));
        }

        private static Session[] SessionsSnapshot()
        {
            lock (Sync)
                return Sessions.ToArray();
        }

        private static async Task Send(Session s, XElement packet)
        {
            await s.Write.WaitAsync();
            try { await s.Connection.Transport.Output.WriteAsync(Encoding.UTF8.GetBytes(packet.ToString(SaveOptions.DisableFormatting))); }
            catch (Exception) { }
            finally { s.Write.Release(); }
        }

        // Login's password: MD5 over "user:UnifiedCommunications:password" (UTF-16 plus one zero byte), upper-case hex.
        private static string Hash(string user, string password)
        {
            var bytes = Encoding.Unicode.GetBytes($"{user.ToLower()}:UnifiedCommunications:{password}");
            Array.Resize(ref bytes, bytes.Length + 1);
            return Convert.ToHexString(MD5.HashData(bytes));
        }

        private static async Task Serve(ConnectionContext connection)
        {
            var session = new Session { Connection = connection };
            lock (Sync)
                Sessions.Add(session);
            var text = new StringBuilder();
            try
            {
                while (true)
                {
                    var read = await connection.Transport.Input.ReadAsync();
                    text.Append(Encoding.UTF8.GetString(read.Buffer.ToArray()));
                    connection.Transport.Input.AdvanceTo(read.Buffer.End);
                    int end;
                    while ((end = text.ToString().IndexOf("</Packet>", StringComparison.Ordinal)) >= 0)
                    {
                        var request = XElement.Parse(text.ToString(0, end + 9));
                        text.Remove(0, end + 9);
                        var (reply, after) = Handle(session, request);
                        reply.AddFirst(new XElement("RequestId", (string)request.Element("RequestId")));
                        await Send(session, reply);
                        if (after != null)
                            await after();
                    }
                    if (read.IsCompleted)
                        break;
                }
            }
            catch (Exception) { }
            lock (Sync)
                Sessions.Remove(session);
        }

        private static XElement Ok(params object[] content) => new XElement("Packet", new XElement("Result", "SUCCESS"), content);

        private static XElement Failure(string code, string description) =>
            new XElement("Packet", new XElement("Result", "FAILURE"), new XElement("ErrorCode", code), new XElement("Description", description));

        private static XElement Entities(IEnumerable<JsonObject> items) => new XElement("Entities", items.Select(Entity));

        private static (XElement, Func<Task>) Handle(Session s, XElement rq)
        {
            string V(string path) => path.Split('\\').Aggregate(rq, (e, n) => e?.Element(n))?.Value;
            var command = (V("Command") ?? "").ToUpperInvariant();
            if (command == "LOGIN")
            {
                var user = _data["users"].AsArray().Select(u => u.AsObject())
                    .FirstOrDefault(u => (string)u["User"] == V("User") && Hash((string)u["User"], (string)u["Password"]) == V("Password"));
                if (user == null)
                    return (Failure("InvalidLogin", "Invalid user name or password"), null);
                s.User = user;
                return (Ok(new XElement("SessionId", Guid.NewGuid().ToString("N")), new XElement("UserId", (string)user["Id"]), new XElement("PolicyId", "P1")), null);
            }
            if (s.User == null)
                return (Failure("NotLoggedIn", "Not logged in"), null);
            var entity = (V("Entity") ?? "").ToUpperInvariant();
            if (entity == "COMPANY")
                return (UcServerDirectory.Handle(rq, command), null);
            XElement call = null;
            if (entity == "CONNECTION" && command != "MONITOR")
                lock (Sync)
                    if (!Calls.TryGetValue(V("Id") ?? "", out call))
                        return (Failure("NoConnection", "No such connection"), null);
            JsonObject device = entity == "DEVICE" && V("Id") != null ? Devices().FirstOrDefault(d => (string)d["Id"] == V("Id")) : null;
            switch (command)
            {
                case "REQUESTRESOURCE":
                case "PING":
                    return (Ok(), null);
                case "GET":
                    IEnumerable<JsonObject> found = entity switch
                    {
                        "USER" => _data["users"].AsArray().Select(u => u.AsObject()).Where(u => V("Filter\\All") != null || (string)u["Id"] == V("Filter\\Id")),
                        "DEVICE" => Devices().Where(d => (string)d["ShortName"] == V("Filter\\ShortName") || (string)d["Id"] == V("Filter\\Id") || (string)d["ClassType"] == V("Filter\\ClassType")),
                        "EQUIPMENT" => _data["equipment"].AsArray().Select(e => e.AsObject()).Where(e => (string)e["Id"] == V("Filter\\Id")),
                        "CONNECTIONHISTORY" => _data["history"].AsArray().Select(h => h.AsObject()).Where(h => (string)h["DeviceId"] == V("Filter\\DeviceId")).Reverse(),
                        _ => null
                    };
                    if (found == null)
                        return (Failure("UnknownEntity", "Unknown entity " + entity), null);
                    return (Ok(Entities(found.Select(f => { var c = f.DeepClone().AsObject(); c.Remove("Password"); c.Remove("User"); return c; }))), null);
                case "MONITOR":
                    var monitorId = V("MonitorId");
                    s.MonitorRequests[monitorId] = V("RequestId");
                    if (entity == "CONNECTION")
                    {
                        s.Monitors[monitorId] = "Connection:" + V("Filter\\Device.ShortName");
                        return (Ok(), null);
                    }
                    var target = entity == "DEVICE"
                        ? Devices().FirstOrDefault(d => (string)d["ShortName"] == V("Filter\\ShortName") || (string)d["Id"] == V("Filter\\Id"))
                        : _data["users"].AsArray().Select(u => u.AsObject()).FirstOrDefault(u => (string)u["Id"] == V("Filter\\Id"));
                    if (target == null)
                        return (Failure("NotFound", "No such " + entity.ToLower()), null);
                    s.Monitors[monitorId] = entity + ":" + (string)target["Id"];
                    return (Ok(Entities(new[] { target })), null);
                case "MONITOREND":
                    s.Monitors.Remove(V("MonitorId") ?? "");
                    return (Ok(), null);
                case "MAKECALL":
                    if (device == null || string.IsNullOrEmpty(V("Destination")))
                        return (Failure("InvalidParameter", "No device or destination"), null);
                    var owner = s.User;
                    lock (Sync)
                        call = NewCall(V("NewConnectionId") ?? Guid.NewGuid().ToString("N"), (string)device["Id"], "O", (string)device["ShortName"], (string)owner["Name"], V("Destination"), "");
                    var made = call;
                    // The far end starts ringing a moment later (the network's round trip).
                    return (Ok(new XElement("ConnectionId", (string)made.Element("Id"))), () => { _ = Task.Delay(300).ContinueWith(_ => Move(made, "RINGBACK")); return Task.CompletedTask; });
                case "ANSWER":
                case "UNHOLD":
                    return (Ok(), () => Move(call, "CONNECTED"));
                case "HOLD":
                    return (Ok(), () => Move(call, "HELD"));
                case "HANGUP":
                    return (Ok(), () => Move(call, "DISCONNECTED"));
                case "DEFLECT":
                    call.SetElementValue("DeflectedTo", V("Destination"));
                    return (Ok(), () => Move(call, "DISCONNECTED"));
                case "SENDDTMF":
                    call.SetElementValue("Dtmf", (string)call.Element("Dtmf") + V("Dtmf"));
                    return (Ok(), null);
                case "TRANSFERCOMPLETE":
                case "CONFERENCECOMPLETE":
                    XElement consult;
                    lock (Sync)
                        if (!Calls.TryGetValue(V("ConsultId") ?? "", out consult))
                            return (Failure("NoConnection", "No such consult connection"), null);
                    var held = call;
                    return command == "TRANSFERCOMPLETE"
                        ? (Ok(), async () => { await Move(held, "DISCONNECTED"); await Move(consult, "DISCONNECTED"); })
                        : (Ok(), async () => { await Move(held, "CONFERENCED"); await Move(consult, "CONFERENCED"); });
                default:
                    return (Failure("UnknownCommand", "Unknown command " + command), null);
            }
        }
    }
}
