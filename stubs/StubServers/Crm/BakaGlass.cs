// Stands in for the Baka Glass phone API (CrmAddin.BakaGlass) at a customer's subdomain (acme.bakaglass.nl): POST
// /api/phone/call takes a call's state (created, in-progress, ended), direction and number and keeps it; GET lists the
// calls received, for checking. Only subdomains listed in stubs/data/bakaglass.json answer.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class BakaGlass
    {
        public const string Host = "acme.bakaglass.nl";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "bakaglass.json"))).AsObject();
            var states = new[] { "created", "in-progress", "ended" };
            var calls = new JsonArray();

            app.MapPost("/api/phone/call", (JsonObject call) =>
            {
                if (!states.Contains((string)call["CallState"]) || !new[] { "inbound", "outbound" }.Contains((string)call["Direction"]))
                    return Results.Json(new JsonObject { ["error"] = "Unknown call state or direction" }, statusCode: 422);
                lock (calls)
                    calls.Add(call.DeepClone());
                return Results.Json(new JsonObject { ["status"] = "ok" });
            }).RequireHost(data["subdomains"].AsArray().Select(s => (string)s + ".bakaglass.nl").ToArray());
            app.MapGet("/api/phone/call", () => { lock (calls) return Results.Json(calls.DeepClone()); }).RequireHost(Host);
        }
    }
}
