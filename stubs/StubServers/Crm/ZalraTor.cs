// Stands in for a ZalraTor CLI server (https://{host}/) that CrmAddin.ZalraTor signs in to and posts call events to:
// POST api/oauth2/token (client-credentials form, Basic {OAuth key}) -> token pair, POST api/oauth2/token/refresh
// (Bearer {refresh token}) -> new pair; errors come as text with "(Err:...)", as the add-in expects. POST
// cli-server/api/v2/event_receiver (Bearer token, the client headers) keeps the event; GET lists those kept, for
// checking. Data: stubs/data/zalrator.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class ZalraTor
    {
        public const string Host = "cli.zalrator.example";

        public static void Map(WebApplication app, string dataDir)
        {
            var clients = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "zalrator.json")))["clients"].AsObject();
            var tokens = new Dictionary<string, string>();
            var events = new JsonArray();

            IResult Issue(string clientId)
            {
                var pair = new JsonObject { ["access_token"] = Guid.NewGuid().ToString("N"), ["refresh_token"] = Guid.NewGuid().ToString("N"), ["token_type"] = "bearer", ["expires_in"] = 3600 };
                lock (tokens)
                {
                    tokens[(string)pair["access_token"]] = clientId;
                    tokens["refresh:" + (string)pair["refresh_token"]] = clientId;
                }
                return Results.Json(pair);
            }

            string Bearer(HttpRequest http) => http.Headers.Authorization.ToString() is var a && a.StartsWith("Bearer ") ? a.Substring(7) : "";

            app.MapPost("/api/oauth2/token", async (HttpRequest http) =>
            {
                var form = await http.ReadFormAsync();
                var client = clients[(string)form["client_id"] ?? ""];
                if (client == null || (string)client["secret"] != form["client_secret"])
                    return Results.Text("Login refused (Err:WrongClient)");
                if (http.Headers.Authorization != "Basic " + (string)client["oauthKey"])
                    return Results.Text("Login refused (Err:WrongCredential)");
                return Issue(form["client_id"]);
            }).RequireHost(Host);
            app.MapPost("/api/oauth2/token/refresh", (HttpRequest http) =>
            {
                lock (tokens)
                    return tokens.Remove("refresh:" + Bearer(http), out var clientId) ? Issue(clientId) : Results.Text("Refresh refused (Err:WrongCredential)");
            }).RequireHost(Host);
            app.MapPost("/cli-server/api/v2/event_receiver", async (HttpRequest http) =>
            {
                lock (tokens)
                    if (!tokens.TryGetValue(Bearer(http), out var clientId) || clientId != http.Headers["ClientId"])
                        return Results.Text("Unauthorized", statusCode: 401);
                var ev = JsonNode.Parse(await new StreamReader(http.Body).ReadToEndAsync()).AsObject();
                ev["app_name"] = (string)http.Headers["AppName"];
                lock (events)
                    events.Add(ev);
                return Results.Json(new JsonObject { ["result"] = "ok" });
            }).RequireHost(Host);
            app.MapGet("/cli-server/api/v2/event_receiver", () => { lock (events) return Results.Json(events); }).RequireHost(Host);
        }
    }
}
