// Stands in for the Gripp API v3 (POST https://api.gripp.com/public/api3.php, Bearer API token) that CrmAddin.Gripp
// calls: a JSON-RPC batch [{method:"{entity}.get"|"{entity}.create", params, id}] answered in order. get takes
// [filters, {paging:{firstresult,maxresults}, orderings}] with equals/notequals/like (% wildcards)/in/greater(equals)/
// less(equals)/isnull/isnotnull on "{entity}.{path}" (a linked record matches by its id) -> {count, rows, next_start,
// more_items_in_collection}; create stores the fields (company/contact ids become linked records) -> {success, recordid}.
// Tokens and records (companies, contacts, employees, timeline entries, offers...) come from stubs/data/gripp.json.
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class Gripp
    {
        public const string Host = "api.gripp.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "gripp.json"))).AsObject();
            var sync = new object();
            app.MapPost("/public/api3.php", async (HttpRequest request) =>
            {
                var calls = (await JsonNode.ParseAsync(request.Body)).AsArray();
                var authorized = data["tokens"].AsArray().Any(t => request.Headers.Authorization == "Bearer " + (string)t);
                var answers = new JsonArray();
                lock (sync)
                {
                    foreach (var call in calls)
                    {
                        var answer = new JsonObject { ["id"] = call["id"]?.DeepClone(), ["thread"] = Guid.NewGuid().ToString("N") };
                        var method = ((string)call["method"]).Split('.');
                        var store = (data["records"][method[0]] ??= new JsonArray()).AsArray();
                        if (!authorized)
                        {
                            answer["error"] = "API token is invalid";
                            answer["error_code"] = 4;
                        }
                        else if (method[1] == "get")
                            answer["result"] = Get(store, method[0], call["params"].AsArray());
                        else if (method[1] == "create")
                            answer["result"] = Create(data, store, method[0], call["params"][0].AsObject());
                        else
                        {
                            answer["error"] = $"Method {call["method"]} does not exist";
                            answer["error_code"] = 1;
                        }
                        answers.Add(answer);
                    }
                }
                return Results.Json(answers);
            }).RequireHost(Host);
        }

        private static JsonObject Get(JsonArray store, string entity, JsonArray args)
        {
            var filters = args.Count > 0 && args[0] is JsonArray f ? f : new JsonArray();
            var paging = args.Count > 1 ? args[1]?["paging"] : null;
            var first = (int?)paging?["firstresult"] ?? 0;
            var max = (int?)paging?["maxresults"] ?? 10;
            var found = store.Where(r => filters.All(x => Matches(r, entity, x))).OrderBy(r => (int)r["id"]).ToArray();
            var rows = found.Skip(first).Take(max).ToArray();
            return new JsonObject
            {
                ["count"] = found.Length,
                ["rows"] = new JsonArray(rows.Select(r => r.DeepClone()).ToArray()),
                ["next_start"] = first + rows.Length,
                ["more_items_in_collection"] = first + rows.Length < found.Length
            };
        }

        private static JsonObject Create(JsonObject data, JsonArray store, string entity, JsonObject fields)
        {
            var record = fields.DeepClone().AsObject();
            var id = data["records"].AsObject().SelectMany(e => e.Value.AsArray()).Select(r => (int)r["id"]).DefaultIfEmpty(0).Max() + 1;
            record["id"] = id;
            foreach (var link in new[] { "company", "contact", "employee" })
            {
                if (record[link] is JsonValue v && int.TryParse(v.ToString(), out var linkId))
                {
                    var linked = data["records"][link]?.AsArray().FirstOrDefault(r => (int)r["id"] == linkId);
                    record[link] = linked == null ? null : new JsonObject { ["id"] = linkId, ["searchname"] = (string)linked["companyname"] ?? ((string)linked["firstname"] + " " + (string)linked["lastname"]).Trim() };
                }
            }
            if (entity == "company" && record["relationtype"] is JsonValue type)
                record["relationtype"] = new JsonObject { ["id"] = type.ToString() == "COMPANY" ? 1 : 2, ["searchname"] = type.ToString() };
            record["active"] = true;
            record["createdon"] = new JsonObject { ["date"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.000000"), ["timezone_type"] = 3, ["timezone"] = "UTC" };
            if (entity == "timelineentry")
                record["date"] = record["createdon"].DeepClone();
            store.Add(record);
            return new JsonObject { ["success"] = true, ["recordid"] = id };
        }

        private static bool Matches(JsonNode record, string entity, JsonNode filter)
        {
            var path = ((string)filter["field"]).StartsWith(entity + ".") ? ((string)filter["field"]).Substring(entity.Length + 1) : (string)filter["field"];
            JsonNode value = record;
            foreach (var part in path.Split('.'))
                value = value is JsonObject o ? o[part] : null;
            if (value is JsonObject linked)
                value = linked["id"];
            var text = value == null ? null : value.GetValueKind() == JsonValueKind.String ? (string)value : value.ToJsonString();
            var wanted = filter["value"];
            var want = wanted == null ? null : wanted.GetValueKind() == JsonValueKind.String ? (string)wanted : wanted.ToJsonString();
            switch ((string)filter["operator"])
            {
                case "isnull": return text == null;
                case "isnotnull": return text != null;
                case "equals": return text == want;
                case "notequals": return text != want;
                case "in": return wanted.AsArray().Any(w => w.ToJsonString().Trim('"') == text);
                case "notin": return !wanted.AsArray().Any(w => w.ToJsonString().Trim('"') == text);
                case "like":
                    return text != null && Regex.IsMatch(text, "^" + string.Join(".*", want.Split('%').Select(Regex.Escape)) + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            }
            if (text == null || !decimal.TryParse(text, out var a) || !decimal.TryParse(want, out var b))
                return false;
            return (string)filter["operator"] switch { "greater" => a > b, "greaterequals" => a >= b, "less" => a < b, "lessequals" => a <= b, _ => false };
        }
    }
}
