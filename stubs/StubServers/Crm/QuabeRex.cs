// Stands in for Quotevine Accelerate (CrmAddin.QuabeRex) at acme.quotevineapp.com, API v2 under /qvine/quotevine/api/v2
// with the api-key header: GET ping, POST relationships/search (by mobile_number digits, relationship_name or email_address)
// GET relationships/{relationship_id}/{contacts|drivers|notes|opportunities|quotes}/, and POST relationships/ and
// relationships/{relationship_id}/contacts/ (create, added to the store). Store: stubs/data/quaberex.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class QuabeRex
    {
        public const string Host = "acme.quotevineapp.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "quaberex.json"))).AsObject();
            var relationships = data["relationships"].AsArray();
            var api = app.MapGroup("/qvine/quotevine/api/v2").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
                ctx.HttpContext.Request.Headers["api-key"] == (string)data["apiKey"]
                    ? await next(ctx)
                    : Results.Json(new JsonObject { ["message"] = "Invalid API key" }, statusCode: 401));

            api.MapGet("/ping", () => Results.Json(new JsonObject { ["status"] = "ok" }));
            api.MapPost("/relationships/search", (JsonObject search) =>
            {
                var mobile = (string)search["mobile_number"];
                var name = (string)search["relationship_name"];
                var email = (string)search["email_address"];
                var found = relationships.Where(r =>
                    (mobile == null || new[] { "mobile_number", "telephone_number", "telephone_number_2" }.Any(f => Digits((string)r[f]).Length >= 6 && mobile.EndsWith(Digits((string)r[f]).TrimStart('0'))))
                    && (name == null || name.Split(' ', StringSplitOptions.RemoveEmptyEntries).All(w => ((string)r["display_name"]).Contains(w, StringComparison.OrdinalIgnoreCase)))
                    && (email == null || string.Equals((string)r["email_address"], email, StringComparison.OrdinalIgnoreCase)));
                var list = ((string)search["return_multiple_flag"] == "Y" ? found : found.Take(1)).Select(r =>
                {
                    var copy = r.DeepClone().AsObject();
                    foreach (var related in new[] { "contacts", "drivers", "notes", "opportunities", "quotes" })
                        copy.Remove(related);
                    return (JsonNode)copy;
                });
                return Results.Json(new JsonArray(list.ToArray()));
            });
            api.MapPost("/relationships", (JsonObject r) =>
            {
                lock (relationships)
                {
                    var id = (relationships.Max(x => int.Parse((string)x["relationship_id"])) + 1).ToString();
                    r["relationship_id"] = id;
                    r["relationship_id_hash"] = "h" + id;
                    r["display_name"] = (string)r["registered_name"] ?? $"{r["forename"]} {r["surname"]}";
                    relationships.Add(r);
                    return Results.Json(r.DeepClone(), statusCode: 201);
                }
            });
            api.MapPost("/relationships/{id}/contacts", (string id, JsonObject c) =>
            {
                lock (relationships)
                {
                    if (relationships.FirstOrDefault(x => (string)x["relationship_id"] == id) is not JsonObject r)
                        return Results.Json(new JsonObject { ["message"] = "Relationship not found" }, statusCode: 404);
                    var contacts = (r["contacts"] as JsonArray) ?? (JsonArray)(r["contacts"] = new JsonArray());
                    c["contact_id"] = id + "-" + (contacts.Count + 1);
                    contacts.Add(c);
                    return Results.Json(c.DeepClone(), statusCode: 201);
                }
            });
            api.MapGet("/relationships/{id}/{entity:regex(^(contacts|drivers|notes|opportunities|quotes)$)}", (string id, string entity) =>
            {
                var r = relationships.FirstOrDefault(x => (string)x["relationship_id"] == id);
                return r == null
                    ? Results.Json(new JsonObject { ["message"] = "Relationship not found" }, statusCode: 404)
                    : Results.Json(new JsonObject { ["items"] = (r[entity] ?? new JsonArray()).DeepClone() });
            });
        }

        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());
    }
}
