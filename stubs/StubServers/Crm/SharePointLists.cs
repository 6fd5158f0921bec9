// Stands in for the Microsoft Graph SharePoint API (https://graph.microsoft.com/v1.0/) that CrmAddin.SharePointLists
// calls with its Microsoft sign-in (the MSAL token of CrmAddin.GraphContacts's stand-in, GraphContacts.cs, whose users stubs/data/graph.json
// keeps): GET sites?search= (sites whose name holds the words), GET sites/{site}/lists, GET sites/{site}/lists/{list},
// GET sites/{site}/lists/{list}/columns and GET sites/{site}/lists/{list}/items/delta (every item, then those changed
// after the token of the @odata.deltaLink). Sites, lists, columns and items come from stubs/data/sharepointlists.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class SharePointLists
    {
        public static void Map(WebApplication app, string dataDir)
        {
            var users = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "graph.json"))).AsObject();
            var sites = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "sharepointlists.json")))["sites"].AsArray();
            var api = app.MapGroup("/v1.0/sites").RequireHost(GraphContacts.Host).AddEndpointFilter(async (ctx, next) =>
                GraphContacts.User(users, ctx.HttpContext.Request) != null ? await next(ctx) : GraphContacts.Refused());
            JsonObject Site(string id) => sites.FirstOrDefault(s => (string)s["id"] == id)?.AsObject();
            JsonObject List(string site, string id) => Site(site)?["lists"].AsArray().FirstOrDefault(l => (string)l["id"] == id)?.AsObject();
            // A site or list as Graph gives it, without what this file keeps beneath it.
            JsonObject Plain(JsonObject o) => new JsonObject(o.Where(p => p.Key != "lists" && p.Key != "columns" && p.Key != "items").Select(p => KeyValuePair.Create(p.Key, p.Value?.DeepClone())));

            api.MapGet("", (string search) => Results.Json(new JsonObject
            {
                ["value"] = new JsonArray(sites.Select(s => s.AsObject())
                    .Where(s => (search ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries).All(w => ((string)s["displayName"] + " " + (string)s["name"]).Contains(w, StringComparison.OrdinalIgnoreCase)))
                    .Select(s => (JsonNode)Plain(s)).ToArray())
            }));

            api.MapGet("/{site}/lists", (string site) => Site(site) is JsonObject s
                ? Results.Json(new JsonObject { ["value"] = new JsonArray(s["lists"].AsArray().Select(l => (JsonNode)Plain(l.AsObject())).ToArray()) })
                : NotFound("Requested site could not be found"));

            api.MapGet("/{site}/lists/{list}", (string site, string list) => List(site, list) is JsonObject l ? Results.Json(Plain(l)) : NotFound("List not found"));

            api.MapGet("/{site}/lists/{list}/columns", (string site, string list) => List(site, list) is JsonObject l
                ? Results.Json(new JsonObject { ["value"] = l["columns"].DeepClone() })
                : NotFound("List not found"));

            api.MapGet("/{site}/lists/{list}/items/delta", (string site, string list, long? token) =>
            {
                if (List(site, list) is not JsonObject l)
                    return NotFound("List not found");
                var items = l["items"].AsArray();
                var since = token ?? 0;
                var latest = items.Select(i => DateTime.Parse((string)i["lastModifiedDateTime"]).ToUniversalTime().Ticks).DefaultIfEmpty(since).Max();
                return Results.Json(new JsonObject
                {
                    ["value"] = new JsonArray(items.Where(i => DateTime.Parse((string)i["lastModifiedDateTime"]).ToUniversalTime().Ticks > since).Select(i => i.DeepClone()).ToArray()),
                    ["@odata.deltaLink"] = $"https://{GraphContacts.Host}/v1.0/sites/{site}/lists/{list}/items/delta?token={latest}",
                });
            });
        }

        private static IResult NotFound(string message) =>
            Results.Json(new JsonObject { ["error"] = new JsonObject { ["code"] = "itemNotFound", ["message"] = message } }, statusCode: 404);
    }
}
