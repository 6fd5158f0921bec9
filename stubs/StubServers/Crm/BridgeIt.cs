// Stands in for the Bridge-IT API (CrmAddin.BridgeIt) at a configured address (https://api.bridgeit.example/api):
// GET contactinformation with an OData $filter (contains(), toupper(), and/or, brackets) paged by @odata.nextLink,
// the whole list ending in an @odata.deltaLink ($deltatoken: contacts changed or deleted since), GET
// contactinformation/{id} ({value}), POST calls / PATCH calls/{id} (the call events it is sent;
// GET calls lists them, for checking). A bearer API key
// is needed; errors are {error:{code,message}}. Contacts come from stubs/data/bridgeit.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class BridgeIt
    {
        public const string Host = "api.bridgeit.example";
        private const int PageSize = 2;

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "bridgeit.json"))).AsObject();
            var contacts = data["contacts"].AsArray();
            var calls = new Dictionary<string, JsonObject>();
            var gate = new object();
            IResult Error(int status, string code, string message) => Results.Json(new JsonObject { ["error"] = new JsonObject { ["code"] = code, ["message"] = message } }, statusCode: status);

            var api = app.MapGroup("/api").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
                ctx.HttpContext.Request.Headers.Authorization == $"Bearer {data["apiKey"]}" ? await next(ctx) : Error(401, "Unauthorized", "The API key is not valid."));

            api.MapGet("/contactinformation", (HttpRequest request) =>
            {
                string filter = request.Query["$filter"], delta = request.Query["$deltatoken"];
                var skip = int.TryParse(request.Query["$skip"], out var s) ? s : 0;
                Func<JsonNode, bool> match;
                try
                {
                    match = string.IsNullOrEmpty(filter) ? _ => true : new Filter(filter).Parse();
                }
                catch (FormatException e)
                {
                    return Error(400, "BadRequest", "Invalid $filter: " + e.Message);
                }
                lock (gate)
                {
                    long since = 0;
                    if (delta != null && !long.TryParse(delta, out since))
                        return Error(400, "BadRequest", "Invalid delta token.");
                    var all = contacts.Where(c => (delta == null ? !((bool?)c["deleted"] ?? false) : (long)c["changed"] > since) && match(c)).ToList();
                    var page = new JsonArray(all.Skip(skip).Take(PageSize).Select(c => { var o = c.DeepClone().AsObject(); o.Remove("changed"); return (JsonNode)o; }).ToArray());
                    var result = new JsonObject { ["value"] = page };
                    if (skip + PageSize < all.Count)
                        result["@odata.nextLink"] = $"https://{Host}/api/contactinformation?{(filter == null ? "" : "$filter=" + Uri.EscapeDataString(filter) + "&")}{(delta == null ? "" : "$deltatoken=" + delta + "&")}$skip={skip + PageSize}";
                    else if (filter == null)
                        result["@odata.deltaLink"] = $"https://{Host}/api/contactinformation?$deltatoken={contacts.Max(c => (long)c["changed"])}";
                    return Results.Json(result);
                }
            });
            api.MapGet("/contactinformation/{id}", (string id) =>
            {
                lock (gate)
                {
                    var c = contacts.FirstOrDefault(x => (string)x["id"] == id && !((bool?)x["deleted"] ?? false));
                    return c == null ? Error(404, "NotFound", $"Contact {id} not found.") : Results.Json(new JsonObject { ["value"] = c.DeepClone() });
                }
            });
            api.MapPost("/calls", (JsonObject call) =>
            {
                lock (gate)
                {
                    if (string.IsNullOrEmpty((string)call["callId"]) || (string)call["clientId"] != (string)data["clientId"])
                        return Error(400, "BadRequest", "Unknown client or missing call id.");
                    calls[(string)call["callId"]] = call;
                    return Results.Json(call, statusCode: 201);
                }
            });
            api.MapGet("/calls", () => { lock (gate) return Results.Json(new JsonArray(calls.Values.Select(c => c.DeepClone()).ToArray())); });
            api.MapMethods("/calls/{id}", new[] { "PATCH" }, (string id, JsonObject change) =>
            {
                lock (gate)
                {
                    if (!calls.TryGetValue(id, out var call))
                        return Error(404, "NotFound", $"Call {id} not found.");
                    foreach (var p in change.ToList())
                        call[p.Key] = p.Value?.DeepClone();
                    return Results.Json(call);
                }
            });
        }

        // The OData subset the add-in writes: contains(toupper(field), 'TEXT') or contains(field, 'text'), joined by and/or,
        // in brackets; field names may have a dot (address.town).
        private class Filter
        {
            private readonly string _s;
            private int _i;

            public Filter(string s) => _s = s;

            public Func<JsonNode, bool> Parse()
            {
                var f = Or();
                Skip();
                if (_i != _s.Length)
                    throw new FormatException("unexpected text at " + _i);
                return f;
            }

            private Func<JsonNode, bool> Or()
            {
                var left = And();
                while (Word("or"))
                {
                    var l = left; var r = And();
                    left = c => l(c) || r(c);
                }
                return left;
            }

            private Func<JsonNode, bool> And()
            {
                var left = Atom();
                while (Word("and"))
                {
                    var l = left; var r = Atom();
                    left = c => l(c) && r(c);
                }
                return left;
            }

            private Func<JsonNode, bool> Atom()
            {
                if (Take("("))
                {
                    var f = Or();
                    Expect(")");
                    return f;
                }
                Expect("contains(");
                var upper = Take("toupper(");
                var start = _i;
                while (_i < _s.Length && (char.IsLetterOrDigit(_s[_i]) || _s[_i] == '.'))
                    _i++;
                var path = _s.Substring(start, _i - start).Split('.');
                if (upper)
                    Expect(")");
                Expect(",");
                Skip();
                Expect("'");
                var text = "";
                while (true)
                {
                    if (_i >= _s.Length)
                        throw new FormatException("unterminated string");
                    if (_s[_i] == '\'' && (_i + 1 >= _s.Length || _s[_i + 1] != '\''))
                        break;
                    text += _s[_i];
                    _i += _s[_i] == '\'' ? 2 : 1;
                }
                _i++;
                Expect(")");
                return c =>
                {
                    var v = path.Aggregate(c, (n, p) => n?[p]);
                    var value = v == null ? "" : (string)v;
                    return (upper ? value.ToUpperInvariant() : value).Contains(text);
                };
            }

            private void Skip()
            {
                while (_i < _s.Length && _s[_i] == ' ')
                    _i++;
            }

            private bool Take(string t)
            {
                Skip();
                if (string.CompareOrdinal(_s, _i, t, 0, t.Length) != 0)
                    return false;
                _i += t.Length;
                return true;
            }

            private bool Word(string w)
            {
                var at = _i;
                if (Take(w + " ") || Take(w + "("))
                {
                    if (_s[_i - 1] == '(')
                        _i--;
                    return true;
                }
                _i = at;
                return false;
            }

            private void Expect(string t)
            {
                if (!Take(t))
                    throw new FormatException($"'{t}' expected at {_i}");
            }
        }
    }
}
