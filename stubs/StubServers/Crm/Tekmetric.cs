// Stands in for the Tekmetric API (https://shop.tekmetric.com/api/v1/) that CrmAddin.Tekmetric calls: POST
// oauth/token (client-credentials form) -> bearer token; GET shops, shops/{id} (the client's shops); GET customers
// (shop, search | updatedDateStart | deletedDateStart, page, size) -> {content, last}, customers/{id}, POST customers
// -> {data: customer}; POST appointments -> {data: id}, GET appointments/{id} for checking. Errors: {message}.
// Data: stubs/data/tekmetric.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Tekmetric
    {
        public const string Host = "shop.tekmetric.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "tekmetric.json")));
            var clients = data["clients"].AsObject();
            var shops = data["shops"].AsArray().Select(s => s.AsObject()).ToList();
            var customers = data["customers"].AsArray().Select(c => c.AsObject()).ToList();
            var appointments = new List<JsonObject>();
            var tokens = new Dictionary<string, JsonArray>();

            app.MapPost("/api/v1/oauth/token", async (HttpRequest http) =>
            {
                var form = await http.ReadFormAsync();
                var client = clients[(string)form["client_id"] ?? ""];
                if (form["grant_type"] != "client_credentials" || client == null || (string)client["secret"] != form["client_secret"])
                    return Results.Json(new JsonObject { ["error"] = "invalid_client" }, statusCode: 401);
                var token = Guid.NewGuid().ToString("N");
                lock (tokens)
                    tokens[token] = client["shops"].AsArray();
                return Results.Json(new JsonObject { ["access_token"] = token, ["token_type"] = "bearer", ["scope"] = "shops" });
            }).RequireHost(Host);

            var api = app.MapGroup("/api/v1").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
            {
                var auth = ctx.HttpContext.Request.Headers.Authorization.ToString();
                JsonArray allowed = null;
                lock (tokens)
                    if (auth.StartsWith("Bearer ") && tokens.TryGetValue(auth.Substring(7), out allowed))
                        ctx.HttpContext.Items["shops"] = allowed.Select(s => (long)s).ToList();
                return allowed != null ? await next(ctx) : Error("Invalid access token", 401);
            });
            bool Mine(HttpContext ctx, long shop) => ((List<long>)ctx.Items["shops"]).Contains(shop);

            api.MapGet("/shops", (HttpContext ctx) => Results.Json(new JsonArray(shops.Where(s => Mine(ctx, (long)s["id"])).Select(s => s.DeepClone()).ToArray())));
            api.MapGet("/shops/{id}", (HttpContext ctx, string id) =>
                shops.FirstOrDefault(s => s["id"].ToString() == id && Mine(ctx, (long)s["id"])) is JsonObject s ? Results.Json(s) : Error("Access to shop " + id + " is denied", 403));
            api.MapGet("/customers", (HttpContext ctx, long shop, string search, string updatedDateStart, string deletedDateStart, int page, int size) =>
            {
                if (!Mine(ctx, shop))
                    return Error("Access to shop " + shop + " is denied", 403);
                IEnumerable<JsonObject> found;
                lock (customers)
                    found = customers.Where(c => (long)c["shopId"] == shop).ToList();
                if (deletedDateStart != null)
                    found = found.Where(c => c["deletedDate"] != null && DateTime.Parse((string)c["deletedDate"]).ToUniversalTime() >= DateTime.Parse(deletedDateStart).ToUniversalTime());
                else
                    found = found.Where(c => c["deletedDate"] == null);
                if (updatedDateStart != null)
                    found = found.Where(c => DateTime.Parse((string)c["updatedDate"]).ToUniversalTime() >= DateTime.Parse(updatedDateStart).ToUniversalTime());
                if (!string.IsNullOrEmpty(search))
                    found = found.Where(c => Matches(c, search));
                var all = found.ToList();
                return Results.Json(new JsonObject
                {
                    ["content"] = new JsonArray(all.Skip(page * size).Take(size).Select(c => c.DeepClone()).ToArray()),
                    ["last"] = (page + 1) * size >= all.Count
                });
            });
            api.MapGet("/customers/{id}", (HttpContext ctx, long id) =>
            {
                lock (customers)
                    return customers.FirstOrDefault(c => (long)c["id"] == id && Mine(ctx, (long)c["shopId"])) is JsonObject c ? Results.Json(c) : Error("Customer not found", 404);
            });
            api.MapPost("/customers", async (HttpContext ctx) =>
            {
                var body = JsonNode.Parse(await new StreamReader(ctx.Request.Body).ReadToEndAsync()).AsObject();
                var shop = long.Parse((string)body["shopId"] ?? "0");
                if (!Mine(ctx, shop))
                    return Error("Access to shop " + shop + " is denied", 403);
                if (string.IsNullOrEmpty((string)body["firstName"]))
                    return Error("First name is required", 400);
                var now = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");
                var business = (int?)body["customerTypeId"] == 2;
                var customer = new JsonObject
                {
                    ["shopId"] = shop,
                    ["firstName"] = (string)body["firstName"],
                    ["lastName"] = (string)body["lastName"],
                    ["contactFirstName"] = (string)body["contactFirstName"],
                    ["contactLastName"] = (string)body["contactLastName"],
                    // The app sends only the primary e-mail and bare phone numbers; the API keeps them as its own shapes.
                    ["email"] = (string)body["email"]?.AsArray().FirstOrDefault(),
                    ["phone"] = new JsonArray((body["phone"]?.AsArray() ?? new JsonArray()).Select((p, i) => (JsonNode)new JsonObject { ["number"] = (string)p, ["type"] = i == 0 ? "Primary" : "Other " + i }).ToArray()),
                    ["address"] = body["address"]?.DeepClone(),
                    ["notes"] = (string)body["notes"],
                    ["customerType"] = new JsonObject { ["id"] = business ? 2 : 1, ["code"] = business ? "BUSINESS" : "CUSTOMER", ["name"] = business ? "Business" : "Customer" },
                    ["createdDate"] = now,
                    ["updatedDate"] = now
                };
                lock (customers)
                {
                    customer["id"] = customers.Max(c => (long)c["id"]) + 1;
                    customers.Add(customer);
                }
                return Results.Json(new JsonObject { ["type"] = "SUCCESS", ["message"] = "Customer created", ["data"] = customer.DeepClone() });
            });
            api.MapPost("/appointments", async (HttpContext ctx) =>
            {
                var body = JsonNode.Parse(await new StreamReader(ctx.Request.Body).ReadToEndAsync()).AsObject();
                if (!Mine(ctx, (long)body["shopId"]))
                    return Error("Access to shop " + body["shopId"] + " is denied", 403);
                lock (appointments)
                {
                    body["id"] = 9001L + appointments.Count;
                    appointments.Add(body);
                    return Results.Json(new JsonObject { ["type"] = "SUCCESS", ["message"] = "Appointment created", ["data"] = (long)body["id"] });
                }
            });
            api.MapGet("/appointments/{id}", (long id) =>
            {
                lock (appointments)
                    return appointments.FirstOrDefault(a => (long)a["id"] == id) is JsonObject a ? Results.Json(a) : Error("Appointment not found", 404);
            });
        }

        private static IResult Error(string message, int status) => Results.Json(new JsonObject { ["type"] = "ERROR", ["message"] = message }, statusCode: status);

        private static bool Matches(JsonObject c, string search)
        {
            var digits = new string(search.Where(char.IsDigit).ToArray());
            if (digits.Length > 6 && c["phone"].AsArray().Any(p => new string(((string)p["number"]).Where(char.IsDigit).ToArray()).EndsWith(digits.Substring(digits.Length - 7))))
                return true;
            return new[] { "firstName", "lastName", "email" }.Any(f => ((string)c[f] ?? "").Contains(search, StringComparison.OrdinalIgnoreCase));
        }
    }
}
