// Stands in for a Vtiger CRM's webservice API (webservice.php, here at acme.od2.vtiger.com, Vtiger 7.5) that
// CrmAddin.Vtiger calls: getchallenge + login (accessKey = md5(token + the user's access key)), listTypes, describe,
// relatedtypes, query (SELECT *|fields FROM Module [WHERE field =|LIKE|>= 'value' joined by OR/AND] [LIMIT [offset,] count];),
// retrieve, retrieve_related, create (an event linked to a record also lists under its Calendar). Every other call needs
// the session from login. Users, module fields and records come from stubs/data/vtiger.json; creates are added to it.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class Vtiger
    {
        public const string Host = "acme.od2.vtiger.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "vtiger.json"))).AsObject();
            var challenges = new Dictionary<string, string>();
            var sessions = new HashSet<string>();

            IResult Ok(JsonNode result) => Results.Json(new JsonObject { ["success"] = true, ["result"] = result });
            IResult Fail(string code, string message) => Results.Json(new JsonObject { ["success"] = false, ["error"] = new JsonObject { ["code"] = code, ["message"] = message } });
            JsonArray Records(string module) => (data["records"][module] ??= new JsonArray()).AsArray();

            IResult Handle(Func<string, string> p)
            {
                var operation = p("operation");
                if (operation == "getchallenge")
                {
                    var token = Guid.NewGuid().ToString("N");
                    challenges[p("username") ?? ""] = token;
                    return Ok(new JsonObject { ["token"] = token, ["serverTime"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["expireTime"] = DateTimeOffset.UtcNow.AddMinutes(5).ToUnixTimeSeconds() });
                }
                if (operation == "login")
                {
                    var user = data["users"][p("username") ?? ""];
                    var expected = user != null && challenges.TryGetValue(p("username"), out var token)
                        ? Convert.ToHexString(MD5.HashData(Encoding.ASCII.GetBytes(token + (string)user["accessKey"]))).ToLowerInvariant() : null;
                    if (expected == null || expected != p("accessKey"))
                        return Fail("INVALID_USER_CREDENTIALS", "Invalid username or password");
                    var session = Guid.NewGuid().ToString("N");
                    sessions.Add(session);
                    return Ok(new JsonObject { ["sessionName"] = session, ["userId"] = (string)user["userId"], ["version"] = "0.22", ["vtigerVersion"] = "7.5.0" });
                }
                if (!sessions.Contains(p("sessionName") ?? ""))
                    return Fail("INVALID_SESSIONID", "Session Identifier provided is Invalid");
                switch (operation)
                {
                    case "listTypes":
                        var info = new JsonObject();
                        foreach (var t in data["types"].AsObject())
                            info[t.Key] = new JsonObject { ["label"] = t.Value["label"].DeepClone(), ["singular"] = t.Value["singular"].DeepClone(), ["isEntity"] = true };
                        return Ok(new JsonObject { ["types"] = new JsonArray(info.Select(t => (JsonNode)t.Key).ToArray()), ["information"] = info });
                    case "describe":
                        var module = p("elementType");
                        if (data["fields"][module] == null)
                            return Fail("ACCESS_DENIED", "Permission to perform the operation is denied for name");
                        return Ok(new JsonObject
                        {
                            ["name"] = module, ["label"] = data["types"][module]["label"].DeepClone(), ["createable"] = true, ["retrieveable"] = true,
                            ["idPrefix"] = data["types"][module]["idPrefix"].DeepClone(), ["fields"] = data["fields"][module].DeepClone()
                        });
                    case "relatedtypes":
                        return Ok(new JsonObject { ["types"] = data["relatedTypes"][p("elementType")]?.DeepClone() ?? new JsonArray(), ["information"] = new JsonObject() });
                    case "query":
                        return Query(p("query"));
                    case "retrieve":
                        var found = data["records"].AsObject().SelectMany(m => m.Value.AsArray()).FirstOrDefault(r => (string)r["id"] == p("id"));
                        return found == null ? Fail("RECORD_NOT_FOUND", "Record you are trying to access is not found") : Ok(found.DeepClone());
                    case "retrieve_related":
                        return Ok(data["related"][p("id")]?[p("relatedType")]?.DeepClone() ?? new JsonArray());
                    case "create":
                        var type = p("elementType");
                        var record = JsonNode.Parse(p("element")).AsObject();
                        var mandatory = data["fields"][type]?.AsArray().Where(f => (bool)f["mandatory"]).Select(f => (string)f["name"]).FirstOrDefault(f => string.IsNullOrEmpty(record[f]?.ToString()));
                        if (mandatory != null)
                            return Fail("MANDATORY_FIELDS_MISSING", mandatory + " does not have a value");
                        record["id"] = $"{data["types"][type]["idPrefix"]}x{900 + data["nextId"].GetValue<int>()}";
                        data["nextId"] = data["nextId"].GetValue<int>() + 1;
                        var now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        record["modifiedtime"] = now;
                        record["createdtime"] = now;
                        var parent = (string)(record["contact_id"] ?? record["parent_id"]);
                        if (type == "Events" && parent != null)
                            (((data["related"][parent] ??= new JsonObject())["Calendar"] ??= new JsonArray()).AsArray()).Add(record.DeepClone());
                        Records(type).Add(record.DeepClone());
                        return Ok(record);
                }
                return Fail("UNKNOWN_OPERATION", operation + " Operation is not defined");
            }

            IResult Query(string query)
            {
                var m = Regex.Match(query ?? "", @"^SELECT (?:\*|[\w, ]+) FROM (\w+)(?: WHERE (.+?))?(?: LIMIT (?:(\d+), ?)?(\d+))?;$");
                if (!m.Success || data["records"][m.Groups[1].Value] == null)
                    return Fail("QUERY_SYNTAX_ERROR", "Syntax Error on line 1: token '" + query + "'");
                var terms = Regex.Matches(m.Groups[2].Value, @"(?:^| (OR|AND) )(\w+) (=|LIKE|>=) '((?:\\.|[^'\\])*)'").Select(t => (Join: t.Groups[1].Value, Field: t.Groups[2].Value, Op: t.Groups[3].Value,
                    Value: Regex.Replace(t.Groups[4].Value, @"\\(.)", "$1"))).ToArray();
                bool Holds((string Join, string Field, string Op, string Value) t, JsonNode r)
                {
                    var v = r[t.Field]?.ToString() ?? "";
                    return t.Op == "=" ? string.Equals(v, t.Value, StringComparison.OrdinalIgnoreCase)
                        : t.Op == ">=" ? string.CompareOrdinal(v, t.Value) >= 0
                        : Regex.IsMatch(v, "^" + string.Join(".*", t.Value.Split('%').Select(Regex.Escape)) + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                }
                var rows = Records(m.Groups[1].Value).Where(r => terms.Length == 0 || terms.Skip(1).Aggregate(Holds(terms[0], r), (acc, t) => t.Join == "AND" ? acc && Holds(t, r) : acc || Holds(t, r)));
                var offset = m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0;
                var count = m.Groups[4].Success ? Math.Min(100, int.Parse(m.Groups[4].Value)) : 100;
                return Ok(new JsonArray(rows.Skip(offset).Take(count).Select(r => r.DeepClone()).ToArray()));
            }

            app.MapGet("/webservice.php", (HttpRequest request) => Handle(k => request.Query[k].FirstOrDefault())).RequireHost(Host);
            app.MapPost("/webservice.php", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                return Handle(k => form[k].FirstOrDefault());
            }).RequireHost(Host);
        }
    }
}
