// Stands in for the OTYS JSON-RPC web service (ows.otys.nl/jservice.php) that CrmAddin.Otys calls: loginByUid
// (API key -> session token), <Kind>Service.getListEx (the fields asked in "what", filtered by the AND/OR/COND condition
// tree with EQ/LIKE), <Kind>Service.add for candidates, relations and relation contacts, and ActivitiesService.add.
// Records come from stubs/data/otys.json.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class Otys
    {
        public const string Host = "ows.otys.nl";

        public static void Map(WebApplication app, string dataDir)
        {
            var store = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "otys.json"))).AsObject();
            var token = "otys-session-" + Guid.NewGuid().ToString("N");
            var next = 100;
            var sync = new object();

            app.MapPost("/jservice.php", async (HttpRequest r) =>
            {
                var call = (await JsonNode.ParseAsync(r.Body)).AsObject();
                var method = (string)call["method"];
                var args = call["params"]?.AsArray() ?? new JsonArray();
                JsonNode Reply(JsonNode result) => new JsonObject { ["jsonrpc"] = "2.0", ["id"] = call["id"]?.DeepClone(), ["result"] = result };
                JsonNode Error(int code, string message) => new JsonObject { ["jsonrpc"] = "2.0", ["id"] = call["id"]?.DeepClone(), ["error"] = new JsonObject { ["code"] = code, ["message"] = message } };

                if (method == "loginByUid")
                    return Results.Text(((string)args[0] == (string)store["apiKey"] ? Reply(token) : Error(401, "Invalid API key")).ToJsonString(), "application/json");
                if ((string)args[0] != token)
                    return Results.Text(Error(403, "Session expired").ToJsonString(), "application/json");

                var parts = method.Split('.');
                var kind = parts.Length == 4 ? parts[2].Replace("Service", "") : "";
                var body = args.Count > 1 ? args[1] : null;
                lock (sync)
                {
                    if (store[kind] is not JsonArray records)
                        return Results.Text(Error(404, "Unknown method " + method).ToJsonString(), "application/json");
                    if (parts[3] == "getListEx")
                    {
                        var found = records.Where(rec => Matches(rec, body?["condition"])).ToArray();
                        var offset = (int?)body?["offset"] ?? 0;
                        var limit = (int?)body?["limit"] ?? 100;
                        var list = new JsonArray(found.Skip(offset).Take(limit).Select(rec => Project(rec, body?["what"])).ToArray());
                        return Results.Text(Reply(new JsonObject { ["listOutput"] = list, ["totalCount"] = found.Length }).ToJsonString(), "application/json");
                    }
                    if (parts[3] == "add")
                    {
                        var rec = body.DeepClone().AsObject();
                        var uid = kind.Substring(0, 1).ToLowerInvariant() + Interlocked.Increment(ref next);
                        rec["uid"] = uid;
                        if (kind == "RelationContact")
                        {
                            var company = store["Relation"].AsArray().FirstOrDefault(c => (string)c["uid"] == (string)rec["relationId"]);
                            if (company == null)
                                return Results.Text(Error(422, "Unknown relation").ToJsonString(), "application/json");
                            rec["relation"] = (string)company["relation"];
                        }
                        // The mobile number is searchable as Person.phoneMobile, like the real service keeps it.
                        var mobile = rec["Person"]?["PhoneNumbers"]?.AsObject().Select(p => p.Value).FirstOrDefault(p => (string)p["type"] == "mobile");
                        if (mobile != null)
                            rec["Person"]["phoneMobile"] = new string(((string)mobile["phoneNumber"]).Where(char.IsDigit).ToArray());
                        records.Add(rec);
                        return Results.Text(Reply(uid).ToJsonString(), "application/json");
                    }
                    return Results.Text(Error(404, "Unknown method " + method).ToJsonString(), "application/json");
                }
            }).RequireHost(Host);
        }

        // Evaluates the condition tree the add-in sends: {type: AND|OR, items: [...]} or {type: COND, field, op, param}.
        private static bool Matches(JsonNode record, JsonNode condition)
        {
            var type = (string)condition?["type"];
            if (type == "AND")
                return condition["items"].AsArray().All(c => Matches(record, c));
            if (type == "OR")
                return condition["items"].AsArray().Count == 0 || condition["items"].AsArray().Any(c => Matches(record, c));
            if (type != "COND")
                return true;
            var value = ((string)condition["field"]).Split('.').Aggregate(record, (n, f) => n?[f])?.ToString() ?? "";
            var param = (string)condition["param"] ?? "";
            return (string)condition["op"] switch
            {
                "EQ" => value == param,
                "NE" => value != param,
                "LIKE" => Regex.IsMatch(value, "^" + string.Join(".*", param.Split('%').Select(Regex.Escape)) + "$", RegexOptions.IgnoreCase),
                _ => false,
            };
        }

        // Only the properties "what" asks for (1 = whole property, an object = those inner properties); names match loosely.
        private static JsonNode Project(JsonNode record, JsonNode what)
        {
            if (what is not JsonObject fields || record is not JsonObject rec)
                return record?.DeepClone();
            var result = new JsonObject();
            foreach (var (name, sub) in fields)
            {
                var hit = rec.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase));
                if (hit.Key != null)
                    result[hit.Key] = sub is JsonObject ? Project(hit.Value, sub) : hit.Value?.DeepClone();
            }
            return result;
        }
    }
}
