// Stands in for the ActiveCampaign API v3 (CrmAddin.ActiveCampaign) at an account's API address:
// GET /api/3/contacts?search=&contactIDs=&filters[updated_after]=&filters[created_after]=&limit=&offset= with the
// Api-Token header; the search is a LIKE pattern (% wildcards) over name, e-mail, phone and organisation. Contacts come
// from stubs/data/activecampaign.json.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class ActiveCampaign
    {
        public const string Host = "acme.api-us1.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "activecampaign.json"))).AsObject();
            var contacts = data["contacts"].AsArray();

            app.MapGet("/api/3/contacts", (HttpRequest http) =>
            {
                if (http.Headers["Api-Token"] != (string)data["apiToken"])
                    return Results.Json(new JsonObject { ["message"] = "No Result found for Subscriber with id 0" }, statusCode: 403);
                var q = http.Query;
                var ids = q["contactIDs"].ToArray();
                var like = (string)q["search"] is string s ? new Regex("^" + string.Join(".*", s.Split('%').Select(Regex.Escape)) + "$", RegexOptions.IgnoreCase) : null;
                var updated = DateTimeOffset.TryParse(q["filters[updated_after]"], out var u) ? u : (DateTimeOffset?)null;
                var created = DateTimeOffset.TryParse(q["filters[created_after]"], out var c) ? c : (DateTimeOffset?)null;
                var hits = contacts.Where(k => (ids.Length == 0 || ids.Contains((string)k["id"]))
                    && (like == null || new[] { $"{k["firstName"]} {k["lastName"]}", (string)k["email"], (string)k["phone"], (string)k["orgname"] }.Any(f => f != null && like.IsMatch(f)))
                    && (updated == null || DateTimeOffset.Parse((string)k["udate"]) > updated)
                    && (created == null || DateTimeOffset.Parse((string)k["cdate"]) > created)).ToList();
                var offset = int.TryParse(q["offset"], out var o) ? o : 0;
                var limit = int.TryParse(q["limit"], out var l) ? l : 20;
                return Results.Json(new JsonObject
                {
                    ["contacts"] = new JsonArray(hits.Skip(offset).Take(limit).Select(k => k.DeepClone()).ToArray()),
                    ["meta"] = new JsonObject { ["total"] = hits.Count.ToString() }
                });
            }).RequireHost(Host);
        }
    }
}
