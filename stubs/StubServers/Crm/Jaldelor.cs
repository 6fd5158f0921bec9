// Stands in for a Jaldelor server's call-event receiver (https://{server}/api/panas_events) that CrmAddin.Jaldelor
// calls on each call change: GET panas_events?callId=&status=&internal=&token=&callerNumber=&calledNumber=&direction=
// &timestamp= -> kept when the token is the account's (else 401); GET panas_events with no callId lists those kept, for
// checking. Data: stubs/data/jaldelor.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Jaldelor
    {
        public const string Host = "crm.jaldelor.example";

        public static void Map(WebApplication app, string dataDir)
        {
            var token = (string)JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "jaldelor.json")))["token"];
            var events = new JsonArray();

            app.MapGet("/api/panas_events", (HttpRequest http) =>
            {
                lock (events)
                {
                    if (!http.Query.ContainsKey("callId"))
                        return Results.Json(events);
                    if (http.Query["token"] != token)
                        return Results.Text("Invalid token", statusCode: 401);
                    events.Add(new JsonObject(http.Query.Where(q => q.Key != "token").Select(q => KeyValuePair.Create(q.Key, (JsonNode)(string)q.Value))));
                    return Results.Text("OK");
                }
            }).RequireHost(Host);
        }
    }
}
