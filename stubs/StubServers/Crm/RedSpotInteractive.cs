// Stands in for the Red Spot Interactive call API that CrmAddin.RedSpotInteractive posts call events to
// (POST https://portal[-qa|-staging].redspotinteractive.com/api/mongado/call, JSON body, x-rsi-api-token and
// X-RSI-CLIENT-ID headers checked against stubs/data/redspotinteractive.json); GET /api/mongado/received?callId= reads
// back the events that arrived for a call.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class RedSpotInteractive
    {
        public static readonly string[] Hosts = { "portal.redspotinteractive.com", "portal-qa.redspotinteractive.com", "portal-staging.redspotinteractive.com" };

        public static void Map(WebApplication app, string dataDir)
        {
            var clients = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "redspotinteractive.json")))["clients"].AsObject();
            var received = new JsonArray();
            var gate = new object();

            app.MapPost("/api/mongado/call", async (HttpRequest request) =>
            {
                var client = request.Headers["X-RSI-CLIENT-ID"].ToString();
                if (!clients.ContainsKey(client) || (string)clients[client] != request.Headers["x-rsi-api-token"])
                    return Results.Json(new JsonObject { ["error"] = "Invalid client id or API token" }, statusCode: 401);
                var call = (await JsonNode.ParseAsync(request.Body)).AsObject();
                if (string.IsNullOrEmpty((string)call["callId"]) || string.IsNullOrEmpty((string)call["callState"]))
                    return Results.BadRequest();
                call["host"] = request.Host.Host;
                lock (gate)
                    received.Add(call);
                return Results.Json(new JsonObject { ["status"] = "ok" });
            }).RequireHost(Hosts);
            app.MapGet("/api/mongado/received", (string callId) =>
            {
                lock (gate)
                    return Results.Json(new JsonArray(received.Where(r => callId == null || (string)r["callId"] == callId).Select(r => r.DeepClone()).ToArray()));
            }).RequireHost(Hosts);
        }
    }
}
