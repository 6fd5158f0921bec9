// Stands in for the Gorgias REST API (CrmAddin.Gorgias) at https://acme.gorgias.com/api/, signed with HTTP Basic
// (account e-mail and API key): GET customers/{id}/, GET customers?cursor=&limit= (pages as { data, meta.next_cursor }),
// POST search (customer profiles whose name, e-mail or channel address holds the term), POST customers and POST tickets.
// Customers and tickets come from stubs/data/gorgias.json.
using System.Text;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Gorgias
    {
        public const string Host = "acme.gorgias.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "gorgias.json"))).AsObject();
            var customers = data["customers"].AsArray();
            var tickets = data["tickets"].AsArray();
            var basic = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes((string)data["username"] + ":" + (string)data["apiKey"]));
            var gate = new object();
            var next = 5000;
            IResult Error(int status, string message) => Results.Json(new JsonObject { ["error"] = new JsonObject { ["msg"] = message } }, statusCode: status);
            static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());

            var api = app.MapGroup("/api").RequireHost(Host).AddEndpointFilter(async (ctx, n) =>
                ctx.HttpContext.Request.Headers.Authorization == basic ? await n(ctx) : Error(401, "Unauthorized"));

            api.MapGet("/customers/{id}/", (string id) =>
            {
                lock (gate)
                {
                    var c = customers.FirstOrDefault(x => x["id"]?.ToString() == id);
                    return c == null ? Error(404, "Resource not found.") : Results.Json(c.DeepClone());
                }
            });

            // The cursor is the position of the next page in the store.
            api.MapGet("/customers", (string cursor, int? limit) =>
            {
                lock (gate)
                {
                    var start = int.TryParse(cursor, out var s) ? s : 0;
                    var count = Math.Max(limit ?? 30, 1);
                    var page = customers.Skip(start).Take(count).Select(c => (JsonNode)new JsonObject { ["id"] = c["id"].DeepClone(), ["name"] = (string)c["name"] }).ToArray();
                    return Results.Json(new JsonObject
                    {
                        ["data"] = new JsonArray(page),
                        ["meta"] = new JsonObject { ["next_cursor"] = start + count < customers.Count ? (start + count).ToString() : null }
                    });
                }
            });

            api.MapPost("/search", (JsonObject body) =>
            {
                var term = ((string)body["search"] ?? "").Trim();
                var limit = (int?)body["search_limit"] ?? 10;
                if ((string)body["object_type"] != "customer_profile" || term.Length == 0)
                    return Error(400, "Invalid search.");
                var digits = Digits(term);
                bool Holds(string v) => !string.IsNullOrEmpty(v) && (v.Contains(term, StringComparison.OrdinalIgnoreCase)
                    || (digits.Length > 5 && Digits(v).EndsWith(digits[^Math.Min(9, digits.Length)..])));
                lock (gate)
                {
                    var hits = customers.Where(c => Holds((string)c["name"]) || Holds((string)c["email"])
                        || c["channels"].AsArray().Any(ch => Holds((string)ch["address"])));
                    return Results.Json(new JsonObject { ["data"] = new JsonArray(hits.Take(limit).Select(c => (JsonNode)new JsonObject { ["id"] = c["id"].DeepClone(), ["name"] = (string)c["name"] }).ToArray()) });
                }
            });

            api.MapPost("/customers", (JsonObject body) =>
            {
                if (string.IsNullOrWhiteSpace((string)body["name"]) && string.IsNullOrWhiteSpace((string)body["email"]))
                    return Error(400, "A customer needs a name or an e-mail.");
                lock (gate)
                {
                    var c = body.DeepClone().AsObject();
                    c["id"] = ++next;
                    c["channels"] ??= new JsonArray();
                    c["integrations"] = new JsonObject();
                    customers.Add(c);
                    return Results.Json(c.DeepClone(), statusCode: 201);
                }
            });

            api.MapPost("/tickets", (JsonObject body) =>
            {
                lock (gate)
                {
                    var customerId = body["customer"]?["id"]?.ToString();
                    if (customerId == null || !customers.Any(c => c["id"]?.ToString() == customerId))
                        return Error(400, "Customer not found.");
                    var t = body.DeepClone().AsObject();
                    t["id"] = ++next;
                    t["created_datetime"] = DateTime.UtcNow.ToString("o");
                    tickets.Add(t);
                    return Results.Json(t.DeepClone(), statusCode: 201);
                }
            });

            // Not called by the add-in: lets a test read what was logged.
            api.MapGet("/tickets", (string customer_id) =>
            {
                lock (gate)
                    return Results.Json(new JsonObject { ["data"] = new JsonArray(tickets.Where(t => t["customer"]?["id"]?.ToString() == customer_id).Select(t => t.DeepClone()).ToArray()) });
            });
        }
    }
}
