// Stands in for a Bitrix24 portal (CrmAddin.Bitrix24) at acme.bitrix24.example: GET /oauth/token/ issues tokens for
// the app (client id with its secret as a query value or Basic header) against a known refresh token or one it issued;
// with such a bearer token the REST methods under /rest/: crm.contact.list and crm.company.list (paged by start/next),
// crm.contact.add, crm.company.add, crm.activity.add, and the owner's related lists (crm.activity.list, crm.deal.list ...
// filtered by filter[OWNER_ID]/filter[OWNER_TYPE_ID]). Contacts, companies and activities come from stubs/data/bitrix24.json.
using System.Text;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Bitrix24
    {
        public const string Host = "acme.bitrix24.example";
        private const int PageSize = 2;

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "bitrix24.json"))).AsObject();
            var accessTokens = new HashSet<string>();
            var refreshTokens = new HashSet<string>(data["refreshTokens"].AsArray().Select(t => (string)t));
            var lists = new Dictionary<string, JsonArray> { ["contact"] = data["contacts"].AsArray(), ["company"] = data["companies"].AsArray(), ["activity"] = data["activities"].AsArray() };
            var gate = new object();
            var next = 1000;
            IResult Error(int status, string error, string description) => Results.Json(new JsonObject { ["error"] = error, ["error_description"] = description }, statusCode: status);

            app.MapGet("/oauth/token/", (HttpRequest request) =>
            {
                var q = request.Query;
                var basic = request.Headers.Authorization.ToString();
                var pair = basic.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(basic[6..])).Split(':', 2) : new[] { (string)q["client_id"], (string)q["client_secret"] };
                if (pair.Length != 2 || pair[0] != (string)data["clientId"] || pair[1] != (string)data["clientSecret"])
                    return Error(401, "invalid_client", "Invalid client credentials");
                lock (gate)
                {
                    if (q["grant_type"] != "refresh_token" || !refreshTokens.Contains((string)q["refresh_token"]))
                        return Error(400, "invalid_grant", "Invalid refresh token");
                    var access = "b24-at-" + Guid.NewGuid().ToString("N");
                    var refresh = "b24-rt-" + Guid.NewGuid().ToString("N");
                    accessTokens.Add(access);
                    refreshTokens.Add(refresh);
                    return Results.Json(new JsonObject { ["access_token"] = access, ["refresh_token"] = refresh, ["expires_in"] = 3600, ["scope"] = "crm" });
                }
            }).RequireHost(Host);

            var rest = app.MapGroup("/rest").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
            {
                var auth = ctx.HttpContext.Request.Headers.Authorization.ToString();
                bool ok;
                lock (gate)
                    ok = auth.StartsWith("Bearer ") && accessTokens.Contains(auth[7..]);
                return ok ? await next(ctx) : Error(401, "expired_token", "The access token provided has expired.");
            });

            // crm.<entity>.list: an owner's related items when filtered by owner, otherwise the whole list; pages of PageSize.
            rest.MapGet("/crm.{entity}.list", (string entity, HttpRequest request) =>
            {
                var q = request.Query;
                var start = int.TryParse(q["start"], out var s) ? s : 0;
                lock (gate)
                {
                    IEnumerable<JsonNode> items = lists.TryGetValue(entity, out var list) ? list : new JsonArray();
                    if (q.ContainsKey("filter[OWNER_ID]"))
                        items = items.Where(i => (string)i["OWNER_ID"] == q["filter[OWNER_ID]"] && (string)i["OWNER_TYPE_ID"] == q["filter[OWNER_TYPE_ID]"]);
                    var all = items.ToList();
                    var result = new JsonObject { ["result"] = new JsonArray(all.Skip(start).Take(PageSize).Select(i => i.DeepClone()).ToArray()), ["total"] = all.Count };
                    if (start + PageSize < all.Count)
                        result["next"] = start + PageSize;
                    return Results.Json(result);
                }
            });
            rest.MapPost("/crm.{entity}.add", (string entity, JsonObject body) =>
            {
                var fields = body["fields"]?.AsObject();
                lock (gate)
                {
                    if (fields == null || !lists.TryGetValue(entity, out var list))
                        return Error(400, "ERROR_ARGUMENT", "Parameter 'fields' must be array.");
                    if (entity == "activity" && !lists[fields["OWNER_TYPE_ID"]?.ToString() == "4" ? "company" : "contact"].Any(o => (string)o["ID"] == fields["OWNER_ID"]?.ToString()))
                        return Error(400, "ERROR_CORE", "Owner not found.");
                    var item = fields.DeepClone().AsObject();
                    item["ID"] = (++next).ToString();
                    item["CREATED"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss+00:00");
                    foreach (var k in new[] { "OWNER_ID", "OWNER_TYPE_ID" }.Where(k => item[k] != null))
                        item[k] = item[k].ToString();
                    list.Add(item);
                    return Results.Json(new JsonObject { ["result"] = int.Parse((string)item["ID"]) });
                }
            });
        }
    }
}
