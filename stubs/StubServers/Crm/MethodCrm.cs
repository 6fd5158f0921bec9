// Stands in for the Method:CRM REST API (CrmAddin.MethodCrm) at rest.method.me/api/v1/tables: GET {table}?skip=&top=
// &filter= (Contacts and Users; the filter's contains()/eq/ge clauses joined by and/or are evaluated on the store),
// GET Contacts/{id}, POST Customer and POST Activity (a new row, answered with its RecordID; a customer also gets its
// contact row). "Authorization: APIKey <key>"; rows come from stubs/data/methodcrm.json.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class MethodCrm
    {
        public const string Host = "rest.method.me";

        public static void Map(WebApplication app, string dataDir)
        {
            var store = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "methodcrm.json"))).AsObject();
            var next = 1000;
            var gate = new object();
            var tables = app.MapGroup("/api/v1/tables").RequireHost(Host).AddEndpointFilter(async (ctx, nextFilter) =>
                ctx.HttpContext.Request.Headers.Authorization.ToString() == "APIKey " + store["apiKey"]
                    ? await nextFilter(ctx)
                    : Results.Json(new { message = "Invalid API key" }, statusCode: 401));

            tables.MapGet("/{table}", (string table, int? skip, int? top, string filter) =>
            {
                if (table != "Contacts" && table != "Users")
                    return Results.NotFound();
                lock (gate)
                {
                    var rows = store[table].AsArray().Where(r => string.IsNullOrEmpty(filter) || new Filter(filter, r).Evaluate());
                    rows = rows.Skip(skip ?? 0).Take(top ?? int.MaxValue);
                    return Results.Json(new JsonObject { ["value"] = new JsonArray(rows.Select(r => r.DeepClone()).ToArray()) });
                }
            });

            tables.MapGet("/Contacts/{id}", (string id) =>
                store["Contacts"].AsArray().FirstOrDefault(r => (string)r["RecordID"] == id) is JsonNode row ? Results.Json(row) : Results.NotFound());

            tables.MapPost("/{table}", async (string table, HttpRequest r) =>
            {
                if (table != "Customer" && table != "Activity")
                    return Results.NotFound();
                var row = (await JsonNode.ParseAsync(r.Body)).AsObject();
                lock (gate)
                {
                    row["RecordID"] = (++next).ToString();
                    store[table].AsArray().Add(row);
                    // A new customer gets its contact row too, with the same names, company, phone and e-mail.
                    if (table == "Customer")
                    {
                        var contact = new JsonObject { ["RecordID"] = (++next).ToString(), ["EntityCreatedDate"] = DateTime.UtcNow.ToString("s"), ["LastModifiedDate"] = DateTime.UtcNow.ToString("s") };
                        foreach (var field in new[] { "FirstName", "LastName", "CompanyName", "Phone", "Email" }.Where(row.ContainsKey))
                            contact[field] = row[field].DeepClone();
                        store["Contacts"].AsArray().Add(contact);
                    }
                }
                return Results.Text((string)row["RecordID"], "text/plain");
            });
        }

        // Evaluates an OData-like filter on one row: clauses contains(F, 'v'), F eq 'v', F ge 'v' (dates), and/or, brackets.
        private class Filter
        {
            private readonly List<string> _tokens;
            private readonly JsonNode _row;
            private int _at;

            public Filter(string text, JsonNode row)
            {
                _tokens = Regex.Matches(text, @"'(?:[^']|'')*'|[(),]|[^\s(),']+").Select(m => m.Value).ToList();
                _row = row;
            }

            public bool Evaluate() => Or();

            private bool Or()
            {
                var value = And();
                while (Peek("or")) { _at++; value = And() | value; }
                return value;
            }

            private bool And()
            {
                var value = Term();
                while (Peek("and")) { _at++; value = Term() & value; }
                return value;
            }

            private bool Term()
            {
                if (Peek("(")) { _at++; var inner = Or(); _at++; return inner; }
                if (Peek("contains"))
                {
                    _at += 2;
                    var field = _tokens[_at]; var text = Literal(_tokens[_at + 2]);
                    _at += 4;
                    return ((string)_row[field])?.Contains(text, StringComparison.OrdinalIgnoreCase) == true;
                }
                var name = _tokens[_at]; var op = _tokens[_at + 1]; var literal = Literal(_tokens[_at + 2]);
                _at += 3;
                var stored = (string)_row[name];
                return op == "eq" ? string.Equals(stored, literal, StringComparison.OrdinalIgnoreCase)
                    : stored != null && DateTime.Parse(stored) >= DateTime.Parse(literal);
            }

            private bool Peek(string token) => _at < _tokens.Count && string.Equals(_tokens[_at], token, StringComparison.OrdinalIgnoreCase);

            private static string Literal(string token) => token.Trim('\'').Replace("''", "'");
        }
    }
}
