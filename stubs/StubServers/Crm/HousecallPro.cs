// Stands in for the Housecall Pro public API (api.housecallpro.com) that CrmAddin.HousecallPro calls with
// "Authorization: Token <api key>": company, customers (search, get, create, addresses), employees, and jobs,
// leads and estimates listed by customer or employee; new jobs from calls. Records come from stubs/data/housecallpro.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class HousecallPro
    {
        public const string Host = "api.housecallpro.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var store = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "housecallpro.json"))).AsObject();
            var apiKey = (string)store["apiKey"];
            var next = 100;
            var host = app.MapGroup("").RequireHost(Host).AddEndpointFilter(async (ctx, nextFilter) =>
                ctx.HttpContext.Request.Headers.Authorization.ToString() == "Token " + apiKey
                    ? await nextFilter(ctx)
                    : Results.Json(new { message = "Invalid API key" }, statusCode: 401));

            JsonArray Records(string kind) => store[kind].AsArray();

            host.MapGet("/company", () => Results.Text(store["company"].ToJsonString(), "application/json"));

            host.MapGet("/customers", (HttpRequest r) =>
            {
                var q = (string)r.Query["q"] ?? "";
                var digits = new string(q.Where(char.IsDigit).ToArray());
                return Page(r, "customers", Records("customers").Where(c =>
                    new[] { "first_name", "last_name", "company", "email", "notes" }.Any(f => ((string)c[f])?.Contains(q, StringComparison.OrdinalIgnoreCase) == true)
                    || digits.Length > 0 && new[] { "mobile_number", "home_number", "work_number" }.Any(f => ((string)c[f])?.Contains(digits) == true)));
            });

            host.MapGet("/customers/{id}", (string id) =>
                Records("customers").FirstOrDefault(c => (string)c["id"] == id) is JsonNode c
                    ? Results.Text(c.ToJsonString(), "application/json")
                    : Results.Json(new { message = "Customer not found" }, statusCode: 404));

            host.MapPost("/customers", async (HttpRequest r) =>
            {
                var customer = (await JsonNode.ParseAsync(r.Body)).AsObject();
                customer["id"] = "cus_" + Interlocked.Increment(ref next);
                customer["addresses"] ??= new JsonArray();
                Records("customers").Add(customer);
                return Results.Text(customer.ToJsonString(), "application/json", statusCode: 201);
            });

            host.MapGet("/customers/{id}/addresses", (string id, HttpRequest r) =>
                Page(r, "addresses", Records("customers").FirstOrDefault(c => (string)c["id"] == id)?["addresses"]?.AsArray() ?? new JsonArray()));

            host.MapGet("/employees", (HttpRequest r) => Page(r, "employees", Records("employees")));

            foreach (var kind in new[] { "jobs", "leads", "estimates" })
            {
                host.MapGet("/" + kind, (HttpRequest r) =>
                {
                    var customer = (string)r.Query["customer_id"];
                    var employee = (string)r.Query["employee_ids"];
                    return Page(r, kind, Records(kind).Where(j =>
                        (customer == null || (string)j["customer_id"] == customer)
                        && (employee == null || j["employee_ids"]?.AsArray().Any(e => (string)e == employee) == true)));
                });
            }

            host.MapPost("/jobs", async (HttpRequest r) =>
            {
                var body = (await JsonNode.ParseAsync(r.Body)).AsObject();
                var customerId = (string)body["customer_id"];
                if (Records("customers").All(c => (string)c["id"] != customerId))
                    return Results.Json(new { message = "job - customer_id was not valid" }, statusCode: 422);
                var job = new JsonObject
                {
                    ["id"] = "job_" + Interlocked.Increment(ref next),
                    ["customer_id"] = customerId,
                    ["address_id"] = (string)body["address_id"],
                    ["employee_ids"] = new JsonArray(),
                    ["description"] = (string)body["customer_notes"],
                    ["invoice_number"] = Interlocked.Increment(ref next).ToString(),
                    ["schedule"] = new JsonObject { ["scheduled_start"] = body["schedule"]?["start_time"]?.DeepClone() },
                };
                Records("jobs").Add(job);
                return Results.Text(job.ToJsonString(), "application/json", statusCode: 201);
            });
        }

        // One page of the list, in the paged shape {page, page_size, total_pages, total_items, <kind>: [...]}.
        private static IResult Page(HttpRequest r, string kind, IEnumerable<JsonNode> records)
        {
            var all = records.ToArray();
            var page = int.TryParse(r.Query["page"], out var p) && p > 0 ? p : 1;
            var size = int.TryParse(r.Query["page_size"], out var s) && s > 0 ? s : 10;
            var result = new JsonObject
            {
                ["page"] = page,
                ["page_size"] = size,
                ["total_pages"] = Math.Max(1, (all.Length + size - 1) / size),
                ["total_items"] = all.Length,
                [kind] = new JsonArray(all.Skip((page - 1) * size).Take(size).Select(n => n.DeepClone()).ToArray()),
            };
            return Results.Text(result.ToJsonString(), "application/json");
        }
    }
}
