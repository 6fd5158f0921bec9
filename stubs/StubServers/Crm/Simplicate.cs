// Stands in for the Simplicate API v2 (https://<company>.simplicate.nl/api/v2/, headers Authentication-Key and
// Authentication-Secret) that CrmAddin.Simplicate calls: GET {module}/{resource} lists a store with offset, limit,
// select (top-level properties), sort and q[path]=value / q[or][path]=value / q[path][ge]=value filters ("*" wildcards;
// conditions joined left to right, q[or] with OR) -> {data, metadata:{count}}; GET {module}/{resource}/{id} -> {data};
// POST {module}/{resource} stores the record (new relations are active) -> {data:{id}}. Keys and records come from stubs/data/simplicate.json.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class Simplicate
    {
        public const string Host = "acme.simplicate.nl";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "simplicate.json"))).AsObject();
            var sync = new object();
            app.MapGet("/api/v2/{module}/{resource}", (HttpRequest request, string module, string resource) =>
            {
                if (!Authorized(data, request))
                    return Refused();
                var query = Query(request);
                var select = query.Where(q => q.Key == "select").Select(q => q.Value.Split(',')).FirstOrDefault();
                var sort = query.FirstOrDefault(q => q.Key == "sort").Value ?? "id";
                var offset = int.Parse(query.FirstOrDefault(q => q.Key == "offset").Value ?? "0");
                var limit = int.Parse(query.FirstOrDefault(q => q.Key == "limit").Value ?? "100");
                lock (sync)
                {
                    var found = Store(data, module, resource).Where(r => Matches(r, query)).OrderBy(r => Values(r, sort).FirstOrDefault(), StringComparer.Ordinal).ToArray();
                    return Results.Json(new JsonObject
                    {
                        ["data"] = new JsonArray(found.Skip(offset).Take(limit).Select(r => Project(r, select)).ToArray()),
                        ["metadata"] = new JsonObject { ["count"] = found.Length }
                    });
                }
            }).RequireHost(Host);
            app.MapGet("/api/v2/{module}/{resource}/{id}", (HttpRequest request, string module, string resource, string id) =>
            {
                if (!Authorized(data, request))
                    return Refused();
                var select = Query(request).Where(q => q.Key == "select").Select(q => q.Value.Split(',')).FirstOrDefault();
                lock (sync)
                {
                    var record = Store(data, module, resource).FirstOrDefault(r => (string)r["id"] == id);
                    return record == null ? Results.Json(new JsonObject { ["errors"] = new JsonArray(new JsonObject { ["message"] = "Not found" }) }, statusCode: 404)
                        : Results.Json(new JsonObject { ["data"] = Project(record, select) });
                }
            }).RequireHost(Host);
            app.MapPost("/api/v2/{module}/{resource}", async (HttpRequest request, string module, string resource) =>
            {
                if (!Authorized(data, request))
                    return Refused();
                var record = (await JsonNode.ParseAsync(request.Body)).AsObject();
                lock (sync)
                {
                    var id = resource + ":" + Guid.NewGuid().ToString("N").Substring(0, 12);
                    var now = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
                    record["id"] = id;
                    record["created_at"] = now;
                    record["updated_at"] = now;
                    record["simplicate_url"] = $"https://{Host}/{module}/{resource}/{id}";
                    if (module == "crm")
                        record["is_active"] ??= "1";
                    if (record["linked_as_contact_to_organization"] is JsonArray links)
                        foreach (var link in links.OfType<JsonObject>())
                            link["name"] = (string)Store(data, "crm", "organization").FirstOrDefault(o => (string)o["id"] == (string)link["organization_id"])?["name"];
                    Store(data, module, resource).Add(record);
                    return Results.Json(new JsonObject { ["data"] = new JsonObject { ["id"] = id } });
                }
            }).RequireHost(Host);
        }

        private static bool Authorized(JsonObject data, HttpRequest request) =>
            data["keys"].AsArray().Any(k => (string)k["key"] == request.Headers["Authentication-Key"] && (string)k["secret"] == request.Headers["Authentication-Secret"]);

        private static IResult Refused() =>
            Results.Json(new JsonObject { ["errors"] = new JsonArray(new JsonObject { ["message"] = "Invalid authentication key or secret" }) }, statusCode: 401);

        private static JsonArray Store(JsonObject data, string module, string resource) =>
            (data["records"][module + "/" + resource] ??= new JsonArray()).AsArray();

        // The query in the order it was sent, which the q[or] conditions depend on.
        private static List<KeyValuePair<string, string>> Query(HttpRequest request) =>
            (request.QueryString.Value ?? "").TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split('=', 2)).Select(p => new KeyValuePair<string, string>(Decode(p[0]), p.Length > 1 ? Decode(p[1]) : ""))
                .ToList();

        private static string Decode(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

        private static bool Matches(JsonNode record, List<KeyValuePair<string, string>> query)
        {
            bool? result = null;
            foreach (var q in query)
            {
                var m = Regex.Match(q.Key, @"^q\[(or\]\[)?(.*?)\](?:\[(ge|le)\])?$");
                if (!m.Success)
                    continue;
                var values = Values(record, m.Groups[2].Value).ToList();
                var pattern = "^" + string.Join(".*", q.Value.Split('*').Select(Regex.Escape)) + "$";
                var hit = m.Groups[3].Value switch
                {
                    "ge" => values.Any(v => string.CompareOrdinal(v, q.Value) >= 0),
                    "le" => values.Any(v => string.CompareOrdinal(v, q.Value) <= 0),
                    _ => values.Any(v => Regex.IsMatch(v, pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline))
                };
                result = result == null ? hit : m.Groups[1].Success ? result.Value || hit : result.Value && hit;
            }
            return result ?? true;
        }

        // The values a field key names: a path (a.b, a[0]; a path through an array gives one value per item), or several
        // paths in a pattern such as "last_name, first_name".
        private static IEnumerable<string> Values(JsonNode record, string key)
        {
            var paths = Regex.Matches(key, @"[A-Za-z_]\w*(?:\.[A-Za-z_]\w*|\[\d+\])*");
            if (paths.Count == 1 && paths[0].Value == key)
                return Walk(record, key);
            var text = Regex.Replace(key.Replace("{", "").Replace("}", ""), @"[A-Za-z_]\w*(?:\.[A-Za-z_]\w*|\[\d+\])*", p => Walk(record, p.Value).FirstOrDefault() ?? "");
            return new[] { text };
        }

        private static IEnumerable<string> Walk(JsonNode node, string path)
        {
            IEnumerable<JsonNode> nodes = new[] { node };
            foreach (Match part in Regex.Matches(path, @"[A-Za-z_]\w*|\[\d+\]"))
            {
                nodes = part.Value.StartsWith("[")
                    ? nodes.Select(n => n is JsonArray a && int.Parse(part.Value.Trim('[', ']')) < a.Count ? a[int.Parse(part.Value.Trim('[', ']'))] : null)
                    : nodes.SelectMany(n => n is JsonArray a ? a.Select(i => i?[part.Value]) : new[] { n is JsonObject o ? o[part.Value] : null });
                nodes = nodes.Where(n => n != null).ToList();
            }
            return nodes.Where(n => n is JsonValue).Select(n => n.ToString());
        }

        private static JsonNode Project(JsonNode record, string[] select)
        {
            var copy = record.DeepClone().AsObject();
            if (select == null)
                return copy;
            var keep = select.SelectMany(s => Regex.Matches(s, @"(?<![.\w])[A-Za-z_]\w*").Select(m => m.Value)).Append("id").ToHashSet();
            foreach (var name in copy.Select(p => p.Key).Where(k => !keep.Contains(k)).ToList())
                copy.Remove(name);
            return copy;
        }
    }
}
