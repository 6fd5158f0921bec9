// Stands in for the Belnono API (CrmAddin.Belnono) at a tenant's API address: GET /user/me (the sign-in check),
// GET /search?query=&mask=&limit=&offset= ({hits:[...]}: organizations for mask bit 1, contacts for bit 2, matched by
// the digits of their numbers or by every word of their names), GET /contact/{id}/thumbnail. Either the
// x-belnono-username/x-belnono-password headers or a bearer token must match; errors are {message, code}.
// The store comes from stubs/data/belnono.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Belnono
    {
        public const string Host = "api.belnono.example";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "belnono.json"))).AsObject();
            var api = app.MapGroup("").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
            {
                var h = ctx.HttpContext.Request.Headers;
                return h["Authorization"] == $"Bearer {data["token"]}"
                    || (h["x-belnono-username"] == (string)data["username"] && h["x-belnono-password"] == (string)data["appPassword"])
                    ? await next(ctx)
                    : Results.Json(new JsonObject { ["message"] = "Invalid username or password.", ["code"] = 1001 }, statusCode: 401);
            });

            api.MapGet("/user/{id}", (string id) => id == "me" ? Results.Json(data["user"]) : Results.NotFound());

            api.MapGet("/search", (string query, int mask, int limit, int offset) =>
            {
                var digits = new string(query.Where(char.IsDigit).ToArray());
                var words = query.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var hits = data["hits"].AsArray().Where(h => ((string)h["type"] == "organization" ? mask & 1 : mask & 2) != 0)
                    .Where(h => digits.Length == query.Trim().Length && digits.Length > 0
                        ? Numbers(h).Any(n => n.EndsWith(digits.TrimStart('0')) || digits.EndsWith(n.TrimStart('0')))
                        : words.All(w => Names(h).Any(n => n.Contains(w, StringComparison.OrdinalIgnoreCase))));
                return Results.Json(new JsonObject { ["hits"] = new JsonArray(hits.Skip(offset).Take(limit).Select(h => h.DeepClone()).ToArray()) });
            });

            api.MapGet("/contact/{id}/thumbnail", (string id) =>
                data["thumbnails"][id] is JsonNode t ? Results.Json(t) : Results.Json(new JsonObject { ["message"] = "No thumbnail", ["code"] = 404 }, statusCode: 404));
        }

        private static IEnumerable<string> Numbers(JsonNode h) =>
            new[] { (string)h["phoneNumber"] }.Concat((h["contactInformation"]?.AsArray() ?? new JsonArray()).Select(c => (string)c["data"]))
                .Where(s => s != null && !s.Contains('@')).Select(s => new string(s.Where(char.IsDigit).ToArray()));

        private static IEnumerable<string> Names(JsonNode h) =>
            new[] { "name", "code", "displayName", "organizationName" }.Select(k => (string)h[k]).Where(s => !string.IsNullOrEmpty(s));
    }
}
