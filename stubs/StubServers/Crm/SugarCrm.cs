// Stands in for a SugarCRM site's REST API v11 (CrmAddin.SugarCrm) at acme.sugarondemand.com: POST
// /rest/v11/oauth2/token (password and refresh_token grants, client "sugar"), GET ping, me (the user, its module list
// and ACLs), metadata?module_filter= (the modules' fields), lang/{language}, GET /{module} (filter= as Sugar's filter
// JSON: an AND of objects, $or/$and, $contains as LIKE with % wildcards, $dateBetween, equality; fields=, offset=,
// max_num=, order_by=id:ASC; next_offset -1 on the last page), POST /{module} (a new record; a fullname field is made
// from its parts) and POST /{module}/{id}/link/{link}/{relatedId}. Bearer tokens must be ones it issued; the site's
// users, modules and records come from stubs/data/sugarcrm.json.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class SugarCrm
    {
        public const string Host = "acme.sugarondemand.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "sugarcrm.json"))).AsObject();
            var records = data["records"].AsObject();
            var access = new Dictionary<string, string>();
            var refresh = new Dictionary<string, string>();
            var gate = new object();

            app.MapPost("/rest/v11/oauth2/token", async (HttpRequest http) =>
            {
                var form = await http.ReadFormAsync();
                lock (gate)
                {
                    var user = (string)form["grant_type"] == "refresh_token"
                        ? refresh.GetValueOrDefault((string)form["refresh_token"] ?? "")
                        : data["users"].AsArray().Where(u => (string)u["user_name"] == form["username"] && (string)u["password"] == form["password"]).Select(u => (string)u["id"]).FirstOrDefault();
                    if (form["client_id"] != "sugar" || user == null)
                        return Results.Json(new JsonObject { ["error"] = "need_login", ["error_message"] = "You must specify a valid username and password." }, statusCode: 401);
                    var token = Guid.NewGuid().ToString();
                    var renew = Guid.NewGuid().ToString();
                    access[token] = user;
                    refresh[renew] = user;
                    return Results.Json(new JsonObject { ["access_token"] = token, ["expires_in"] = 3600, ["token_type"] = "bearer", ["scope"] = null, ["refresh_token"] = renew, ["refresh_expires_in"] = 1209600 });
                }
            }).RequireHost(Host);

            var api = app.MapGroup("/rest/v11").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
            {
                lock (gate)
                    ctx.HttpContext.Items["user"] = access.GetValueOrDefault(((string)ctx.HttpContext.Request.Headers.Authorization ?? "").Replace("Bearer ", ""));
                return ctx.HttpContext.Items["user"] != null
                    ? await next(ctx)
                    : Results.Json(new JsonObject { ["error"] = "invalid_grant", ["error_message"] = "The access token provided is invalid." }, statusCode: 401);
            });

            api.MapGet("/ping", () => Results.Json("pong"));

            api.MapGet("/me", (HttpContext ctx) =>
            {
                var user = data["users"].AsArray().Single(u => (string)u["id"] == (string)ctx.Items["user"]).DeepClone().AsObject();
                user.Remove("password");
                user["module_list"] = data["module_list"].DeepClone();
                user["acl"] = data["acl"].DeepClone();
                return Results.Json(new JsonObject { ["current_user"] = user });
            });

            api.MapGet("/metadata", (string module_filter) =>
            {
                var modules = new JsonObject();
                foreach (var name in module_filter.Split(',').Where(n => data["metadata"][n] != null))
                    modules[name] = data["metadata"][name].DeepClone();
                return Results.Json(new JsonObject { ["modules"] = modules });
            });

            api.MapGet("/lang/{language}", (string language) =>
                data["lang"][language] is JsonNode strings ? Results.Json(strings.DeepClone()) : Results.NotFound());

            api.MapGet("/{module}", (string module, string filter, string fields, int? offset, int? max_num) =>
            {
                var filters = JsonNode.Parse(string.IsNullOrEmpty(filter) ? "[]" : filter).AsArray();
                var wanted = (fields ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Append("id").ToHashSet();
                var start = offset ?? 0;
                var size = max_num ?? 20;
                lock (gate)
                {
                    var found = Records(records, module).Where(r => filters.All(f => Matches(r.AsObject(), f.AsObject()))).OrderBy(r => (string)r["id"], StringComparer.Ordinal).ToArray();
                    var page = found.Skip(start).Take(size).Select(r => new JsonObject(r.AsObject().Where(p => fields == null || wanted.Contains(p.Key)).Select(p => KeyValuePair.Create(p.Key, p.Value?.DeepClone()))));
                    return Results.Json(new JsonObject { ["next_offset"] = start + size < found.Length ? start + size : -1, ["records"] = new JsonArray(page.ToArray()) });
                }
            });

            api.MapPost("/{module}", async (string module, HttpRequest http) =>
            {
                var record = (await JsonNode.ParseAsync(http.Body)).AsObject();
                lock (gate)
                {
                    record["id"] = Guid.NewGuid().ToString();
                    record["deleted"] = false;
                    var fullName = data["metadata"][module]?["fields"]?.AsObject().Select(f => f.Value).FirstOrDefault(f => (string)f["type"] == "fullname");
                    if (fullName != null)
                        record[(string)fullName["name"]] = string.Join(" ", fullName["fields"].AsArray().Select(p => (string)record[(string)p]).Where(p => !string.IsNullOrEmpty(p)));
                    if (records[module] == null)
                        records[module] = new JsonArray();
                    records[module].AsArray().Add(record);
                    return Results.Json(record.DeepClone());
                }
            });

            api.MapPost("/{module}/{id}/link/{link}/{relatedId}", (string module, string id, string link, string relatedId) =>
            {
                lock (gate)
                {
                    var record = Records(records, module).FirstOrDefault(r => (string)r["id"] == id);
                    var related = records.Select(m => m.Value.AsArray()).SelectMany(m => m).FirstOrDefault(r => (string)r["id"] == relatedId);
                    if (record == null || related == null)
                        return Results.Json(new JsonObject { ["error"] = "not_found", ["error_message"] = "Could not find record: " + (record == null ? id : relatedId) }, statusCode: 404);
                    var links = (record["_links"] ??= new JsonObject()).AsObject();
                    ((links[link] ??= new JsonArray()).AsArray()).Add(relatedId);
                    return Results.Json(new JsonObject { ["record"] = record.DeepClone(), ["related_record"] = related.DeepClone() });
                }
            });
        }

        private static IEnumerable<JsonNode> Records(JsonObject records, string module) => (records[module] as JsonArray ?? new JsonArray()).ToArray();

        // One filter object: each of its properties must hold.
        private static bool Matches(JsonObject record, JsonObject filter) => filter.All(p => p.Key switch
        {
            "$or" => p.Value.AsArray().Any(f => Matches(record, f.AsObject())),
            "$and" => p.Value.AsArray().All(f => Matches(record, f.AsObject())),
            _ => Holds(record[p.Key], p.Value),
        });

        private static bool Holds(JsonNode value, JsonNode test)
        {
            if (test is JsonObject op && op.Count == 1 && op.First().Key.StartsWith('$'))
            {
                var (name, arg) = (op.First().Key, op.First().Value);
                switch (name)
                {
                    case "$contains":
                        var like = new Regex(string.Join(".*", ((string)arg).Split('%').Select(Regex.Escape)), RegexOptions.IgnoreCase);
                        return Texts(value).Any(like.IsMatch);
                    case "$dateBetween":
                        return DateTimeOffset.TryParse((string)value, out var d) && d >= DateTimeOffset.Parse((string)arg[0]) && d <= DateTimeOffset.Parse((string)arg[1]);
                    case "$equals":
                        return Texts(value).Contains((string)arg);
                    default:
                        throw new BadHttpRequestException("Unknown operator " + name);
                }
            }
            // A collection (such as an email's participants) matches when one of its items has what one test item names.
            if (test is JsonArray items)
                return value is JsonArray have && have.Any(h => items.Any(t => t.AsObject().All(p => (string)h[p.Key] == (string)p.Value)));
            return Texts(value).Contains((string)test);
        }

        // A field's text; an email field is the list of its addresses.
        private static IEnumerable<string> Texts(JsonNode value) => value is JsonArray a ? a.Select(e => (string)e["email_address"]) : new[] { value?.ToString() ?? "" };
    }
}
