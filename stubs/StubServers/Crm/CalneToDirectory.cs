// Stands in for the shared address book of a CalneTo phone system (CrmAddin.X2Contacts, through Device.CalneTo's RestClient), on the
// same server as CalneTo.cs: /api/1/contacts/search/{term} (name, company or number), POST /contacts and PUT /contacts/{id}/
// (form fields), DELETE /contacts/{id}, and a contact's numbers, emails and addresses (GET/POST, PUT/DELETE by index).
// Every request carries a user's api_key (stubs/data/calneto.json); a contact with no name is refused with
// {code, message, messages:{validation_exception:{field:[...]}}}. The entries come from stubs/data/calnetodirectory.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class CalneToDirectory
    {
        public static void Map(WebApplication app, string dataDir)
        {
            var keys = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "calneto.json")))["users"].AsArray().Select(u => (string)u["api_key"]).ToHashSet();
            var contacts = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "calnetodirectory.json")))["contacts"].AsArray();
            var kinds = new Dictionary<string, string[]>
            {
                ["numbers"] = new[] { "type", "number" },
                ["emails"] = new[] { "type", "email" },
                ["addresses"] = new[] { "number", "street", "city", "county", "postcode", "country" },
            };
            var api = app.MapGroup("/api/1/contacts").RequireHost(CalneTo.Host).AddEndpointFilter(async (ctx, next) =>
                keys.Contains((string)ctx.HttpContext.Request.Query["api_key"]) ? await next(ctx)
                    : Results.Json(new JsonObject { ["code"] = "server.session.auth_failed", ["message"] = "Invalid API key" }, statusCode: 400));

            JsonNode Find(string id) => contacts.FirstOrDefault(c => (string)c["contact_id"] == id);
            IResult One(JsonNode c) => c == null ? Results.NotFound() : Results.Json(new JsonObject { ["data"] = new JsonObject { ["contact"] = c.DeepClone() } });
            string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray()).TrimStart('0');
            async Task<JsonObject> Form(HttpRequest rq, IEnumerable<string> fields)
            {
                var form = await rq.ReadFormAsync();
                return new JsonObject(fields.Select(f => KeyValuePair.Create(f, (JsonNode)JsonValue.Create((string)form[f] ?? ""))));
            }

            api.MapGet("/search/{term}", (string term) =>
            {
                var found = contacts.Where(c => new[] { "first_name", "last_name", "display_name", "company" }.Any(f => ((string)c[f] ?? "").Contains(term, StringComparison.OrdinalIgnoreCase))
                    || (!term.Any(char.IsLetter) && Digits(term).Length > 0 && c["numbers"].AsArray().Any(n => Digits((string)n["number"]) is var d && d.Length > 0 && (d.EndsWith(Digits(term)) || Digits(term).EndsWith(d)))));
                return Results.Json(new JsonObject { ["data"] = new JsonObject { ["contacts"] = new JsonArray(found.Select(c => c.DeepClone()).ToArray()) } });
            });

            async Task<IResult> Save(HttpRequest rq, string id)
            {
                var c = id == null ? new JsonObject { ["contact_id"] = Guid.NewGuid().ToString("N"), ["numbers"] = new JsonArray(), ["emails"] = new JsonArray(), ["addresses"] = new JsonArray() } : Find(id)?.AsObject();
                if (c == null)
                    return Results.NotFound();
                var v = await Form(rq, new[] { "title", "first_name", "last_name", "display_name", "job_title", "department", "website", "company" });
                if (new[] { "first_name", "last_name", "display_name" }.All(f => string.IsNullOrWhiteSpace((string)v[f])))
                    return Results.Json(new JsonObject
                    {
                        ["code"] = "server.validation", ["message"] = "Validation failed",
                        ["messages"] = new JsonObject { ["validation_exception"] = new JsonObject { ["first_name"] = new JsonArray("A first name, last name or display name is required") } }
                    }, statusCode: 400);
                foreach (var p in v)
                    c[p.Key] = p.Value.DeepClone();
                if (id == null)
                    contacts.Add(c);
                return One(c);
            }
            api.MapPost("", (HttpRequest rq) => Save(rq, null));
            api.MapPut("/{id}", (HttpRequest rq, string id) => Save(rq, id));
            api.MapDelete("/{id}", (string id) =>
            {
                var c = Find(id);
                if (c == null)
                    return Results.NotFound();
                contacts.Remove(c);
                return One(c);
            });

            // A contact's details, addressed by their position in the list.
            api.MapGet("/{id}/{kind}", (string id, string kind) =>
                Find(id) is JsonNode c && kinds.ContainsKey(kind) ? Results.Json(new JsonObject { ["data"] = new JsonObject { [kind] = c[kind].DeepClone() } }) : Results.NotFound());
            api.MapPost("/{id}/{kind}", async (HttpRequest rq, string id, string kind) =>
            {
                if (Find(id) is not JsonNode c || !kinds.ContainsKey(kind))
                    return Results.NotFound();
                c[kind].AsArray().Add(await Form(rq, kinds[kind]));
                return One(c);
            });
            api.MapPut("/{id}/{kind}/{index:int}", async (HttpRequest rq, string id, string kind, int index) =>
            {
                if (Find(id) is not JsonNode c || !kinds.ContainsKey(kind) || index >= c[kind].AsArray().Count)
                    return Results.NotFound();
                c[kind][index] = await Form(rq, kinds[kind]);
                return One(c);
            });
            api.MapDelete("/{id}/{kind}/{index:int}", (string id, string kind, int index) =>
            {
                if (Find(id) is not JsonNode c || !kinds.ContainsKey(kind) || index >= c[kind].AsArray().Count)
                    return Results.NotFound();
                c[kind].AsArray().RemoveAt(index);
                return One(c);
            });
        }
    }
}
