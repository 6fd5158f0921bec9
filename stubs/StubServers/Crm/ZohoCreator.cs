// Stands in for Zoho Creator (API v2.1 at creator.zoho.com, sign-in at accounts.zoho.com) as CrmAddin.ZohoCreator
// calls it: POST /oauth/v2/token issues a bearer token against a refresh token it knows (the add-in's stored sign-in);
// for the account's application, GET forms, form/{form}/fields, report/{report}?criteria= (records filtered by the
// criteria: groups joined by && of alternatives joined by ||, each field="value" or field.contains("value")),
// report/{report}/{id}, and POST form/{form} adds a record. Store and field layout from stubs/data/zohocreator.json.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class ZohoCreator
    {
        public const string Host = "creator.zoho.com";
        public const string AccountsHost = "accounts.zoho.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "zohocreator.json"))).AsObject();
            var refreshTokens = data["refreshTokens"].AsArray().Select(t => (string)t).ToHashSet();
            var accessTokens = new HashSet<string>();
            var records = data["records"].AsArray();
            var gate = new object();
            var nextId = 3961000000012001L;

            app.MapPost("/oauth/v2/token", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                lock (gate)
                {
                    if (form["grant_type"] != "refresh_token" || !refreshTokens.Contains((string)form["refresh_token"]))
                        return Results.Json(new JsonObject { ["error"] = "invalid_code" });
                    var access = "zc-at-" + Guid.NewGuid().ToString("N");
                    accessTokens.Add(access);
                    return Results.Json(new JsonObject { ["token_type"] = "Bearer", ["expires_in"] = 3600, ["access_token"] = access, ["api_domain"] = "https://www.zohoapis.com" });
                }
            }).RequireHost(AccountsHost);

            var api = app.MapGroup($"/api/v2.1/{data["owner"]}/{data["app"]}").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
            {
                var auth = ctx.HttpContext.Request.Headers.Authorization.ToString();
                bool ok;
                lock (gate)
                    ok = auth.StartsWith("Bearer ") && accessTokens.Contains(auth[7..]);
                return ok ? await next(ctx) : Results.Json(new JsonObject { ["code"] = 1030, ["message"] = "Authorization Failure. The access token is either invalid or has expired." }, statusCode: 401);
            });

            api.MapGet("/forms", () => Json(new JsonObject { ["code"] = 3000, ["forms"] = data["forms"].DeepClone() }));
            api.MapGet("/form/{form}/fields", (string form) => Json(new JsonObject { ["code"] = 3000, ["fields"] = data["fields"].DeepClone() }));
            api.MapGet("/report/{report}", (string criteria) =>
            {
                List<JsonNode> found;
                lock (gate)
                    found = records.Where(r => string.IsNullOrEmpty(criteria) || Matches(r, criteria)).Select(r => r.DeepClone()).ToList();
                return found.Count == 0
                    ? Json(new JsonObject { ["code"] = 3100, ["message"] = "No Data Available" }, 404)
                    : Json(new JsonObject { ["code"] = 3000, ["data"] = new JsonArray(found.ToArray()) });
            });
            api.MapGet("/report/{report}/{id}", (string id) =>
            {
                lock (gate)
                    return records.FirstOrDefault(r => (string)r["ID"] == id) is JsonNode r
                        ? Json(new JsonObject { ["code"] = 3000, ["data"] = r.DeepClone() })
                        : Json(new JsonObject { ["code"] = 9290, ["message"] = "Invalid record ID" }, 400);
            });
            api.MapPost("/form/{form}", (JsonObject body) =>
            {
                var record = body["data"].AsObject();
                if (record["Name"]?["last_name"] == null)
                    return Json(new JsonObject { ["code"] = 3001, ["message"] = "Name is required" });
                lock (gate)
                {
                    record["ID"] = (nextId++).ToString();
                    record["Name"]["zc_display_value"] = $"{record["Name"]["first_name"]} {record["Name"]["last_name"]}".Trim();
                    records.Add(record.DeepClone());
                }
                return Json(new JsonObject { ["code"] = 3000, ["data"] = record.DeepClone(), ["message"] = "Data Added Successfully" });
            });
        }

        private static IResult Json(JsonNode node, int status = 200) => Results.Content(node.ToJsonString(), "application/json", null, status);

        // Every "(a||b)" group must hold for one of its alternatives.
        private static bool Matches(JsonNode record, string criteria) =>
            criteria.Split("&&").All(group => group[1..^1].Split("||").Any(term =>
            {
                var m = Regex.Match(term, "^([\\w.]+?)(?:\\.contains\\(\"(.*)\"\\)|=\"(.*)\")$");
                if (!m.Success)
                    return false;
                var node = record;
                foreach (var part in m.Groups[1].Value.Split('.'))
                    node = node?[part];
                var value = node?.GetValueKind() == System.Text.Json.JsonValueKind.String ? (string)node : null;
                return value != null && (m.Groups[2].Success
                    ? value.Contains(Regex.Unescape(m.Groups[2].Value), StringComparison.OrdinalIgnoreCase)
                    : value == Regex.Unescape(m.Groups[3].Value));
            }));
    }
}
