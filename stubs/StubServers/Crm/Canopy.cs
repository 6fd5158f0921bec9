// Stands in for the Canopy public API (CrmAddin.Canopy) at api.canopytax.com: POST /public/v2/token issues tokens for the
// app's client id and secret against a known refresh token (or one it issued); with such a bearer token GET
// /public/v2/clients?updated_at=&next_cursor=&limit= (changed since, paged by cursor), /public/v2/clients/search?q=&query_field=
// (name, phone or email) and /public/v2/clients/{id}. The store comes from stubs/data/canopy.json.
using System.Text;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Canopy
    {
        public const string Host = "api.canopytax.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "canopy.json"))).AsObject();
            var accessTokens = new HashSet<string>();
            var refreshTokens = new HashSet<string>(data["refreshTokens"].AsArray().Select(t => (string)t));
            var gate = new object();

            app.MapPost("/public/v2/token", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                var basic = request.Headers.Authorization.ToString();
                var secret = basic.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(basic[6..])).Split(':', 2).Last() : (string)form["client_secret"];
                if (form["client_id"] != (string)data["clientId"] || secret != (string)data["clientSecret"])
                    return Results.Json(new JsonObject { ["error"] = "invalid_client" }, statusCode: 401);
                lock (gate)
                {
                    if (form["grant_type"] != "refresh_token" || !refreshTokens.Contains((string)form["refresh_token"]))
                        return Results.Json(new JsonObject { ["error"] = "invalid_grant", ["error_description"] = "Refresh token is invalid or revoked" }, statusCode: 400);
                    var access = "canopy-at-" + Guid.NewGuid().ToString("N");
                    var refresh = "canopy-rt-" + Guid.NewGuid().ToString("N");
                    accessTokens.Add(access);
                    refreshTokens.Add(refresh);
                    return Results.Json(new JsonObject { ["token_type"] = "Bearer", ["expires_in"] = 3600, ["access_token"] = access, ["refresh_token"] = refresh });
                }
            }).RequireHost(Host);

            var api = app.MapGroup("/public/v2/clients").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
            {
                var auth = ctx.HttpContext.Request.Headers.Authorization.ToString();
                bool ok;
                lock (gate)
                    ok = auth.StartsWith("Bearer ") && accessTokens.Contains(auth[7..]);
                return ok ? await next(ctx) : Results.Json(new JsonObject { ["error"] = "unauthorized" }, statusCode: 401);
            });
            var clients = data["clients"].AsArray();

            api.MapGet("", (string updated_at, string next_cursor, int? limit) =>
            {
                var since = DateTime.TryParse(updated_at, null, System.Globalization.DateTimeStyles.AdjustToUniversal, out var d) ? d : DateTime.MinValue;
                var changed = clients.Where(c => DateTime.Parse((string)c["updated_at"], null, System.Globalization.DateTimeStyles.AdjustToUniversal) >= since);
                return Page(changed, next_cursor, limit);
            });
            api.MapGet("/search", (string q, string query_field, string next_cursor, int? limit) =>
                Page(clients.Where(c => Matches(c, q ?? "", query_field)), next_cursor, limit));
            api.MapGet("/{id}", (string id) =>
            {
                var c = clients.FirstOrDefault(x => (string)x["id"] == id);
                return c == null ? Results.Json(new JsonObject { ["error"] = "not_found" }, statusCode: 404) : Results.Json(new JsonObject { ["client"] = c.DeepClone() });
            });
        }

        // Pages hold summaries (id, names, updated_at); next_cursor is the offset of the next page, empty after the last.
        private static IResult Page(IEnumerable<JsonNode> all, string cursor, int? limit)
        {
            var list = all.ToList();
            var offset = int.TryParse(cursor, out var o) ? o : 0;
            var size = limit ?? 100;
            var items = list.Skip(offset).Take(size).Select(c => new JsonObject
            {
                ["id"] = (string)c["id"], ["first_name"] = (string)c["first_name"], ["last_name"] = (string)c["last_name"],
                ["business_name"] = (string)c["business_name"], ["updated_at"] = (string)c["updated_at"],
            });
            return Results.Json(new JsonObject
            {
                ["clients"] = new JsonArray(items.ToArray()),
                ["next_cursor"] = offset + size < list.Count ? (offset + size).ToString() : "",
            });
        }

        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray()).TrimStart('0');

        private static bool Matches(JsonNode c, string q, string field)
        {
            switch (field)
            {
                case "phone":
                    var digits = Digits(q);
                    return digits.Length >= 6 && c["phones"].AsArray().Any(p => Digits((string)p["number"]).EndsWith(digits) || digits.EndsWith(Digits((string)p["number"])));
                case "email":
                    return c["emails"].AsArray().Any(e => string.Equals((string)e["email"], q, StringComparison.OrdinalIgnoreCase));
                default:
                    return new[] { "first_name", "middle_name", "last_name", "business_name" }
                        .Any(n => ((string)c[n] ?? "").Contains(q, StringComparison.OrdinalIgnoreCase));
            }
        }
    }
}
