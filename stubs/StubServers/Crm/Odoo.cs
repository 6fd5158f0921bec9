// Stands in for an Odoo server's JSON-RPC endpoint (POST {Url}/jsonrpc) that CrmAddin.Odoo calls: service "common"
// (version, login -> uid or false) and service "object" method "execute" with db/uid/password first and then
// fields_get, search_read (a domain in Odoo's prefix form: "|", "&", "!" and [field, op, value] triples) and create.
// Users, field definitions and the records of each model come from stubs/data/odoo.json; create adds to that store.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Odoo
    {
        public const string Host = "acme.odoo.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "odoo.json"))).AsObject();
            var models = data["models"].AsObject();
            var sync = new object();
            app.MapPost("/jsonrpc", async (HttpRequest request) =>
            {
                var call = (await JsonNode.ParseAsync(request.Body)).AsObject();
                var p = call["params"];
                var args = p["args"].AsArray();
                JsonNode result;
                lock (sync)
                {
                    if ((string)p["service"] == "common")
                    {
                        if ((string)p["method"] == "version")
                            result = new JsonObject { ["server_version"] = "16.0", ["server_version_info"] = new JsonArray(16, 0, 0, "final", 0, ""), ["server_serie"] = "16.0", ["protocol_version"] = 1 };
                        else
                            result = Login(data, (string)args[0], (string)args[1], (string)args[2]) is int uid ? (JsonNode)uid : false;
                    }
                    else if (!(args[1]?.GetValueKind() == System.Text.Json.JsonValueKind.Number && Login(data, (string)args[0], (string)data["users"].AsArray().FirstOrDefault(u => (int)u["uid"] == (int)args[1])?["login"], (string)args[2]) != null))
                        return Error(call, "odoo.exceptions.AccessDenied", "Access Denied");
                    else
                    {
                        var model = (string)args[3];
                        var records = models[model]?.AsArray();
                        if (records == null)
                            return Error(call, "builtins.KeyError", $"Object {model} doesn't exist");
                        switch ((string)args[4])
                        {
                            case "fields_get":
                                var defs = data["fields"][model].AsObject();
                                var wanted = args.Count > 5 && args[5] is JsonArray w ? w.Select(n => (string)n) : defs.Select(d => d.Key);
                                var fields = new JsonObject();
                                foreach (var name in wanted.Where(n => defs.ContainsKey(n)))
                                    fields[name] = new JsonObject { ["string"] = (string)defs[name], ["name"] = name, ["readonly"] = false, ["required"] = name == "name", ["searchable"] = true };
                                result = fields;
                                break;
                            case "search_read":
                                var domain = args[5].AsArray();
                                var names = args.Count > 6 ? args[6] as JsonArray : null;
                                var found = records.Select(r => r.AsObject()).Where(r => Matches(r, domain)).OrderBy(r => (int)r["id"])
                                    .Skip(args.Count > 7 ? (int?)args[7] ?? 0 : 0).Take(args.Count > 8 ? (int?)args[8] ?? int.MaxValue : int.MaxValue);
                                result = new JsonArray(found.Select(r => (JsonNode)Read(r, names)).ToArray());
                                break;
                            case "create":
                                var record = args[5].DeepClone().AsObject();
                                var id = records.Select(r => (int)r["id"]).DefaultIfEmpty(0).Max() + 1;
                                record["id"] = id;
                                records.Add(record);
                                result = id;
                                break;
                            default:
                                return Error(call, "builtins.AttributeError", $"The method '{args[4]}' does not exist");
                        }
                    }
                }
                return Results.Json(new JsonObject { ["jsonrpc"] = "2.0", ["id"] = call["id"]?.DeepClone(), ["result"] = result });
            }).RequireHost(Host);
        }

        private static int? Login(JsonObject data, string db, string login, string password) =>
            db == (string)data["database"]
                ? (int?)data["users"].AsArray().FirstOrDefault(u => (string)u["login"] == login && (string)u["password"] == password)?["uid"]
                : null;

        private static IResult Error(JsonObject call, string name, string message) => Results.Json(new JsonObject
        {
            ["jsonrpc"] = "2.0", ["id"] = call["id"]?.DeepClone(),
            ["error"] = new JsonObject { ["code"] = 200, ["message"] = "Odoo Server Error", ["data"] = new JsonObject { ["name"] = name, ["message"] = message, ["arguments"] = new JsonArray(message) } }
        });

        // Fields that a record lacks read as false, as Odoo sends them.
        private static JsonObject Read(JsonObject record, JsonArray names)
        {
            var ret = new JsonObject { ["id"] = record["id"].DeepClone() };
            foreach (var name in names?.Select(n => (string)n) ?? record.Select(f => f.Key))
                ret[name] = record[name]?.DeepClone() ?? false;
            return ret;
        }

        // A domain is an implicit AND of its terms; "|" and "&" join the next two, "!" negates the next.
        private static bool Matches(JsonObject record, JsonArray domain)
        {
            var i = 0;
            var all = true;
            while (i < domain.Count)
                all &= Term(record, domain, ref i);
            return all;
        }

        private static bool Term(JsonObject record, JsonArray domain, ref int i)
        {
            var node = domain[i++];
            if (node is JsonArray t)
                return Compare(record, (string)t[0], (string)t[1], t[2]);
            var op = (string)node;
            if (op == "!")
                return !Term(record, domain, ref i);
            var a = Term(record, domain, ref i);
            var b = Term(record, domain, ref i);
            return op == "|" ? a || b : a && b;
        }

        private static bool Compare(JsonObject record, string field, string op, JsonNode value)
        {
            var v = record[field] ?? (field == "active" ? true : false);
            if (v is JsonArray many2one)
                v = many2one[0];
            var text = Text(v);
            switch (op)
            {
                case "=": return text == Text(value);
                case "!=": return text != Text(value);
                case "in": return value.AsArray().Any(x => Text(x) == text);
                case ">=": return string.CompareOrdinal(text, Text(value)) >= 0;
                case "<=": return string.CompareOrdinal(text, Text(value)) <= 0;
                case "like":
                case "ilike":
                    var pattern = "%" + Text(value) + "%";
                    return v.GetValueKind() == System.Text.Json.JsonValueKind.String && Like(text, pattern, op == "ilike");
                default: return false;
            }
        }

        private static string Text(JsonNode n) => n == null ? "false" : n.GetValueKind() switch
        {
            System.Text.Json.JsonValueKind.True => "true",
            System.Text.Json.JsonValueKind.False => "false",
            System.Text.Json.JsonValueKind.String => (string)n,
            _ => n.ToJsonString()
        };

        // SQL LIKE with % wildcards only.
        private static bool Like(string text, string pattern, bool ignoreCase) =>
            System.Text.RegularExpressions.Regex.IsMatch(text, "^" + string.Join(".*", pattern.Split('%').Select(System.Text.RegularExpressions.Regex.Escape)) + "$",
                (ignoreCase ? System.Text.RegularExpressions.RegexOptions.IgnoreCase : 0) | System.Text.RegularExpressions.RegexOptions.Singleline);
    }
}
