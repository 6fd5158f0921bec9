// Stands in for an Acumatica ERP instance (CrmAddin.Acumatica) at its instance URL: the OAuth token endpoint
// (POST /identity/connect/token, password and refresh grants) and the contract-based REST API
// (/entity/Default/20.200.001/): lists of Customer, Vendor and Contact with $top/$skip and the OData $filter forms the
// add-in sends (substringof, eq, LastModifiedDateTime gt), and PUT Activity. Users and records come from
// stubs/data/acumatica.json; activities are added to that store.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class Acumatica
    {
        public const string Host = "acme.acumatica.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "acumatica.json"))).AsObject();
            var tokens = new HashSet<string>();
            var refreshTokens = new HashSet<string>();
            var activities = new JsonArray();
            var gate = new object();

            app.MapPost("/identity/connect/token", async (HttpRequest http) =>
            {
                var f = await http.ReadFormAsync();
                lock (gate)
                {
                    var ok = (string)f["grant_type"] == "refresh_token"
                        ? refreshTokens.Contains((string)f["refresh_token"])
                        : data["users"].AsArray().Any(u => (string)u["username"] == f["username"] && (string)u["password"] == f["password"]
                            && (string)u["client_id"] == f["client_id"] && (string)u["client_secret"] == f["client_secret"]);
                    if (!ok)
                        return Results.Json(new JsonObject { ["error"] = "invalid_grant", ["error_description"] = "invalid_username_or_password" }, statusCode: 400);
                    var access = "acu-" + Guid.NewGuid().ToString("N");
                    var refresh = "acur-" + Guid.NewGuid().ToString("N");
                    tokens.Add(access);
                    refreshTokens.Add(refresh);
                    return Results.Json(new JsonObject { ["access_token"] = access, ["token_type"] = "Bearer", ["expires_in"] = 3600, ["refresh_token"] = refresh });
                }
            }).RequireHost(Host);

            var api = app.MapGroup("/entity/Default/20.200.001").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
            {
                var auth = (string)ctx.HttpContext.Request.Headers.Authorization ?? "";
                bool ok;
                lock (gate)
                    ok = auth.StartsWith("Bearer ") && tokens.Contains(auth.Substring(7));
                return ok ? await next(ctx) : Results.Text("Unauthorized", statusCode: 401);
            });

            api.MapGet("/{entity}", (string entity, HttpRequest http) =>
            {
                if (data[entity] is not JsonArray store)
                    return Results.NotFound();
                int.TryParse(http.Query["$skip"], out var skip);
                var top = int.TryParse(http.Query["$top"], out var t) ? t : int.MaxValue;
                lock (gate)
                    return Results.Json(new JsonArray(store.Where(r => Matches(r, http.Query["$filter"])).Skip(skip).Take(top).Select(r => r.DeepClone()).ToArray()));
            });

            api.MapPut("/Activity", (JsonObject body) =>
            {
                lock (gate)
                {
                    var contact = (string)body["ContactID"]?["value"];
                    if (!new[] { "Customer", "Vendor", "Contact" }.SelectMany(e => data[e].AsArray()).Any(r => (string)r["id"] == contact))
                        return Results.Json(new JsonObject { ["message"] = "Contact not found." }, statusCode: 422);
                    body["id"] = Guid.NewGuid().ToString();
                    activities.Add(body.DeepClone());
                    return Results.Json(body.DeepClone());
                }
            });
        }

        // "MainContact/Phone1" is the value at MainContact.Phone1.value.
        private static string Value(JsonNode r, string path)
        {
            foreach (var p in path.Split('/'))
                r = r?[p];
            return r?["value"]?.ToString();
        }

        private static bool Matches(JsonNode r, string filter)
        {
            if (string.IsNullOrEmpty(filter))
                return true;
            return Regex.Split(filter, @" and (?=(?:[^']*'[^']*')*[^']*$)").All(term =>
                Regex.Split(term.Trim().TrimStart('(').TrimEnd(')'), @" or (?=(?:[^']*'[^']*')*[^']*$)").Any(atom =>
                {
                    atom = atom.Trim();
                    Match m;
                    if ((m = Regex.Match(atom, @"^substringof\('(.*)', ([\w/]+)\)$")).Success)
                        return (Value(r, m.Groups[2].Value) ?? "").Contains(m.Groups[1].Value.Replace("''", "'"), StringComparison.OrdinalIgnoreCase);
                    if ((m = Regex.Match(atom, @"^([\w/]+) eq '(.*)'$")).Success)
                        return string.Equals(Value(r, m.Groups[1].Value), m.Groups[2].Value.Replace("''", "'"), StringComparison.OrdinalIgnoreCase);
                    if ((m = Regex.Match(atom, @"^([\w/]+) gt datetimeoffset'(.*)'$")).Success)
                        return DateTimeOffset.Parse(Value(r, m.Groups[1].Value)) > DateTimeOffset.Parse(m.Groups[2].Value);
                    return false;
                }));
        }
    }
}
