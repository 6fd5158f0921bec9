// Stands in for an on-premises Business Central server's API v2.0 (CrmAddin.BusinessCentral) at bc.acme.example
// (API URL https://bc.acme.example/BC): GET /BC/api/v2.0/companies, GET .../companies({id})/{entity} ($filter with
// contains(), eq, gt, and, or and parentheses; $top and $skip), GET .../companies({id})/{entity}({id}) and POST
// .../companies({id})/{entity} (a new record with its id, number and time). Basic sign-in with a user's web service
// access key; companies and their customers, vendors, contacts, sales and purchase orders come from
// stubs/data/businesscentral.json.
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class BusinessCentral
    {
        public const string Host = "bc.acme.example";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "businesscentral.json"))).AsObject();
            var keys = data["users"].AsArray().Select(u => "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes((string)u["userName"] + ":" + (string)u["accessKey"]))).ToHashSet();
            var next = 90000;
            var gate = new object();
            var api = app.MapGroup("/BC/api/v2.0").RequireHost(Host).AddEndpointFilter(async (ctx, nextFilter) =>
                keys.Contains(ctx.HttpContext.Request.Headers.Authorization.ToString())
                    ? await nextFilter(ctx)
                    : Error(401, "Authentication_InvalidCredentials", "The server has rejected the client credentials."));

            api.MapGet("/companies", () => Results.Json(new JsonObject
            {
                ["value"] = new JsonArray(data["companies"].AsArray().Select(c => (JsonNode)new JsonObject { ["id"] = c["id"].DeepClone(), ["name"] = c["name"].DeepClone(), ["displayName"] = c["displayName"].DeepClone() }).ToArray())
            }));

            api.MapGet("/{**path}", (string path, HttpRequest http) =>
            {
                var m = Regex.Match(path, @"^companies\(([\w-]+)\)/(\w+)(?:\(([\w-]+)\))?$");
                var company = m.Success ? data["companies"].AsArray().FirstOrDefault(c => (string)c["id"] == m.Groups[1].Value) : null;
                if (company?[m.Groups[2].Value] is not JsonArray entities)
                    return Error(404, "BadRequest_ResourceNotFound", "Resource not found for the segment '" + path + "'.");
                lock (gate)
                {
                    if (m.Groups[3].Success)
                        return entities.FirstOrDefault(e => (string)e["id"] == m.Groups[3].Value) is JsonNode one
                            ? Results.Json(one.DeepClone())
                            : Error(404, "Internal_RecordNotFound", "The record does not exist.");
                    var filter = (string)http.Query["$filter"];
                    var found = entities.Where(e => string.IsNullOrEmpty(filter) || new Filter(filter).Matches(e.AsObject()));
                    var skip = int.TryParse(http.Query["$skip"], out var s) ? s : 0;
                    var top = int.TryParse(http.Query["$top"], out var t) ? t : int.MaxValue;
                    return Results.Json(new JsonObject { ["value"] = new JsonArray(found.Skip(skip).Take(top).Select(e => e.DeepClone()).ToArray()) });
                }
            });

            api.MapPost("/{**path}", async (string path, HttpRequest http) =>
            {
                var m = Regex.Match(path, @"^companies\(([\w-]+)\)/(customers|vendors|contacts)$");
                var company = m.Success ? data["companies"].AsArray().FirstOrDefault(c => (string)c["id"] == m.Groups[1].Value) : null;
                if (company == null)
                    return Error(404, "BadRequest_ResourceNotFound", "Resource not found for the segment '" + path + "'.");
                var record = (await JsonNode.ParseAsync(http.Body)).AsObject();
                if (string.IsNullOrEmpty((string)record["displayName"]))
                    return Error(400, "Internal_FieldMustNotBeBlank", "Name must have a value.");
                lock (gate)
                {
                    record["id"] = Guid.NewGuid().ToString();
                    record["number"] = (++next).ToString();
                    record["lastModifiedDateTime"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
                    company[m.Groups[2].Value].AsArray().Add(record);
                    return Results.Json(record.DeepClone(), statusCode: 201);
                }
            });
        }

        private static IResult Error(int status, string code, string message) =>
            Results.Json(new JsonObject { ["error"] = new JsonObject { ["code"] = code, ["message"] = message } }, statusCode: status);

        // An OData $filter: terms (contains(p,'v'), p eq|ne|gt|lt v) joined by and/or, with parentheses; "and" binds tighter.
        private sealed class Filter
        {
            private readonly List<string> _tokens;
            private int _at;
            private JsonObject _record;

            public Filter(string text) =>
                _tokens = Regex.Matches(text, @"\(|\)|,|'(?:[^']|'')*'|[^\s(),']+").Select(t => t.Value).ToList();

            public bool Matches(JsonObject record)
            {
                (_record, _at) = (record, 0);
                return Or();
            }

            private bool Or()
            {
                var value = And();
                while (Next("or"))
                    value = And() | value;
                return value;
            }

            private bool And()
            {
                var value = Term();
                while (Next("and"))
                    value = Term() & value;
                return value;
            }

            private bool Term()
            {
                if (Next("("))
                {
                    var value = Or();
                    Next(")");
                    return value;
                }
                var name = _tokens[_at++];
                if (name == "contains" && Next("("))
                {
                    var property = _tokens[_at++];
                    Next(",");
                    var text = Literal(_tokens[_at++]);
                    Next(")");
                    return ((string)_record[property] ?? "").Contains(text, StringComparison.OrdinalIgnoreCase);
                }
                var op = _tokens[_at++];
                var wanted = Literal(_tokens[_at++]);
                var have = _record[name]?.ToString() ?? "";
                var order = DateTimeOffset.TryParse(have, out var a) && DateTimeOffset.TryParse(wanted, out var b) ? a.CompareTo(b) : string.Compare(have, wanted, StringComparison.OrdinalIgnoreCase);
                return op switch { "eq" => order == 0, "ne" => order != 0, "gt" => order > 0, "lt" => order < 0, _ => throw new BadHttpRequestException("Unknown operator " + op) };
            }

            private bool Next(string token)
            {
                if (_at >= _tokens.Count || _tokens[_at] != token)
                    return false;
                _at++;
                return true;
            }

            private static string Literal(string token) => token.StartsWith('\'') ? token[1..^1].Replace("''", "'") : token;
        }
    }
}
