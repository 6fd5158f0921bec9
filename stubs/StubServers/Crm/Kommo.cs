// Stands in for a Kommo account (CrmAddin.Kommo) at acme.kommo.com: POST /oauth2/access_token issues tokens for the
// integration's client id and secret against a known authorization code or an issued refresh token; with such a bearer
// token GET /api/v4/contacts/custom_fields, /api/v4/{contacts|companies}[?query=] (paged, 204 when nothing matches)
// and /api/v4/{resource}/{id}, over the records of the integration's account. The store comes from stubs/data/kommo.json:
// the account at the top, and under "otherAccounts" further integrations with their own records (one has none yet).
using System.Text;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Kommo
    {
        public const string Host = "acme.kommo.com";
        private const int PageSize = 50;

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "kommo.json"))).AsObject();
            var accounts = new[] { data }.Concat(data["otherAccounts"].AsArray().Select(a => a.AsObject())).ToList();
            var accessTokens = new Dictionary<string, JsonObject>();
            var refreshTokens = new Dictionary<string, JsonObject>();
            var gate = new object();

            app.MapPost("/oauth2/access_token", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                var basic = request.Headers.Authorization.ToString();
                var secret = basic.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(basic[6..])).Split(':', 2).Last() : (string)form["client_secret"];
                var account = accounts.FirstOrDefault(a => form["client_id"] == (string)a["clientId"]);
                if (account == null || secret != (string)account["clientSecret"])
                    return Results.Json(new JsonObject { ["hint"] = "Client authentication failed", ["title"] = "Unauthorized" }, statusCode: 401);
                lock (gate)
                {
                    var granted = form["grant_type"] == "authorization_code"
                        ? account["authCodes"].AsArray().Any(c => (string)c == form["code"])
                        : form["grant_type"] == "refresh_token" && refreshTokens.Remove(form["refresh_token"], out var owner) && owner == account;
                    if (!granted)
                        return Results.Json(new JsonObject { ["hint"] = "Authorization code has been revoked", ["title"] = "Bad request" }, statusCode: 400);
                    var access = "kommo-at-" + Guid.NewGuid().ToString("N");
                    var refresh = "kommo-rt-" + Guid.NewGuid().ToString("N");
                    accessTokens[access] = account;
                    refreshTokens[refresh] = account;
                    return Results.Json(new JsonObject { ["token_type"] = "Bearer", ["expires_in"] = 86400, ["access_token"] = access, ["refresh_token"] = refresh });
                }
            }).RequireHost(Host);

            var api = app.MapGroup("/api/v4").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
            {
                var auth = ctx.HttpContext.Request.Headers.Authorization.ToString();
                JsonObject account = null;
                lock (gate)
                    if (auth.StartsWith("Bearer "))
                        accessTokens.TryGetValue(auth[7..], out account);
                ctx.HttpContext.Items["account"] = account;
                return account != null ? await next(ctx) : Results.Json(new JsonObject { ["title"] = "Unauthorized", ["status"] = 401 }, statusCode: 401);
            });

            api.MapGet("/contacts/custom_fields", () => Results.Json(new JsonObject { ["_embedded"] = new JsonObject { ["custom_fields"] = data["contactFields"].DeepClone() } }));
            api.MapGet("/{resource:regex(^(contacts|companies)$)}", (HttpContext http, string resource, string query, int? page) =>
            {
                var all = ((JsonObject)http.Items["account"])[resource].AsArray().Where(r => string.IsNullOrEmpty(query) || Matches(r, query)).ToList();
                var p = page ?? 1;
                var items = all.Skip((p - 1) * PageSize).Take(PageSize).ToList();
                if (items.Count == 0)
                    return Results.NoContent();
                var links = new JsonObject { ["self"] = new JsonObject { ["href"] = Href(resource, query, p) } };
                if (all.Count > p * PageSize)
                    links["next"] = new JsonObject { ["href"] = Href(resource, query, p + 1) };
                return Results.Json(new JsonObject { ["_page"] = p, ["_links"] = links, ["_embedded"] = new JsonObject { [resource] = new JsonArray(items.Select(i => i.DeepClone()).ToArray()) } });
            });
            api.MapGet("/{resource:regex(^(contacts|companies)$)}/{id:int}", (HttpContext http, string resource, int id) =>
            {
                var r = ((JsonObject)http.Items["account"])[resource].AsArray().FirstOrDefault(x => (int)x["id"] == id);
                return r == null ? Results.NoContent() : Results.Json(r.DeepClone());
            });
        }

        private static string Href(string resource, string query, int page) =>
            $"https://{Host}/api/v4/{resource}?" + (string.IsNullOrEmpty(query) ? "" : "query=" + Uri.EscapeDataString(query) + "&") + $"page={page}&limit={PageSize}";

        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());

        // Like Kommo's own search: a part of the name, an email, or the digits of a number (national or international).
        private static bool Matches(JsonNode r, string query)
        {
            if (((string)r["name"] ?? "").Contains(query, StringComparison.OrdinalIgnoreCase))
                return true;
            var values = (r["custom_fields_values"]?.AsArray() ?? new JsonArray()).SelectMany(f => f["values"].AsArray().Select(v => (string)v["value"])).ToList();
            if (values.Any(v => v.Contains(query, StringComparison.OrdinalIgnoreCase)))
                return true;
            var digits = Digits(query).TrimStart('0');
            return digits.Length >= 6 && Digits(query).Length == query.Trim().TrimStart('+').Length && values.Any(v => Digits(v).EndsWith(digits));
        }
    }
}
