// Stands in for an Act! Premium Cloud site's Web API (CrmAddin.ActCloud) at https://actcloud.example/act.web.api/:
// GET authorize (Basic user and password, the database in Act-Database-Name) issues a bearer token; with it,
// GET api/contacts and api/companies ($filter with contains/eq/ge/le joined by and/or, $skip, $top), a record's lists
// GET api/<contacts|companies>/<id>/<history|notes|groups|opportunities|...>, and POST api/contacts, api/companies and
// api/history (linked to its contact[0].id / company[0].id). Users, records and lists come from stubs/data/actcloud.json.
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class ActCloud
    {
        public const string Host = "actcloud.example";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "actcloud.json"))).AsObject();
            var records = new Dictionary<string, JsonArray> { ["contacts"] = data["contacts"].AsArray(), ["companies"] = data["companies"].AsArray() };
            var lists = data["lists"].AsArray();
            var tokens = new HashSet<string>();
            var gate = new object();

            app.MapGet("/act.web.api/authorize", (HttpRequest request) =>
            {
                var auth = request.Headers.Authorization.ToString();
                var pair = auth.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(auth[6..])).Split(':', 2) : new string[0];
                var user = data["users"].AsArray().FirstOrDefault(u => pair.Length == 2 && (string)u["username"] == pair[0] && (string)u["password"] == pair[1]
                    && (string)u["database"] == request.Headers["Act-Database-Name"].ToString());
                if (user == null)
                    return Results.Text("Invalid user name, password or database.", statusCode: 401);
                var token = "act-" + Guid.NewGuid().ToString("N");
                lock (gate)
                    tokens.Add(token);
                return Results.Text(token);
            }).RequireHost(Host);

            var api = app.MapGroup("/act.web.api/api").RequireHost(Host).AddEndpointFilter(async (ctx, n) =>
            {
                var auth = ctx.HttpContext.Request.Headers.Authorization.ToString();
                bool ok;
                lock (gate)
                    ok = auth.StartsWith("Bearer ") && tokens.Contains(auth[7..]);
                return ok ? await n(ctx) : Results.Text("Authorization has been denied for this request.", statusCode: 401);
            });

            IResult Page(IEnumerable<JsonNode> items, HttpRequest request)
            {
                var q = request.Query;
                var filter = Filter(q["$filter"]);
                int skip = int.TryParse(q["$skip"], out var s) ? s : 0, top = int.TryParse(q["$top"], out var t) ? t : 100;
                return Results.Json(new JsonArray(items.Where(filter).Skip(skip).Take(top).Select(i => i.DeepClone()).ToArray()));
            }

            api.MapGet("/{entity}", (string entity, HttpRequest request) =>
            {
                lock (gate)
                    return records.TryGetValue(entity, out var list) ? Page(list, request) : Results.NotFound();
            });
            api.MapGet("/{entity}/{id}/{list}", (string entity, string id, string list, HttpRequest request) =>
            {
                lock (gate)
                    return Page(lists.Where(i => (string)i["owner"] == $"{entity}/{id}" && (string)i["list"] == list), request);
            });
            api.MapPost("/{entity}", (string entity, JsonObject body) =>
            {
                lock (gate)
                {
                    var item = body.DeepClone().AsObject();
                    item["id"] = Guid.NewGuid().ToString();
                    if (records.TryGetValue(entity, out var list))
                    {
                        if (entity == "contacts" && string.IsNullOrWhiteSpace((string)item["lastName"]))
                            return Results.Text("Last name is required.", statusCode: 400);
                        item["fullName"] ??= $"{item["firstName"]} {item["lastName"]}".Trim();
                        list.Add(item);
                        return Results.Json(item.DeepClone(), statusCode: 201);
                    }
                    if (entity != "history")
                        return Results.NotFound();
                    var owners = new[] { "contacts", "companies" }.Select(e => (e, id: (string)item[e == "contacts" ? "contact" : "company"]?[0]?["id"]))
                        .Where(o => o.id != null && records[o.e].Any(r => (string)r["id"] == o.id)).ToList();
                    if (owners.Count == 0)
                        return Results.Text("A history needs a contact or company.", statusCode: 400);
                    foreach (var (e, id) in owners)
                    {
                        var copy = item.DeepClone().AsObject();
                        copy["owner"] = $"{e}/{id}";
                        copy["list"] = "history";
                        lists.Add(copy);
                    }
                    return Results.Json(item.DeepClone(), statusCode: 201);
                }
            });
        }

        // OData $filter as the add-in writes it: contains(path,'v'), path eq 'v', path ge/le value, joined by and/or.
        private static Func<JsonNode, bool> Filter(string filter)
        {
            if (string.IsNullOrWhiteSpace(filter))
                return _ => true;
            var atom = new Regex(@"contains\(([\w./]+),'((?:[^']|'')*)'\)|([\w./]+) (eq|ge|le) ('(?:[^']|'')*'|[^\s)]+)|\b(and|or)\b");
            var ors = new List<List<Func<JsonNode, bool>>> { new() };
            foreach (Match m in atom.Matches(filter))
            {
                if (m.Groups[6].Success)
                {
                    if (m.Groups[6].Value == "or")
                        ors.Add(new());
                    continue;
                }
                string Value(JsonNode n, string path) => path.Split('.', '/').Aggregate(n, (x, p) => x?[p])?.ToString();
                if (m.Groups[1].Success)
                {
                    string path = m.Groups[1].Value, v = m.Groups[2].Value.Replace("''", "'");
                    ors[^1].Add(n => Value(n, path)?.Contains(v, StringComparison.OrdinalIgnoreCase) == true);
                }
                else
                {
                    string path = m.Groups[3].Value, op = m.Groups[4].Value, v = m.Groups[5].Value.Trim('\'').Replace("''", "'");
                    ors[^1].Add(n =>
                    {
                        var x = Value(n, path);
                        if (op == "eq")
                            return string.Equals(x, v, StringComparison.OrdinalIgnoreCase);
                        if (!DateTime.TryParse(x, out var a) || !DateTime.TryParse(v, out var b))
                            return false;
                        return op == "ge" ? a.ToUniversalTime() >= b.ToUniversalTime() : a.ToUniversalTime() <= b.ToUniversalTime();
                    });
                }
            }
            return n => ors.Any(and => and.All(f => f(n)));
        }
    }
}
