// Stands in for the TOPdesk REST API ({Url}/tas/api/) that CrmAddin.Topdesk calls, signed in with Basic auth
// (operator login name and application password): GET operators/current, GET persons|operators|branches?start=&page_size=
// &$fields=&query=modificationDate=ge=... (a page of the store; branches are not paged), GET avatars/{entity}/{id}, GET incidents?query=caller.id==
// or caller.email==, POST incidents (new incident, returned with its id). Operators, people, branches and incidents come
// from stubs/data/topdesk.json; posted incidents are added to it.
using System.Text;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Topdesk
    {
        public const string Host = "acme.topdesk.net";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "topdesk.json"))).AsObject();
            var sync = new object();
            var api = app.MapGroup("/tas/api").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
            {
                var auth = ctx.HttpContext.Request.Headers.Authorization.ToString();
                var login = auth.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6))) : "";
                return data["logins"].AsObject().Any(l => login == l.Key + ":" + (string)l.Value)
                    ? await next(ctx)
                    : Results.Json(new JsonArray(new JsonObject { ["message"] = "Unauthorized" }), statusCode: 401);
            });

            api.MapGet("/operators/current", (HttpRequest request) =>
            {
                var login = Encoding.UTF8.GetString(Convert.FromBase64String(request.Headers.Authorization.ToString().Substring(6))).Split(':')[0];
                var op = data["operators"].AsArray().First(o => (string)o["loginName"] == login);
                return Results.Json(op.DeepClone());
            });
            api.MapGet("/avatars/{entity}/{id}", () => Results.NotFound());
            api.MapGet("/incidents", (string query) =>
            {
                var (field, value) = (query.Split("==")[0], query.Split("==")[1]);
                lock (sync)
                {
                    var found = data["incidents"].AsArray().Where(i => field == "caller.id"
                        ? (string)i["caller"]?["id"] == value
                        : string.Equals((string)i["caller"]?["email"], value, StringComparison.OrdinalIgnoreCase));
                    return Results.Json(new JsonArray(found.Select(i => i.DeepClone()).ToArray()));
                }
            });
            api.MapPost("/incidents", async (HttpRequest request) =>
            {
                var incident = (await JsonNode.ParseAsync(request.Body)).AsObject();
                lock (sync)
                {
                    var incidents = data["incidents"].AsArray();
                    var now = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fff+0000");
                    incident["id"] = Guid.NewGuid().ToString();
                    incident["number"] = "I " + DateTime.UtcNow.ToString("yyMM") + " " + (incidents.Count + 1).ToString("000");
                    incident["creationDate"] = now;
                    incident["callDate"] = now;
                    incident["modificationDate"] = now;
                    // The caller lookup names the person the incident is for.
                    var person = data["persons"].AsArray().FirstOrDefault(p => (string)p["id"] == (string)incident["callerLookup"]?["id"]);
                    if (person != null)
                        incident["caller"] = new JsonObject { ["id"] = person["id"].DeepClone(), ["email"] = person["email"]?.DeepClone() };
                    incidents.Add(incident);
                    return Results.Json(incident.DeepClone(), statusCode: 201);
                }
            });
            api.MapGet("/{entity:regex(^(persons|operators|branches)$)}", (string entity, int? start, int? page_size, string query) =>
            {
                var since = query?.StartsWith("modificationDate=ge=") == true ? DateTime.Parse(query.Substring(20)).ToUniversalTime() : DateTime.MinValue;
                lock (sync)
                {
                    var page = data[entity].AsArray().Where(r => DateTime.Parse((string)r["modificationDate"]).ToUniversalTime() >= since)
                        .Skip(start ?? 0).Take(entity == "branches" ? int.MaxValue : page_size ?? 10);
                    return Results.Json(new JsonArray(page.Select(r => r.DeepClone()).ToArray()));
                }
            });
        }
    }
}
