// Stands in for the Street open API (CrmAddin.Street) at street.co.uk: GET /open-api/v1/{resource} (JSON:API pages
// by page[number]/page[size], filtered by filter[email_address], filter[telephone_number] or filter[updated_from]) and
// GET /open-api/v1/{resource}/{id}, POST /open-api/v1/{resource} (a note or enquiry, added to the store). The Bearer token must match; the records come from stubs/data/street.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Street
    {
        public const string Host = "street.co.uk";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "street.json"))).AsObject();
            var api = app.MapGroup("/open-api/v1").RequireHost(Host)
                .AddEndpointFilter(async (ctx, next) =>
                    ctx.HttpContext.Request.Headers.Authorization == "Bearer " + (string)data["token"]
                        ? await next(ctx)
                        : Results.Json(new JsonObject { ["errors"] = new JsonArray(new JsonObject { ["title"] = "Unauthenticated." }) }, statusCode: 401));

            api.MapGet("/{resource}", (string resource, HttpRequest http) =>
            {
                var q = http.Query;
                var items = Items(data, resource).Where(i =>
                    (q["filter[email_address]"].Count == 0 || Values(i, "email_addresses").Any(e => string.Equals(e, q["filter[email_address]"], StringComparison.OrdinalIgnoreCase)))
                    && (q["filter[telephone_number]"].Count == 0 || Values(i, "telephone_numbers").Any(t => Digits(t) == Digits(q["filter[telephone_number]"])))
                    && (q["filter[updated_from]"].Count == 0 || DateTime.Parse((string)i["attributes"]["updated_at"]).ToUniversalTime() >= DateTime.Parse(q["filter[updated_from]"]).ToUniversalTime()));
                if (int.TryParse(q["page[number]"], out var page) && int.TryParse(q["page[size]"], out var size))
                    items = items.Skip((page - 1) * size).Take(size);
                return Results.Json(new JsonObject { ["data"] = new JsonArray(items.Select(i => i.DeepClone()).ToArray()) });
            });

            api.MapGet("/{resource}/{id}", (string resource, string id) =>
            {
                var item = Items(data, resource).FirstOrDefault(i => (string)i["id"] == id);
                return item == null ? Results.NotFound() : Results.Json(new JsonObject { ["data"] = item.DeepClone() });
            });

            // A new record (a logged call's note, an enquiry) is kept in the store under a new id.
            api.MapPost("/{resource}", (string resource, JsonObject body) =>
            {
                var item = body["data"].AsObject();
                lock (data)
                {
                    var list = data[resource] as JsonArray ?? (JsonArray)(data[resource] = new JsonArray());
                    item["id"] = resource + "-" + (list.Count + 1);
                    list.Add(item.DeepClone());
                }
                return Results.Json(new JsonObject { ["data"] = item.DeepClone() }, statusCode: 201);
            });
        }

        private static IEnumerable<JsonNode> Items(JsonObject data, string resource) =>
            (data[resource] as JsonArray ?? new JsonArray()).AsEnumerable();

        private static IEnumerable<string> Values(JsonNode item, string list) =>
            (item["attributes"][list] as JsonArray ?? new JsonArray()).Select(v => (string)v["value"]);

        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());
    }
}
