// Stands in for the Zendesk Sell API v2 (https://api.getbase.com/v2/, Bearer access token) that CrmAddin.Zendesk
// (ZendeskSellAddin) calls: {contact|lead}/custom_fields, contacts and leads filtered by the query's fields (name,
// first_name, last_name, organization_name, email, phone, mobile, address[...], is_organization, ids; all must match,
// or any with inclusive=false), paged by page/per_page with a next_page link, {contacts|leads}/{id}, and POST contacts,
// leads and calls ({ data }). The store comes from stubs/data/zendesksell.json; new records are added to it.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class ZendeskSell
    {
        public const string Host = "api.getbase.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "zendesksell.json"))).AsObject();
            var api = app.MapGroup("/v2").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
                ctx.HttpContext.Request.Headers.Authorization == "Bearer " + (string)data["accessToken"] ? await next(ctx)
                    : Results.Json(new JsonObject { ["errors"] = new JsonArray(new JsonObject { ["error"] = new JsonObject { ["code"] = "unauthorized", ["message"] = "The access token is invalid" } }) }, statusCode: 401));

            api.MapGet("/{kind}/custom_fields", (string kind) => Results.Json(new JsonObject
            {
                ["items"] = new JsonArray((data["customFields"][kind]?.AsArray() ?? new JsonArray()).Select(f => (JsonNode)new JsonObject { ["data"] = f.DeepClone() }).ToArray())
            }));
            api.MapGet("/{resource:regex(^(contacts|leads)$)}", (string resource, HttpRequest request) =>
            {
                var q = request.Query;
                var filters = q.Keys.Where(k => k is not ("page" or "per_page" or "sort_by" or "inclusive")).Select(k => (k, (string)q[k])).ToArray();
                var any = q["inclusive"] == "false";
                var found = data[resource].AsArray().Where(r => filters.Length == 0 || (any ? filters.Any(f => Matches(r, f.Item1, f.Item2)) : filters.All(f => Matches(r, f.Item1, f.Item2))))
                    .OrderBy(r => (long)r["id"]).ToArray();
                var page = int.TryParse(q["page"], out var p) ? Math.Max(p, 1) : 1;
                var size = int.TryParse(q["per_page"], out var s) ? Math.Max(s, 1) : 25;
                var rows = found.Skip((page - 1) * size).Take(size).Select(r => (JsonNode)new JsonObject { ["data"] = r.DeepClone(), ["meta"] = new JsonObject { ["type"] = resource.TrimEnd('s') } }).ToArray();
                var next = page * size < found.Length ? $"https://{Host}/v2/{resource}?{string.Join("&", q.Where(k => k.Key != "page").Select(k => k.Key + "=" + Uri.EscapeDataString(k.Value)))}&page={page + 1}" : null;
                return Results.Json(new JsonObject { ["items"] = new JsonArray(rows), ["meta"] = new JsonObject { ["count"] = rows.Length, ["links"] = new JsonObject { ["next_page"] = next } } });
            });
            api.MapGet("/{resource:regex(^(contacts|leads)$)}/{id:long}", (string resource, long id) =>
                data[resource].AsArray().FirstOrDefault(r => (long)r["id"] == id) is JsonNode r ? Results.Json(new JsonObject { ["data"] = r.DeepClone() })
                    : Results.Json(new JsonObject { ["errors"] = new JsonArray(new JsonObject { ["error"] = new JsonObject { ["code"] = "not_found", ["message"] = "Resource not found" } }) }, statusCode: 404));
            api.MapPost("/{resource:regex(^(contacts|leads|calls)$)}", async (string resource, HttpRequest request) =>
            {
                var record = (await JsonNode.ParseAsync(request.Body))["data"].DeepClone().AsObject();
                var id = (long)data["nextId"];
                data["nextId"] = id + 1;
                record["id"] = id;
                if (resource == "contacts")
                {
                    record["is_organization"] ??= false;
                    if (!(bool)record["is_organization"])
                        record["name"] = ((string)record["first_name"] + " " + (string)record["last_name"]).Trim();
                }
                ((data[resource] ??= new JsonArray()).AsArray()).Add(record);
                return Results.Json(new JsonObject { ["data"] = record.DeepClone() });
            });
        }

        // Text fields match when they contain the value; phone and mobile when the digits are the same; ids by list.
        private static bool Matches(JsonNode record, string key, string value)
        {
            if (key == "ids")
                return value.Split(',').Contains(record["id"].ToString());
            var node = key.StartsWith("address[") ? record["address"]?[key.Substring(8).TrimEnd(']')] : record[key];
            if (node == null || node.GetValueKind() is JsonValueKind.Null)
                return false;
            if (node.GetValueKind() is JsonValueKind.True or JsonValueKind.False)
                return node.ToString().Equals(value, StringComparison.OrdinalIgnoreCase);
            var have = node.ToString();
            if (key is "phone" or "mobile")
                return Digits(have).Length > 0 && Digits(have) == Digits(value);
            return have.Contains(value, StringComparison.OrdinalIgnoreCase);
        }

        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());
    }
}
