// Stands in for a SuiteCRM 7/8 server's V8 JSON:API (CrmAddin.SuiteCrm) at suitecrm.example: POST /Api/access_token
// (client-credentials grant, client id and secret in a Basic header; issues a token), GET /Api/V8/meta/fields/{module},
// GET /Api/V8/module/{module} (filter[attr][LIKE] with % wildcards, filter[date_modified][GT], filter[operator]=and|or,
// page[size]/page[number] with a links.next), GET /Api/V8/module/{module}/{id} and POST /Api/V8/module (adds the record).
// The Bearer token must be one it issued; the store comes from stubs/data/suitecrm.json.
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class SuiteCrm
    {
        public const string Host = "suitecrm.example";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "suitecrm.json"))).AsObject();
            var tokens = new HashSet<string>();

            app.MapPost("/Api/access_token", (HttpRequest http) =>
            {
                var basic = ((string)http.Headers.Authorization ?? "").Replace("Basic ", "");
                var pair = basic == "" ? "" : Encoding.UTF8.GetString(Convert.FromBase64String(basic));
                if (!data["clients"].AsArray().Any(c => (string)c["id"] + ":" + (string)c["secret"] == pair))
                    return Results.Json(new JsonObject { ["error"] = "invalid_client", ["message"] = "Client authentication failed" }, statusCode: 401);
                var token = "suite-" + Guid.NewGuid().ToString("N");
                tokens.Add(token);
                return Results.Json(new JsonObject { ["token_type"] = "Bearer", ["expires_in"] = 3600, ["access_token"] = token });
            }).RequireHost(Host);

            var api = app.MapGroup("/Api/V8").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
                tokens.Contains(((string)ctx.HttpContext.Request.Headers.Authorization ?? "").Replace("Bearer ", ""))
                    ? await next(ctx)
                    : Error(401, "Unauthorized", "The access token is invalid."));

            api.MapGet("/meta/fields/{module}", (string module) =>
                data["fields"][module] is JsonNode f
                    ? Results.Json(new JsonObject { ["data"] = new JsonObject { ["type"] = "", ["id"] = "", ["attributes"] = f.DeepClone() } })
                    : Error(400, "Bad Request", $"Module {module} does not exist."));

            api.MapGet("/module/{module}", (string module, HttpRequest http) =>
            {
                var q = http.Query;
                var likes = q.Keys.Select(k => Regex.Match(k, @"^filter\[(\w+)\]\[LIKE\]$")).Where(m => m.Success)
                    .Select(m => (Attr: m.Groups[1].Value, Pattern: new Regex("^" + string.Join(".*", ((string)q[m.Value]).Split('%').Select(Regex.Escape)) + "$", RegexOptions.IgnoreCase))).ToArray();
                var since = q["filter[date_modified][GT]"].Count > 0 ? DateTime.Parse(q["filter[date_modified][GT]"]) : DateTime.MinValue;
                bool Like(JsonNode r, (string Attr, Regex Pattern) l) => l.Pattern.IsMatch((string)r["attributes"][l.Attr] ?? "\u0001");
                var records = Records(data, module).Where(r => DateTime.Parse((string)r["attributes"]["date_modified"]) > since
                    && (likes.Length == 0 || (q["filter[operator]"] == "or" ? likes.Any(l => Like(r, l)) : likes.All(l => Like(r, l))))).ToArray();
                var size = int.TryParse(q["page[size]"], out var s) ? s : 20;
                var page = int.TryParse(q["page[number]"], out var n) ? n : 1;
                var pages = (records.Length + size - 1) / size;
                var links = new JsonObject();
                if (page < pages)
                    links["next"] = "V8/module/" + module + Regex.Replace(http.QueryString.Value, @"page(\[|%5B)number(\]|%5D)=\d+", "page%5Bnumber%5D=" + (page + 1));
                return Results.Json(new JsonObject
                {
                    ["meta"] = new JsonObject { ["total-pages"] = pages },
                    ["data"] = new JsonArray(records.Skip((page - 1) * size).Take(size).Select(r => r.DeepClone()).ToArray()),
                    ["links"] = links,
                });
            });

            api.MapGet("/module/{module}/{id}", (string module, string id) =>
                Records(data, module).FirstOrDefault(r => (string)r["id"] == id) is JsonNode r
                    ? Results.Json(new JsonObject { ["data"] = r.DeepClone() })
                    : Error(400, "Bad Request", $"The Bean with id {id} does not exist in module {module}."));

            api.MapPost("/module", (JsonObject body) =>
            {
                var record = body["data"].DeepClone().AsObject();
                var module = (string)record["type"];
                record["id"] = Guid.NewGuid().ToString();
                record["attributes"] ??= new JsonObject();
                record["attributes"]["date_modified"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
                if (data["records"][module] == null)
                    data["records"][module] = new JsonArray();
                data["records"][module].AsArray().Add(record);
                return Results.Json(new JsonObject { ["data"] = record.DeepClone() }, statusCode: 201);
            });
        }

        private static IEnumerable<JsonNode> Records(JsonObject data, string module) =>
            (data["records"][module] as JsonArray ?? new JsonArray()).ToArray();

        private static IResult Error(int status, string title, string detail) =>
            Results.Json(new JsonObject { ["errors"] = new JsonObject { ["status"] = status, ["title"] = title, ["detail"] = detail } }, statusCode: status);
    }
}
