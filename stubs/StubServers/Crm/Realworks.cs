// Stands in for Realworks' PBX call signalling (CrmAddin.Realworks) at crm.realworks.nl: GET
// /webservices/rest/ippbx/signaleergesprek/{owner}/{systemId}/{authKey}/{callId}/{tel}/{secondTel}/{status}/{outbound}/{timestamp}
// notes a call state (0 incoming ringing, 1 outgoing ringing, 2 connected, 3 disconnected) for a known owner, system and key
// and answers the call id; GET /_stub/realworks/received?tel= reads back what was noted for a number.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Realworks
    {
        public const string Host = "crm.realworks.nl";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "realworks.json"))).AsObject();
            var received = new JsonArray();
            var gate = new object();

            app.MapGet("/webservices/rest/ippbx/signaleergesprek/{owner}/{systemId}/{authKey}/{callId:long}/{tel}/{secondTel}/{status:int}/{outbound:bool}/{timestamp:long}",
                (string owner, string systemId, string authKey, long callId, string tel, string secondTel, int status, bool outbound, long timestamp) =>
                {
                    if (!data["systems"].AsArray().Any(s => (string)s["owner"] == owner && (string)s["systemId"] == systemId && (string)s["authKey"] == authKey))
                        return Results.Json(new JsonObject { ["error"] = "unauthorized" }, statusCode: 401);
                    if (status < 0 || status > 3 || callId <= 0)
                        return Results.Json(new JsonObject { ["error"] = "invalid call" }, statusCode: 400);
                    lock (gate)
                        received.Add(new JsonObject { ["callid"] = callId, ["tel"] = tel, ["secondTel"] = secondTel, ["status"] = status, ["outbound"] = outbound, ["timestamp"] = timestamp });
                    return Results.Json(new JsonObject { ["callid"] = callId });
                }).RequireHost(Host);
            app.MapGet("/_stub/realworks/received", (string tel) =>
            {
                lock (gate)
                    return Results.Json(new JsonArray(received.Where(r => tel == null || (string)r["tel"] == tel).Select(r => r.DeepClone()).ToArray()));
            }).RequireHost(Host);
        }
    }
}
