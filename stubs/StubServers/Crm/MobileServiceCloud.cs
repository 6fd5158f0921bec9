// Stands in for the Mobile Service Cloud (Robin HQ) VoIP event API (api.robinhq.com/voip/registerevent/<api key>) that
// CrmAddin.MobileServiceCloud posts Answered/Disconnected call events to. Keys and earlier events come from
// stubs/data/mobileservicecloud.json; GET on the same address lists a key's events (for the tests).
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class MobileServiceCloud
    {
        public const string Host = "api.robinhq.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var store = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "mobileservicecloud.json"))).AsObject();
            var keys = store["apiKeys"].AsArray().Select(k => (string)k).ToHashSet();
            var events = store["events"].AsArray();
            var gate = new object();

            app.MapPost("/voip/registerevent/{key}", async (string key, HttpRequest r) =>
            {
                if (!keys.Contains(key))
                    return Results.Json(new { error = "Invalid API key" }, statusCode: 401);
                var e = (await JsonNode.ParseAsync(r.Body)).AsObject();
                if ((string)e["EventType"] is not ("Answered" or "Disconnected") || string.IsNullOrEmpty((string)e["Id"]))
                    return Results.Json(new { error = "EventType must be Answered or Disconnected and Id is required" }, statusCode: 400);
                e["apiKey"] = key;
                lock (gate)
                    events.Add(e);
                return Results.Json(new { status = "ok" });
            }).RequireHost(Host);

            app.MapGet("/voip/registerevent/{key}", (string key) =>
            {
                lock (gate)
                    return Results.Text(new JsonArray(events.Where(e => (string)e["apiKey"] == key).Select(e => e.DeepClone()).ToArray()).ToJsonString(), "application/json");
            }).RequireHost(Host);
        }
    }
}
