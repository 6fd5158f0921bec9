// Stands in for ConnectWise Manage's REST API (https://api-na.myconnectwise.net/v4_6_release/apis/3.0/, Basic
// "company+publickey:privatekey" with a clientId header) that CrmAddin.ConnectWise calls: system/members,
// sales/activities/types and /statuses, company/contacts and company/companies (?conditions= and ?childConditions= in the
// API's query language: field like "a%b" or field="x" or nested/id=5, joined by and/or; page/pageSize), a contact or company
// by id, POST sales/activities, and the related lists (service/tickets, project/projects, sales/opportunities,
// sales/activities by conditions; a contact's or company's notes and a company's sites). Store: stubs/data/connectwise.json.
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class ConnectWise
    {
        public const string Host = "api-na.myconnectwise.net";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "connectwise.json"))).AsObject();
            var login = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes((string)data["login"]));
            var api = app.MapGroup("/v4_6_release/apis/3.0").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
                ctx.HttpContext.Request.Headers.Authorization == login && ctx.HttpContext.Request.Headers.ContainsKey("clientId") ? await next(ctx)
                    : Results.Json(new JsonObject { ["code"] = "Unauthorized", ["message"] = "Password or public key incorrect" }, statusCode: 401));

            // Every list in the store is served at its path, filtered and paged as the API does.
            IResult List(string key, HttpRequest request)
            {
                var q = request.Query;
                var found = (data[key]?.AsArray() ?? new JsonArray()).Where(r => Conditions(r, q["conditions"]) && Conditions(r, q["childConditions"])).ToArray();
                var size = int.TryParse(q["pageSize"], out var s) && s > 0 ? s : 25;
                var page = int.TryParse(q["page"], out var p) ? Math.Max(p, 1) : 1;
                return Results.Json(new JsonArray(found.Skip((page - 1) * size).Take(size).Select(r => r.DeepClone()).ToArray()));
            }
            foreach (var path in new[] { "system/members", "sales/activities/types", "sales/activities/statuses", "company/contacts", "company/companies", "service/tickets", "project/projects", "sales/opportunities", "sales/activities" })
                api.MapGet("/" + path, (HttpRequest request) => List(path, request));
            foreach (var kind in new[] { "contacts", "companies" })
            {
                api.MapGet($"/company/{kind}/{{id:int}}", (int id) =>
                    data["company/" + kind].AsArray().FirstOrDefault(r => (int)r["id"] == id) is JsonNode r ? Results.Json(r.DeepClone())
                        : Results.Json(new JsonObject { ["code"] = "NotFound", ["message"] = "Not found" }, statusCode: 404));
                api.MapGet($"/company/{kind}/{{id:int}}/{{list}}", (int id, string list) =>
                    Results.Json(new JsonArray((data[$"company/{kind}/{list}"]?.AsArray() ?? new JsonArray()).Where(n => (int)n["parentId"] == id).Select(n => n.DeepClone()).ToArray())));
            }
            api.MapPost("/sales/activities", async (HttpRequest request) =>
            {
                var activity = (await JsonNode.ParseAsync(request.Body)).AsObject();
                var id = (int)data["nextId"];
                data["nextId"] = id + 1;
                activity["id"] = id;
                data["sales/activities"].AsArray().Add(activity);
                return Results.Json(activity.DeepClone(), statusCode: 201);
            });
        }

        // Terms joined by "or" (any) of terms joined by "and" (all); a path like communicationItems/value looks into each item.
        private static bool Conditions(JsonNode record, string conditions) =>
            string.IsNullOrEmpty(conditions) || Regex.Split(conditions, " or ", RegexOptions.IgnoreCase).Any(any => Regex.Split(any, " and ", RegexOptions.IgnoreCase).All(term =>
            {
                var m = Regex.Match(term.Trim(), "^([\\w/]+)\\s*(like|=)\\s*\"?([^\"]*)\"?$", RegexOptions.IgnoreCase);
                if (!m.Success)
                    return false;
                var wanted = m.Groups[2].Value.ToLowerInvariant() == "like"
                    ? new Regex("^" + Regex.Escape(m.Groups[3].Value).Replace("%", ".*") + "$", RegexOptions.IgnoreCase)
                    : new Regex("^" + Regex.Escape(m.Groups[3].Value) + "$", RegexOptions.IgnoreCase);
                return Values(record, m.Groups[1].Value.Split('/')).Any(v => wanted.IsMatch(v));
            }));

        private static IEnumerable<string> Values(JsonNode node, IEnumerable<string> path)
        {
            if (node == null)
                return Enumerable.Empty<string>();
            if (node is JsonArray array)
                return array.SelectMany(n => Values(n, path));
            if (!path.Any())
                return new[] { node.GetValueKind() == JsonValueKind.String ? (string)node : node.ToJsonString() };
            return node is JsonObject o ? Values(o[path.First()], path.Skip(1)) : Enumerable.Empty<string>();
        }
    }
}
