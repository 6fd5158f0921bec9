// Stands in for Exact Online (start.exactonline.nl) as CrmAddin.ExactOnline uses it: the OAuth token endpoint
// (refresh grant; issues bearer tokens for the registered client), current/Me, system/Divisions, the sync endpoints for
// CRM accounts/contacts and deleted records (Timestamp gt N, a page at a time), account search and creation, contact and
// communication-note creation, and the related lists (tasks, notes, documents, opportunities, quotations, contacts,
// projects) filtered by the OData forms the add-in sends. Records come from stubs/data/exactonline.json.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class ExactOnline
    {
        public const string Host = "start.exactonline.nl";
        private const int PageSize = 2;

        public static void Map(WebApplication app, string dataDir)
        {
            var store = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "exactonline.json"))).AsObject();
            var refreshTokens = store["refreshTokens"].AsArray().Select(t => (string)t).ToHashSet();
            var accessTokens = new HashSet<string>();
            var gate = new object();
            var stamp = (long)store["nextTimestamp"];
            IResult Json(JsonNode d) => Results.Text(new JsonObject { ["d"] = d }.ToJsonString(), "application/json");
            IResult Error(int status, string message) => Results.Text(new JsonObject { ["error"] = new JsonObject { ["code"] = "", ["message"] = new JsonObject { ["lang"] = "", ["value"] = message } } }.ToJsonString(), "application/json", statusCode: status);
            JsonArray Copies(IEnumerable<JsonNode> nodes) => new JsonArray(nodes.Select(n => n.DeepClone()).ToArray());
            // Lists the add-in reads, by the path after the division (lower case).
            JsonArray List(string path) => path switch
            {
                "crm/accounts" or "sync/crm/accounts" => store["accounts"].AsArray(),
                "crm/contacts" or "sync/crm/contacts" => store["contacts"].AsArray(),
                "sync/deleted" => store["deleted"].AsArray(),
                _ => store["related"][path]?.AsArray(),
            };

            app.MapPost("/api/oauth2/token", (HttpRequest r) =>
            {
                var f = r.Form;
                if ((string)store["clients"][(string)f["client_id"] ?? ""] != f["client_secret"])
                    return Results.Json(new JsonObject { ["error"] = "invalid_client" }, statusCode: 400);
                lock (gate)
                {
                    if (f["grant_type"] != "refresh_token" || !refreshTokens.Contains((string)f["refresh_token"]))
                        return Results.Json(new JsonObject { ["error"] = "invalid_grant", ["error_description"] = "Refresh token is invalid or expired." }, statusCode: 400);
                    var access = "exact-at-" + Guid.NewGuid().ToString("N");
                    var refresh = "exact-rt-" + Guid.NewGuid().ToString("N");
                    accessTokens.Add(access);
                    refreshTokens.Add(refresh);
                    return Results.Json(new JsonObject { ["access_token"] = access, ["token_type"] = "bearer", ["expires_in"] = "600", ["refresh_token"] = refresh });
                }
            }).RequireHost(Host).DisableAntiforgery();

            var api = app.MapGroup("/api/v1").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
            {
                var auth = ctx.HttpContext.Request.Headers.Authorization.ToString();
                bool ok;
                lock (gate)
                    ok = auth.StartsWith("Bearer ") && accessTokens.Contains(auth.Substring(7));
                return ok ? await next(ctx) : Error(401, "Access token is invalid or expired.");
            });

            api.MapGet("/current/Me", () => Json(new JsonObject { ["results"] = new JsonArray(store["me"].DeepClone()) }));

            api.MapGet("/{division:int}/{**path}", (int division, string path, HttpRequest r) =>
            {
                path = path.ToLowerInvariant();
                lock (gate)
                {
                    if (path == "system/divisions")
                        return Json(new JsonObject { ["results"] = Copies(store["divisions"].AsArray().Where(d => Matches(d, r.Query["$filter"]))) });
                    var list = List(path);
                    if (list == null)
                        return Error(404, "Unknown resource " + path);
                    var found = list.Where(x => (int?)x["Division"] == division && Matches(x, r.Query["$filter"]));
                    if (path.StartsWith("sync/"))
                        return Json(new JsonObject { ["results"] = Copies(found.OrderBy(x => (long)x["Timestamp"]).Take(PageSize)) });
                    if (path == "crm/accounts" && r.Query["$top"].Count == 0)
                        return Json(new JsonObject { ["results"] = Copies(found) });
                    // Related lists: d is the array itself, at most $top rows.
                    var top = int.TryParse(r.Query["$top"], out var t) ? t : 100;
                    return Json(Copies(found.Take(top)));
                }
            });

            api.MapPost("/{division:int}/{**path}", async (int division, string path, HttpRequest r) =>
            {
                path = path.ToLowerInvariant();
                var body = (await JsonNode.ParseAsync(r.Body)).AsObject();
                lock (gate)
                {
                    var list = path switch
                    {
                        "crm/accounts" => store["accounts"].AsArray(),
                        "crm/contacts" => store["contacts"].AsArray(),
                        "activities/communicationnotes" => store["related"]["activities/communicationnotes"].AsArray(),
                        _ => null,
                    };
                    if (list == null)
                        return Error(404, "Unknown resource " + path);
                    if (path == "crm/accounts" && string.IsNullOrEmpty((string)body["Name"]))
                        return Error(400, "Name: Mandatory");
                    if (path != "crm/accounts" && store["accounts"].AsArray().All(a => (string)a["ID"] != (string)body["Account"]))
                        return Error(400, "Account: Mandatory");
                    if (path == "crm/contacts")
                    {
                        body["AccountName"] = (string)store["accounts"].AsArray().First(a => (string)a["ID"] == (string)body["Account"])["Name"];
                        body["FullName"] ??= ((string)body["FirstName"] + " " + (string)body["LastName"]).Trim();
                    }
                    body["ID"] = Guid.NewGuid().ToString();
                    body["Division"] = division;
                    body["Timestamp"] = ++stamp;
                    list.Add(body);
                    return Results.Text(new JsonObject { ["d"] = body.DeepClone() }.ToJsonString(), "application/json", statusCode: 201);
                }
            });
        }

        // The OData $filter forms the add-in sends: clauses "Field eq|gt value" joined by "or"/"and", where value is
        // guid'..', '..' (quotes doubled), a number or a number with L.
        private static bool Matches(JsonNode rec, string filter)
        {
            if (string.IsNullOrWhiteSpace(filter))
                return true;
            bool Clause(string c)
            {
                var m = Regex.Match(c.Trim(), @"^(\w+) (eq|ne|gt|lt) (guid'([^']*)'|'((?:[^']|'')*)'|(-?\d+)L?)$");
                if (!m.Success)
                    return false;
                var field = rec[m.Groups[1].Value]?.ToString();
                if (m.Groups[6].Success)
                {
                    var n = long.Parse(m.Groups[6].Value);
                    var v = long.TryParse(field, out var x) ? x : long.MinValue;
                    return m.Groups[2].Value switch { "eq" => v == n, "ne" => v != n, "gt" => v > n, _ => v < n };
                }
                var s = m.Groups[4].Success ? m.Groups[4].Value : m.Groups[5].Value.Replace("''", "'");
                var eq = string.Equals(field, s, StringComparison.OrdinalIgnoreCase);
                return m.Groups[2].Value == "ne" ? !eq : eq;
            }
            return Regex.Split(filter, " or ").Any(any => Regex.Split(any, " and ").All(Clause));
        }
    }
}
