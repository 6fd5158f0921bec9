// Stands in for the SME Professional API (home.smelogin.co.uk/api/v1.7.0/) that CrmAddin.SmeProfessional reads:
// GET /api/v1.7.0/{list}?page=&page_size= with the X-API-KEY header -> {"value":{"<records>":[one page]}}.
// The lists (tenants, owners, buyers, contractors, properties ...) and the API key come from stubs/data/smeprofessional.json;
// a wrong key gets 401.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class SmeProfessional
    {
        public const string Host = "home.smelogin.co.uk";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "smeprofessional.json")));
            var apiKey = (string)data["apiKey"];
            var lists = data["lists"].AsObject();

            app.MapGroup("/api/v1.7.0").RequireHost(Host).MapGet("/{**list}", (string list, int page, int page_size, HttpRequest http) =>
            {
                if (http.Headers["X-API-KEY"] != apiKey)
                    return Results.Unauthorized();
                if (lists[list] is not JsonObject named || page < 1 || page_size < 1)
                    return Results.NotFound();
                var (property, records) = named.Select(p => (p.Key, p.Value.AsArray())).Single();
                var slice = new JsonArray(records.Skip((page - 1) * page_size).Take(page_size).Select(r => r.DeepClone()).ToArray());
                return Results.Content(new JsonObject { ["value"] = new JsonObject { [property] = slice } }.ToJsonString(), "application/json");
            });
        }
    }
}
