// Stands in for the Autotask REST API (atservicesrest/v1.0) that CrmAddin.Autotask calls: GET zoneInformation?user=
// on webservices.autotask.net (its zone's API and web addresses), then on the zone host, signed in with the UserName,
// Secret and ApiIntegrationCode headers: {Entity}/query (POST {filter:[...]} with eq/noteq/gt/gte/lt/lte/beginsWith/
// endsWith/contains/exist/notExist/in/notIn and and/or groups) for Companies, Contacts, Resources, Countries;
// {Entity}/entityInformation, Companies/entityInformation/fields (company types), POST Companies,
// Companies/{id}/Contacts and Companies/{id}/Notes. Users and records come from stubs/data/autotask.json; creates add to it.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Autotask
    {
        public const string Host = "webservices.autotask.net";
        public const string ZoneHost = "webservices16.autotask.net";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "autotask.json"))).AsObject();
            var sync = new object();
            app.MapGet("/atservicesrest/v1.0/zoneInformation", (string user) => Results.Json(new JsonObject
            {
                ["zoneName"] = "Pre-Release", ["url"] = $"https://{ZoneHost}/ATServicesRest/", ["webUrl"] = "https://ww16.autotask.net/", ["ci"] = 42
            })).RequireHost(Host);

            var api = app.MapGroup("/ATServicesRest/v1.0").RequireHost(ZoneHost).AddEndpointFilter(async (ctx, next) =>
            {
                var h = ctx.HttpContext.Request.Headers;
                return data["users"].AsArray().Any(u => (string)u["userName"] == h["UserName"] && (string)u["secret"] == h["Secret"])
                    && h["ApiIntegrationCode"] == (string)data["integrationCode"]
                    ? await next(ctx)
                    : Results.Json(new JsonObject { ["errors"] = new JsonArray("Unauthorized") }, statusCode: 401);
            });

            api.MapPost("/{entity}/query", async (string entity, HttpRequest request) =>
            {
                var search = (await JsonNode.ParseAsync(request.Body)).AsObject();
                var filters = Prop(search, "filter")?.AsArray() ?? new JsonArray();
                var max = (int?)Prop(search, "maxRecords") ?? 500;
                lock (sync)
                {
                    var items = Store(data, entity).Select(r => r.AsObject()).Where(r => filters.All(f => Matches(r, f.AsObject()))).Take(max).ToArray();
                    return Results.Json(new JsonObject
                    {
                        ["items"] = new JsonArray(items.Select(r => r.DeepClone()).ToArray()),
                        ["pageDetails"] = new JsonObject { ["count"] = items.Length, ["requestCount"] = 500, ["prevPageUrl"] = null, ["nextPageUrl"] = null }
                    });
                }
            });
            api.MapGet("/{entity}/entityInformation", (string entity) => Results.Json(new JsonObject
            {
                ["info"] = new JsonObject { ["name"] = entity.TrimEnd('s').Replace("Companie", "Company"), ["canCreate"] = true, ["canQuery"] = true, ["userAccessForCreate"] = "All", ["userAccessForQuery"] = "All" }
            }));
            api.MapGet("/Companies/entityInformation/fields", () => Results.Json(new JsonObject
            {
                ["fields"] = new JsonArray(new JsonObject { ["name"] = "companyType", ["dataType"] = "integer", ["isPickList"] = true, ["picklistValues"] = data["companyTypes"].DeepClone() })
            }));
            api.MapPost("/Companies", async (HttpRequest request) => Create(data, sync, "companies", await JsonNode.ParseAsync(request.Body), null));
            api.MapPost("/Companies/{id:long}/Contacts", async (long id, HttpRequest request) => Create(data, sync, "contacts", await JsonNode.ParseAsync(request.Body), id));
            api.MapPost("/Companies/{id:long}/Notes", async (long id, HttpRequest request) => Create(data, sync, "companyNotes", await JsonNode.ParseAsync(request.Body), id));
        }

        private static JsonArray Store(JsonObject data, string entity) =>
            (data.FirstOrDefault(p => p.Key.Equals(entity, StringComparison.OrdinalIgnoreCase)).Value ?? new JsonArray()).AsArray();

        private static IResult Create(JsonObject data, object sync, string entity, JsonNode body, long? companyId)
        {
            lock (sync)
            {
                var store = Store(data, entity);
                var record = new JsonObject(body.AsObject().Select(p => KeyValuePair.Create(char.ToLowerInvariant(p.Key[0]) + p.Key.Substring(1), p.Value?.DeepClone())));
                var id = data.Select(p => p.Value).OfType<JsonArray>().SelectMany(a => a).Select(r => (long?)Prop(r.AsObject(), "id") ?? 0).DefaultIfEmpty(0).Max() + 1;
                record["id"] = id;
                if (companyId != null)
                    record["companyID"] = companyId;
                record["createDate"] = DateTime.UtcNow.ToString("o");
                record["lastActivityDate"] = DateTime.UtcNow.ToString("o");
                store.Add(record);
                return Results.Json(new JsonObject { ["itemId"] = id });
            }
        }

        private static JsonNode Prop(JsonObject o, string name) => o.FirstOrDefault(p => p.Key.Equals(name, StringComparison.OrdinalIgnoreCase)).Value;

        private static bool Matches(JsonObject record, JsonObject filter)
        {
            var op = (string)Prop(filter, "op");
            if (op == "and" || op == "or")
            {
                var items = (Prop(filter, "items")?.AsArray() ?? new JsonArray()).Select(i => Matches(record, i.AsObject()));
                return op == "and" ? items.All(b => b) : items.Any(b => b);
            }
            var value = Prop(record, (string)Prop(filter, "field"));
            var text = value == null ? null : value.GetValueKind() == JsonValueKind.String ? (string)value : value.ToJsonString();
            var wanted = Prop(filter, "value");
            var want = wanted == null ? null : wanted.GetValueKind() == JsonValueKind.String ? (string)wanted : wanted.ToJsonString();
            switch (op)
            {
                case "exist": return !string.IsNullOrEmpty(text);
                case "notExist": return string.IsNullOrEmpty(text);
                case "in": return wanted.AsArray().Any(w => w.ToJsonString().Trim('"') == text);
                case "notIn": return !wanted.AsArray().Any(w => w.ToJsonString().Trim('"') == text);
            }
            if (text == null)
                return false;
            switch (op)
            {
                case "eq": return string.Equals(text, want, StringComparison.OrdinalIgnoreCase);
                case "noteq": return !string.Equals(text, want, StringComparison.OrdinalIgnoreCase);
                case "beginsWith": return text.StartsWith(want, StringComparison.OrdinalIgnoreCase);
                case "endsWith": return text.EndsWith(want, StringComparison.OrdinalIgnoreCase);
                case "contains": return text.Contains(want, StringComparison.OrdinalIgnoreCase);
            }
            var cmp = DateTime.TryParse(text, out var a) && DateTime.TryParse(want, out var b)
                ? a.ToUniversalTime().CompareTo(b.ToUniversalTime())
                : decimal.TryParse(text, out var x) && decimal.TryParse(want, out var y) ? x.CompareTo(y) : string.CompareOrdinal(text, want);
            return op switch { "gt" => cmp > 0, "gte" => cmp >= 0, "lt" => cmp < 0, "lte" => cmp <= 0, _ => false };
        }
    }
}
