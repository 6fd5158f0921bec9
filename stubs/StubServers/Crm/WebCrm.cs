// Stands in for the webCRM REST API (api.webcrm.com) that CrmAddin.WebCrm calls: Auth/ApiLogin (app token -> bearer
// token), Auth/ApiRefresh, Queries?script= (the SQL-like SELECT the add-in sends: columns, FROM Organisation or Person with
// INNER JOIN Organisation, and a WHERE of LIKE / = / > comparisons joined by AND/OR in parentheses; Page/Size), and adding
// Organisations, Persons and Activities (returns the new id). Records come from stubs/data/webcrm.json.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class WebCrm
    {
        public const string Host = "api.webcrm.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var store = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "webcrm.json"))).AsObject();
            var tokens = new HashSet<string>();
            var gate = new object();
            var next = 900;
            IResult Tokens()
            {
                var t = "wc-" + Guid.NewGuid().ToString("N");
                lock (gate)
                    tokens.Add(t);
                return Results.Json(new JsonObject { ["AccessToken"] = t, ["RefreshToken"] = "wr-" + t, ["ExpiresIn"] = 3600, ["TokenType"] = "Bearer", ["IsError"] = false, ["SystemId"] = 1 });
            }
            IResult Error(string type, string message, int status = 400) => Results.Json(new JsonObject { ["Type"] = type, ["Message"] = message, ["Issues"] = new JsonArray() }, statusCode: status);

            app.MapPost("/Auth/ApiLogin", (HttpRequest r) => store["appTokens"].AsArray().Any(t => (string)t == r.Form["authCode"])
                ? Tokens()
                : Results.Json(new JsonObject { ["IsError"] = true, ["Error"] = "invalid_grant", ["ErrorDescription"] = "The app token is not valid." }, statusCode: 400)).RequireHost(Host).DisableAntiforgery();
            app.MapPost("/Auth/ApiRefresh", (HttpRequest r) =>
            {
                bool ok;
                lock (gate)
                    ok = tokens.Contains(((string)r.Query["refreshToken"] ?? "").Replace("wr-", ""));
                return ok ? Tokens() : Results.Json(new JsonObject { ["IsError"] = true, ["Error"] = "invalid_grant" }, statusCode: 400);
            }).RequireHost(Host);

            var api = app.MapGroup("").RequireHost(Host).AddEndpointFilter(async (ctx, nextFilter) =>
            {
                var auth = ctx.HttpContext.Request.Headers.Authorization.ToString();
                bool ok;
                lock (gate)
                    ok = auth.StartsWith("Bearer ") && tokens.Contains(auth.Substring(7));
                return ok ? await nextFilter(ctx) : Error("UnauthorizedException", "Access token is invalid.", 401);
            });

            api.MapGet("/Queries", (HttpRequest r) =>
            {
                var m = Regex.Match((string)r.Query["script"] ?? "", @"^SELECT (.+?) FROM (\w+)(?: INNER JOIN (\w+) ON ([\w.]+) = ([\w.]+))?(?: WHERE (.*))?$", RegexOptions.Singleline);
                if (!m.Success || store[m.Groups[2].Value] is not JsonArray from)
                    return Error("QueryException", "The query could not be parsed.");
                lock (gate)
                {
                    // Each row: the columns of every joined table, by "Table.Column" and by plain "Column".
                    IEnumerable<Dictionary<string, JsonNode>> rows = from.Select(x => Row(m.Groups[2].Value, x, null));
                    if (m.Groups[3].Success)
                    {
                        var joined = store[m.Groups[3].Value].AsArray();
                        rows = rows.SelectMany(row => joined.Where(j => Same(row.GetValueOrDefault(m.Groups[4].Value), Row(m.Groups[3].Value, j, null).GetValueOrDefault(m.Groups[5].Value)))
                            .Select(j => Row(m.Groups[3].Value, j, row)));
                    }
                    if (m.Groups[6].Success)
                    {
                        var where = m.Groups[6].Value;
                        rows = rows.Where(row => new Where(where, row).Evaluate());
                    }
                    var columns = m.Groups[1].Value.Split(',').Select(c => c.Trim()).ToArray();
                    var page = int.TryParse(r.Query["Page"], out var p) && p > 0 ? p : 1;
                    var size = int.TryParse(r.Query["Size"], out var s) && s > 0 ? s : 50;
                    var result = rows.Skip((page - 1) * size).Take(size).Select(row => (JsonNode)new JsonObject(columns.Select(c =>
                        KeyValuePair.Create(c.Split('.').Last(), row.GetValueOrDefault(c)?.DeepClone()))));
                    return Results.Text(new JsonArray(result.ToArray()).ToJsonString(), "application/json");
                }
            });

            foreach (var (route, table) in new[] { ("Organisations", "Organisation"), ("Persons", "Person"), ("Activities", "Activity") })
            {
                api.MapPost("/" + route, async (HttpRequest r) =>
                {
                    var body = (await JsonNode.ParseAsync(r.Body)).AsObject();
                    lock (gate)
                    {
                        if (table == "Person" && store["Organisation"].AsArray().All(o => o["OrganisationId"]?.ToString() != body["PersonOrganisationId"]?.ToString()))
                            return Error("ValidationException", "PersonOrganisationId does not refer to an organisation.");
                        if (table == "Organisation" && string.IsNullOrEmpty((string)body["OrganisationName"]))
                            return Error("ValidationException", "OrganisationName is required.");
                        var id = ++next;
                        body[table + "Id"] = id;
                        var now = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
                        body[table + "CreatedAt"] = now;
                        body[table + "UpdatedAt"] = now;
                        if (table == "Person")
                            body["PersonName"] = ((string)body["PersonFirstName"] + " " + (string)body["PersonLastName"]).Trim();
                        // The search column the API keeps, as the add-in's LIKE '-n-%' / '-%-n' read it: "-a-" or "-a-b".
                        var phones = body.Where(kv => kv.Key.EndsWith("Phone") || kv.Key == "OrganisationTelephone").Select(kv => Regex.Replace((string)kv.Value ?? "", @"\D", "")).Where(d => d.Length > 0).ToArray();
                        body[table + "TelephoneSearch"] = phones.Length == 1 ? "-" + phones[0] + "-" : string.Concat(phones.Select(d => "-" + d));
                        store[table].AsArray().Add(body);
                        return Results.Json(id);
                    }
                });
            }
        }

        private static Dictionary<string, JsonNode> Row(string table, JsonNode rec, Dictionary<string, JsonNode> into)
        {
            var row = into == null ? new Dictionary<string, JsonNode>(StringComparer.OrdinalIgnoreCase) : new Dictionary<string, JsonNode>(into, StringComparer.OrdinalIgnoreCase);
            foreach (var (key, value) in rec.AsObject())
            {
                row[table + "." + key] = value;
                row[key] = value;
            }
            return row;
        }

        private static bool Same(JsonNode a, JsonNode b) => a != null && b != null && a.ToString() == b.ToString();

        // The WHERE forms the add-in writes: operand (column, 'text' with '' escapes, number) op operand, op one of
        // LIKE (% wildcards), =, <>, >, <; joined by AND/OR, grouped with parentheses.
        private sealed class Where
        {
            private readonly List<string> _tokens;
            private readonly Dictionary<string, JsonNode> _row;
            private int _pos;

            public Where(string text, Dictionary<string, JsonNode> row)
            {
                _tokens = Regex.Matches(text, @"'(?:[^']|'')*'|<>|[=<>()]|[\w.]+").Select(m => m.Value).ToList();
                _row = row;
            }

            public bool Evaluate() => Or();

            private bool Or()
            {
                var v = And();
                while (Peek("OR")) { _pos++; v = And() | v; }
                return v;
            }

            private bool And()
            {
                var v = Atom();
                while (Peek("AND")) { _pos++; v = Atom() & v; }
                return v;
            }

            private bool Atom()
            {
                if (_tokens[_pos] == "(")
                {
                    _pos++;
                    var v = Or();
                    _pos++;
                    return v;
                }
                var left = Operand(_tokens[_pos++]);
                var op = _tokens[_pos++].ToUpperInvariant();
                var right = Operand(_tokens[_pos++]);
                return op switch
                {
                    "LIKE" => Regex.IsMatch(left, "^" + string.Join(".*", right.Split('%').Select(Regex.Escape)) + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline),
                    "=" => string.Equals(left, right, StringComparison.OrdinalIgnoreCase),
                    "<>" => !string.Equals(left, right, StringComparison.OrdinalIgnoreCase),
                    ">" => Compare(left, right) > 0,
                    "<" => Compare(left, right) < 0,
                    _ => false,
                };
            }

            private bool Peek(string word) => _pos < _tokens.Count && _tokens[_pos].Equals(word, StringComparison.OrdinalIgnoreCase);

            private string Operand(string token) =>
                token.StartsWith("'") ? token[1..^1].Replace("''", "'")
                : char.IsDigit(token[0]) ? token
                : _row.GetValueOrDefault(token)?.ToString() ?? "";

            private static int Compare(string a, string b) =>
                DateTime.TryParse(a, null, System.Globalization.DateTimeStyles.AdjustToUniversal, out var x) && DateTime.TryParse(b, null, System.Globalization.DateTimeStyles.AdjustToUniversal, out var y) ? x.CompareTo(y)
                : double.TryParse(a, out var n) && double.TryParse(b, out var o) ? n.CompareTo(o) : string.CompareOrdinal(a, b);
        }
    }
}
