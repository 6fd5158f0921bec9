// Stands in for JobAdder (CrmAddin.JobAdder): id.jobadder.com/connect/token renews tokens against a known refresh token
// (or one it issued) and names the account's instance; with such a bearer token, api.jobadder.com/v2 serves candidates,
// contacts and companies: GET {kind}?Name=&Phone=&Email=&Location= (search), GET {kind}?updatedAt=&Offset=&Limit= (list
// changed since), GET {kind}/{id}, POST {kind}, POST {kind}/{id}/notes and GET {kind}/{id}/notes|activities|applications|jobs.
// Records, notes and the rest come from stubs/data/jobadder.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class JobAdder
    {
        public const string Host = "api.jobadder.com";
        private static readonly Dictionary<string, string> IdProperties = new() { ["candidates"] = "candidateId", ["contacts"] = "contactId", ["companies"] = "companyId" };

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "jobadder.json"))).AsObject();
            var accessTokens = new HashSet<string>();
            var refreshTokens = new HashSet<string>(data["refreshTokens"].AsArray().Select(t => (string)t));
            var next = 9000;
            string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());
            bool Has(JsonNode r, string prop, string value) => ((string)r[prop] ?? "").Contains(value, StringComparison.OrdinalIgnoreCase);
            JsonObject Find(string kind, string id) => data[kind]?.AsArray().FirstOrDefault(r => r[IdProperties[kind]]?.ToString() == id)?.AsObject();
            IResult Items(IEnumerable<JsonNode> items) { var list = items.Select(i => i.DeepClone()).ToArray(); return Results.Json(new JsonObject { ["items"] = new JsonArray(list), ["totalCount"] = list.Length }); }

            app.MapPost("/connect/token", (HttpRequest request) =>
            {
                var form = request.Form;
                if (form["grant_type"] != "refresh_token" || !refreshTokens.Contains((string)form["refresh_token"]))
                    return Results.Json(new JsonObject { ["error"] = "invalid_grant" }, statusCode: 400);
                var access = "ja-at-" + Guid.NewGuid().ToString("N");
                var refresh = "ja-rt-" + Guid.NewGuid().ToString("N");
                accessTokens.Add(access);
                refreshTokens.Add(refresh);
                return Results.Json(new JsonObject
                {
                    ["access_token"] = access, ["refresh_token"] = refresh, ["expires_in"] = 3600, ["token_type"] = "Bearer",
                    ["instance"] = (string)data["instance"], ["api"] = "https://api.jobadder.com/v2",
                });
            }).RequireHost("id.jobadder.com");

            var api = app.MapGroup("/v2").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
            {
                var auth = ctx.HttpContext.Request.Headers.Authorization.ToString();
                return auth.StartsWith("Bearer ") && accessTokens.Contains(auth[7..]) ? await next(ctx) : Results.Json(new JsonObject { ["message"] = "Unauthorized" }, statusCode: 401);
            });

            api.MapGet("/{kind}", (string kind, HttpRequest request) =>
            {
                if (data[kind] is not JsonArray all) return Results.NotFound();
                var q = request.Query;
                IEnumerable<JsonNode> found = all;
                if (q.ContainsKey("updatedAt"))
                {
                    var since = DateTimeOffset.Parse(q["updatedAt"]);
                    found = found.Where(r => DateTimeOffset.Parse((string)r["updatedAt"]) >= since);
                }
                if (!string.IsNullOrEmpty(q["Name"]))
                    found = found.Where(r => $"{r["firstName"]} {r["lastName"]} {r["name"]}".Contains(q["Name"], StringComparison.OrdinalIgnoreCase));
                if (!string.IsNullOrEmpty(q["Email"]))
                    found = found.Where(r => Has(r, "email", q["Email"]));
                if (!string.IsNullOrEmpty(q["Phone"]))
                {
                    var digits = Digits(q["Phone"]).TrimStart('0');
                    found = found.Where(r => digits.Length > 5 && new[] { "phone", "mobile", "officePhone" }.Any(p => Digits((string)r[p]).EndsWith(digits)));
                }
                if (!string.IsNullOrEmpty(q["Location"]))
                    found = found.Where(r => r["address"] != null && (Has(r["address"], "city", q["Location"]) || Has(r["address"], "state", q["Location"])));
                int.TryParse(q["Offset"], out var offset);
                var limit = int.TryParse(q["Limit"], out var l) ? l : 100;
                return Items(found.Skip(offset).Take(limit));
            });

            api.MapGet("/{kind}/{id}", (string kind, string id) =>
            {
                var r = IdProperties.ContainsKey(kind) ? Find(kind, id) : null;
                return r == null ? Results.Json(new JsonObject { ["message"] = "Not found" }, statusCode: 404) : Results.Json(r.DeepClone());
            });

            api.MapPost("/{kind}", (string kind, JsonObject body) =>
            {
                if (!IdProperties.ContainsKey(kind)) return Results.NotFound();
                if (string.IsNullOrWhiteSpace((string)body[kind == "companies" ? "name" : "lastName"] ?? (string)body["firstName"]))
                    return Results.Json(new JsonObject { ["message"] = "Validation failed", ["errors"] = new JsonArray("name is required") }, statusCode: 400);
                var now = DateTimeOffset.UtcNow.ToString("o");
                var r = body.DeepClone().AsObject();
                r[IdProperties[kind]] = ++next;
                r["createdAt"] = now;
                r["updatedAt"] = now;
                r["links"] = new JsonObject();
                data[kind].AsArray().Add(r);
                return Results.Json(r.DeepClone(), statusCode: 201);
            });

            api.MapPost("/{kind}/{id}/notes", (string kind, string id, JsonObject body) =>
            {
                var r = IdProperties.ContainsKey(kind) ? Find(kind, id) : null;
                if (r == null) return Results.Json(new JsonObject { ["message"] = "Not found" }, statusCode: 404);
                var note = new JsonObject
                {
                    ["noteId"] = ++next, ["type"] = (string)body["type"], ["textPartial"] = (string)body["text"], ["isCallNote"] = (bool?)body["isCallNote"] ?? false,
                    ["reference"] = $"{kind}/{id}", ["createdAt"] = DateTimeOffset.UtcNow.ToString("o"),
                };
                (r["notes"] ??= new JsonArray()).AsArray().Add(note);
                return Results.Json(note.DeepClone(), statusCode: 201);
            });

            api.MapGet("/{kind}/{id}/{related}", (string kind, string id, string related) =>
            {
                var r = IdProperties.ContainsKey(kind) ? Find(kind, id) : null;
                return r == null ? Results.Json(new JsonObject { ["message"] = "Not found" }, statusCode: 404)
                    : Items((r[related]?.AsArray() ?? new JsonArray()).OrderByDescending(n => (string)n["createdAt"]));
            });
        }
    }
}
