// Stands in for the LorraVio API (CrmAddin.LorraVio) at api.{server}/v2/: the password sign-in
// (POST security/authenticate, tokens under "result"), contacts and accounts (crm/contacts/summary, crm/accounts/summary:
// filtered lists with paging and Filter.ModifiedOnFrom, one by id, creation) and the lookups of its settings page.
// Users, contacts, accounts and lookups come from stubs/data/lorravio.json; created records are added to that store.
using System.Globalization;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class LorraVio
    {
        public const string Host = "api.bmsemea.pridavex.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "lorravio.json"))).AsObject();
            var tokens = new HashSet<string>();
            var refreshTokens = new HashSet<string>();
            var gate = new object();

            app.MapPost("/v2/security/authenticate", async (HttpRequest http) =>
            {
                var form = await http.ReadFormAsync();
                lock (gate)
                {
                    var ok = (string)form["grant_type"] == "refresh_token"
                        ? refreshTokens.Contains((string)form["refresh_token"])
                        : data["users"].AsArray().Any(u => (string)u["username"] == form["username"] && (string)u["password"] == form["password"] && (string)u["tenant"] == form["tenant"]);
                    if (!ok)
                        return Results.Json(new JsonObject { ["error"] = new JsonObject { ["details"] = "Invalid username, password or company name." } }, statusCode: 401);
                    var access = "lv-" + Guid.NewGuid().ToString("N");
                    var refresh = "lvr-" + Guid.NewGuid().ToString("N");
                    tokens.Add(access);
                    refreshTokens.Add(refresh);
                    return Results.Json(new JsonObject { ["result"] = new JsonObject
                    {
                        ["accessToken"] = access,
                        ["accessTokenExpireOn"] = DateTime.UtcNow.AddHours(1).ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture),
                        ["refreshToken"] = refresh,
                    } });
                }
            }).RequireHost(Host);

            var api = app.MapGroup("/v2").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
            {
                var auth = (string)ctx.HttpContext.Request.Headers.Authorization ?? "";
                bool ok;
                lock (gate)
                    ok = auth.StartsWith("Bearer ") && tokens.Contains(auth.Substring(7));
                return ok ? await next(ctx) : Results.Json(new JsonObject { ["error"] = new JsonObject { ["details"] = "Not signed in." } }, statusCode: 401);
            });

            foreach (var (kind, store) in new[] { ("contacts", data["contacts"].AsArray()), ("accounts", data["accounts"].AsArray()) })
            {
                api.MapGet($"/crm/{kind}/summary", (HttpRequest http) =>
                {
                    var q = http.Query;
                    lock (gate)
                    {
                        var found = store.Where(r => Matches(r, q)).ToList();
                        if (int.TryParse(q["PageNumber"], out var page) && int.TryParse(q["PageSize"], out var size))
                            found = found.Skip((page - 1) * size).Take(size).ToList();
                        return Results.Json(new JsonObject { ["result"] = new JsonArray(found.Select(r => r.DeepClone()).ToArray()) });
                    }
                });
                api.MapGet($"/crm/{kind}/summary/{{id}}", (string id) =>
                {
                    lock (gate)
                    {
                        var r = store.FirstOrDefault(r => (string)r["id"] == id);
                        return r == null ? Results.NotFound() : Results.Json(r.DeepClone());
                    }
                });
                api.MapPost(kind == "contacts" ? "/crm/contacts/summary" : "/crm/accounts", (JsonObject body) =>
                {
                    lock (gate)
                    {
                        body["id"] = (kind == "contacts" ? "C" : "A") + (store.Count + 1);
                        var now = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
                        body["createdOn"] = now;
                        body["modifiedOn"] = now;
                        store.Add(body.DeepClone());
                        return Results.Json(new JsonObject { ["result"] = body.DeepClone() });
                    }
                });
            }

            api.MapGet("/{**lookup}", (string lookup) =>
                data["lookups"][lookup] is JsonNode list ? Results.Json(new JsonObject { ["result"] = list.DeepClone() }) : Results.NotFound());
        }

        private static bool Matches(JsonNode r, IQueryCollection q)
        {
            bool Has(string field, string filter) => string.IsNullOrEmpty(filter) || ((string)r[field] ?? "").Contains(filter, StringComparison.OrdinalIgnoreCase);
            var digits = Digits(q["Filter.Phone"]);
            if (digits != "" && !(r["phones"] ?? new JsonArray()).AsArray().Select(p => Digits((string)p["phone"])).Any(p => p != "" && (p.EndsWith(digits) || digits.EndsWith(p))))
                return false;
            var email = (string)q["Filter.Email"];
            if (!string.IsNullOrEmpty(email) && !(r["emails"] ?? new JsonArray()).AsArray().Any(e => string.Equals((string)e["emailAddress"], email, StringComparison.OrdinalIgnoreCase)))
                return false;
            if (DateTime.TryParse(q["Filter.ModifiedOnFrom"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var from)
                && DateTime.Parse((string)r["modifiedOn"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal) < from)
                return false;
            return Has("firstName", q["Filter.FirstName"]) && Has("lastName", q["Filter.LastName"]) && Has("accountName", q["Filter.AccountName"]);
        }

        // Digits without the leading trunk or international zeros.
        private static string Digits(string tel) => new string((tel ?? "").Where(char.IsDigit).ToArray()).TrimStart('0');
    }
}
