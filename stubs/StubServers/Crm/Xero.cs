// Stands in for Xero (CrmAddin.Xero): identity.xero.com/connect/token issues bearer tokens for a custom connection
// (client credentials); api.xero.com/api.xro/2.0/ serves that organisation's Contacts: pages of 100 filtered by the
// "where" expression the add-in writes (paths, != null, .ToUpper().Contains("…"), .EndsWith("…"), && and || with
// parentheses), one contact, creation (Name required and unique, as Xero checks) and the History of a contact.
// Contacts come from stubs/data/xero.json.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class Xero
    {
        public const string AuthHost = "identity.xero.com";
        public const string Host = "api.xero.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "xero.json"))).AsObject();
            var contacts = data["contacts"].AsArray();
            var history = new List<(string Contact, JsonNode Record)>();
            var tokens = new HashSet<string>();
            var gate = new object();
            IResult Validation(string message) => Results.Json(new JsonObject
            {
                ["ErrorNumber"] = 10, ["Type"] = "ValidationException", ["Message"] = "A validation exception occurred",
                ["Elements"] = new JsonArray(new JsonObject { ["ValidationErrors"] = new JsonArray(new JsonObject { ["Message"] = message }) })
            }, statusCode: 400);

            app.MapPost("/connect/token", (HttpRequest http) =>
            {
                var f = http.Form;
                if (f["grant_type"] != "client_credentials" || f["client_id"] != (string)data["clientId"] || f["client_secret"] != (string)data["clientSecret"])
                    return Results.Json(new JsonObject { ["error"] = "invalid_client" }, statusCode: 400);
                var token = "xero-" + Guid.NewGuid().ToString("N");
                lock (gate)
                    tokens.Add(token);
                return Results.Json(new JsonObject { ["access_token"] = token, ["token_type"] = "Bearer", ["expires_in"] = 1800, ["scope"] = (string)f["scope"] });
            }).RequireHost(AuthHost).DisableAntiforgery();

            var api = app.MapGroup("/api.xro/2.0").RequireHost(Host).AddEndpointFilter(async (ctx, n) =>
            {
                var auth = ctx.HttpContext.Request.Headers.Authorization.ToString();
                bool ok;
                lock (gate)
                    ok = auth.StartsWith("Bearer ") && tokens.Contains(auth[7..]);
                return ok ? await n(ctx) : Results.Json(new JsonObject { ["Type"] = null, ["Title"] = "Unauthorized", ["Status"] = 401 }, statusCode: 401);
            });

            api.MapGet("/Contacts", (string where, int? page) =>
            {
                var filter = string.IsNullOrEmpty(where) ? (_ => true) : new Where(where).Parse();
                lock (gate)
                    return Results.Json(new JsonObject { ["Contacts"] = new JsonArray(contacts.Where(filter).Skip((Math.Max(page ?? 1, 1) - 1) * 100).Take(100).Select(c => c.DeepClone()).ToArray()) });
            });

            api.MapGet("/Contacts/{id}", (string id) =>
            {
                lock (gate)
                {
                    var c = contacts.FirstOrDefault(x => (string)x["ContactID"] == id);
                    return c == null ? Results.Text("The resource you're looking for cannot be found", statusCode: 404) : Results.Json(new JsonObject { ["Contacts"] = new JsonArray(c.DeepClone()) });
                }
            });

            api.MapPost("/Contacts", (JsonObject body) =>
            {
                lock (gate)
                {
                    var c = body["Contacts"]?[0]?.DeepClone().AsObject();
                    var name = ((string)c?["Name"])?.Trim();
                    if (string.IsNullOrEmpty(name))
                        return Validation("The contact name must be specified.");
                    if (contacts.Any(x => string.Equals((string)x["Name"], name, StringComparison.OrdinalIgnoreCase)))
                        return Validation($"The contact name {name} is already assigned to another contact. The contact name must be unique across all active contacts.");
                    c["ContactID"] = Guid.NewGuid().ToString();
                    c["ContactStatus"] = "ACTIVE";
                    var phones = (c["Phones"] as JsonArray ?? new JsonArray()).ToList();
                    c["Phones"] = new JsonArray(new[] { "DEFAULT", "DDI", "FAX", "MOBILE" }.Select(t =>
                        phones.FirstOrDefault(p => (string)p["PhoneType"] == t)?.DeepClone() ?? new JsonObject { ["PhoneType"] = t }).ToArray());
                    contacts.Add(c);
                    return Results.Json(new JsonObject { ["Contacts"] = new JsonArray(c.DeepClone()) });
                }
            });

            api.MapPut("/Contacts/{id}/History", (string id, JsonObject body) =>
            {
                lock (gate)
                {
                    if (!contacts.Any(x => (string)x["ContactID"] == id))
                        return Results.Text("The resource you're looking for cannot be found", statusCode: 404);
                    foreach (var r in body["HistoryRecords"]?.AsArray() ?? new JsonArray())
                        history.Add((id, new JsonObject { ["Details"] = (string)r["Details"], ["DateUTC"] = DateTime.UtcNow.ToString("o") }));
                    return Results.Json(new JsonObject { ["HistoryRecords"] = body["HistoryRecords"]?.DeepClone() });
                }
            });

            api.MapGet("/Contacts/{id}/History", (string id) =>
            {
                lock (gate)
                    return Results.Json(new JsonObject { ["HistoryRecords"] = new JsonArray(history.Where(h => h.Contact == id).Select(h => h.Record.DeepClone()).ToArray()) });
            });
        }

        // The "where" expression, with C#'s precedence (&& before ||).
        private sealed class Where
        {
            private static readonly Regex Atom = new(@"\G([A-Za-z]\w*(?:\[\d+\])?(?:\.[A-Za-z]\w*(?:\[\d+\])?)*?)(!=null|\.ToUpper\(\)\.Contains\(""((?:[^""]|"""")*)""\)|\.EndsWith\(""((?:[^""]|"""")*)""\))");
            private readonly string _s;
            private int _i;

            public Where(string s) => _s = s;

            public Func<JsonNode, bool> Parse() => Or();

            private Func<JsonNode, bool> Or()
            {
                var left = And();
                while (_s.Substring(_i).StartsWith("||"))
                {
                    _i += 2;
                    var (a, b) = (left, And());
                    left = n => a(n) || b(n);
                }
                return left;
            }

            private Func<JsonNode, bool> And()
            {
                var left = Unary();
                while (_s.Substring(_i).StartsWith("&&"))
                {
                    _i += 2;
                    var (a, b) = (left, Unary());
                    left = n => a(n) && b(n);
                }
                return left;
            }

            private Func<JsonNode, bool> Unary()
            {
                if (_i < _s.Length && _s[_i] == '(')
                {
                    _i++;
                    var inner = Or();
                    _i++;
                    return inner;
                }
                var m = Atom.Match(_s, _i);
                if (!m.Success)
                    throw new BadHttpRequestException("Unsupported where expression at " + _i);
                _i += m.Length;
                var path = m.Groups[1].Value;
                if (m.Groups[2].Value == "!=null")
                    return n => Value(n, path) != null;
                if (m.Groups[3].Success)
                {
                    var v = m.Groups[3].Value.Replace("\"\"", "\"");
                    return n => Value(n, path)?.ToUpperInvariant().Contains(v) == true;
                }
                var end = m.Groups[4].Value.Replace("\"\"", "\"");
                return n => Value(n, path)?.EndsWith(end) == true;
            }

            private static string Value(JsonNode n, string path)
            {
                foreach (var part in path.Split('.'))
                {
                    var b = part.IndexOf('[');
                    n = b < 0 ? n?[part] : (n?[part[..b]] as JsonArray) is JsonArray a && int.Parse(part[(b + 1)..^1]) is var k && k < a.Count ? a[k] : null;
                }
                return n?.GetValueKind() == System.Text.Json.JsonValueKind.String ? (string)n : null;
            }
        }
    }
}
