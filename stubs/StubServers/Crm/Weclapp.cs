// Stands in for the weclapp REST API (https://{tenant}.weclapp.com/webapp/api/v1/) that CrmAddin.Weclapp calls,
// signed in with Basic auth "*:{API token}": GET party|user?{field}-{like|ilike|eq|gt}=...&sort=&page=&pageSize=
// (filters on nested properties such as addresses.phoneNumber match any element; % is the wildcard) -> {result:[...]},
// GET {resource}/id/{id}, POST party|crmEvent (stored with a new id and dates, returned). Tokens and records come from
// stubs/data/weclapp.json; posted records are added to it. It keeps no user images: user/id/{id}/userImageThumbnail is 404.
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class Weclapp
    {
        public const string Host = "acme.weclapp.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "weclapp.json"))).AsObject();
            var sync = new object();
            var api = app.MapGroup("/webapp/api/v1").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
            {
                var auth = ctx.HttpContext.Request.Headers.Authorization.ToString();
                var login = auth.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6))) : "";
                return data["tokens"].AsArray().Any(t => login == "*:" + (string)t)
                    ? await next(ctx)
                    : Results.Json(new JsonObject { ["error"] = "Not authorized", ["status"] = 401 }, statusCode: 401);
            });

            api.MapGet("/{resource}", (string resource, HttpRequest request) =>
            {
                var skip = new[] { "properties", "page", "pageSize", "sort", "serializeNulls" };
                var filters = request.Query.Where(q => !skip.Contains(q.Key)).Select(q => (field: q.Key.Substring(0, q.Key.LastIndexOf('-')), op: q.Key.Substring(q.Key.LastIndexOf('-') + 1), value: q.Value.ToString())).ToArray();
                var page = int.TryParse(request.Query["page"], out var p) ? p : 1;
                var size = int.TryParse(request.Query["pageSize"], out var s) ? s : 100;
                lock (sync)
                {
                    var found = (data[resource]?.AsArray() ?? new JsonArray()).Where(r => filters.All(f => Values(r, f.field).Any(v => Matches(v, f.op, f.value))));
                    if (request.Query["sort"] == "lastModifiedDate")
                        found = found.OrderBy(r => (long)r["lastModifiedDate"]);
                    return Results.Json(new JsonObject { ["result"] = new JsonArray(found.Skip((page - 1) * size).Take(size).Select(r => r.DeepClone()).ToArray()) });
                }
            });
            api.MapGet("/{resource}/id/{id}", (string resource, string id) =>
            {
                lock (sync)
                {
                    var record = data[resource]?.AsArray().FirstOrDefault(r => (string)r["id"] == id);
                    return record == null ? Results.NotFound() : Results.Json(record.DeepClone());
                }
            });
            api.MapPost("/{resource}", async (string resource, HttpRequest request) =>
            {
                var record = (await JsonNode.ParseAsync(request.Body)).AsObject();
                lock (sync)
                {
                    var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    record["id"] = (data.Select(d => d.Value).OfType<JsonArray>().SelectMany(a => a).OfType<JsonObject>()
                        .Select(r => long.TryParse((string)r["id"], out var n) ? n : 0).DefaultIfEmpty(0).Max() + 1).ToString();
                    record["createdDate"] = now;
                    record["lastModifiedDate"] = now;
                    if (data[resource] is not JsonArray store)
                        data[resource] = store = new JsonArray();
                    store.Add(record);
                    return Results.Json(record.DeepClone(), statusCode: 201);
                }
            });
        }

        // The values at a dotted path; arrays on the way yield each element's value.
        private static IEnumerable<JsonNode> Values(JsonNode node, string path)
        {
            IEnumerable<JsonNode> nodes = new[] { node };
            foreach (var part in path.Split('.'))
                nodes = nodes.SelectMany(n => n is JsonArray a ? a.Select(e => e?[part]) : new[] { n?[part] }).Where(n => n != null)
                    .SelectMany(n => n is JsonArray a ? a.AsEnumerable() : new[] { n });
            return nodes;
        }

        private static bool Matches(JsonNode value, string op, string wanted)
        {
            var text = value.GetValueKind() == JsonValueKind.String ? (string)value : value.ToJsonString();
            switch (op)
            {
                case "like":
                case "ilike":
                    return Regex.IsMatch(text, "^" + string.Join(".*", wanted.Split('%').Select(Regex.Escape)) + "$", op == "ilike" ? RegexOptions.IgnoreCase : RegexOptions.None);
                case "eq": return text == wanted;
                case "ne": return text != wanted;
                case "gt": return decimal.TryParse(text, out var a) && decimal.TryParse(wanted, out var b) && a > b;
                default: return false;
            }
        }
    }
}
