// Stands in for the Aptify screen pop service (CrmAddin.Aptify) at the instance URL its settings give (here
// http://127.0.0.1/aptify/ScreenPop): POST {KeyValueList:"provider|number|user||||"} queues a screen pop for a known
// provider and user (an empty answer is success, else the error text); GET lists the pops queued so far. Providers and
// users come from stubs/data/aptify.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Aptify
    {
        public const string Host = "127.0.0.1";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "aptify.json"))).AsObject();
            var pops = new JsonArray();
            var gate = new object();

            app.MapPost("/aptify/ScreenPop", (JsonObject body) =>
            {
                var parts = ((string)body["KeyValueList"] ?? "").Split('|');
                if (parts.Length < 3 || !data["providers"].AsArray().Any(p => (string)p == parts[0]))
                    return Results.Text("Unknown screen pop provider.");
                if (!data["users"].AsArray().Any(u => (string)u == parts[2]))
                    return Results.Text("Unknown user.");
                lock (gate)
                    pops.Add(new JsonObject { ["provider"] = parts[0], ["number"] = parts[1], ["user"] = parts[2] });
                return Results.Text("");
            }).RequireHost(Host);
            app.MapGet("/aptify/ScreenPop", () => { lock (gate) return Results.Json(pops.DeepClone()); }).RequireHost(Host);
        }
    }
}
