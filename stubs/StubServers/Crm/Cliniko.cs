// Stands in for the Cliniko REST API (CrmAddin.Cliniko) at api.au1.cliniko.com, the shard named by the API key's
// suffix: GET /v1/settings/public (the account's subdomain), GET /v1/{patients|contacts|users}?per_page=&page= (a page
// under a key named after the endpoint), POST /v1/{patients|contacts} (a new record), POST /v1/communications (a call
// logged for a patient). Basic auth with the API key as user name; records come from stubs/data/cliniko.json.
using System.Text;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Cliniko
    {
        public const string Host = "api.au1.cliniko.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var store = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "cliniko.json"))).AsObject();
            var auth = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes((string)store["apiKey"] + ":"));
            store["communications"] = new JsonArray();
            var next = 5000;
            var gate = new object();
            var v1 = app.MapGroup("/v1").RequireHost(Host).AddEndpointFilter(async (ctx, nextFilter) =>
                ctx.HttpContext.Request.Headers.Authorization.ToString() == auth
                    ? await nextFilter(ctx)
                    : Results.Json(new { message = "Unauthorized" }, statusCode: 401));

            v1.MapGet("/settings/public", () => Results.Json(new JsonObject { ["account"] = new JsonObject { ["subdomain"] = (string)store["subdomain"] } }));

            v1.MapGet("/{entity}", (string entity, int per_page, int page) =>
            {
                if (!new[] { "patients", "contacts", "users" }.Contains(entity))
                    return Results.NotFound();
                lock (gate)
                    return Results.Json(new JsonObject { [entity] = new JsonArray(store[entity].AsArray().Skip((page - 1) * per_page).Take(per_page).Select(r => r.DeepClone()).ToArray()) });
            });

            v1.MapPost("/{entity}", async (string entity, HttpRequest r) =>
            {
                if (!new[] { "patients", "contacts", "communications" }.Contains(entity))
                    return Results.NotFound();
                var record = (await JsonNode.ParseAsync(r.Body)).AsObject();
                if (entity != "communications" && string.IsNullOrEmpty((string)record["last_name"]))
                    return Results.Json(new { errors = new { last_name = new[] { "can't be blank" } } }, statusCode: 422);
                if (entity == "communications" && !store["patients"].AsArray().Any(p => (string)p["id"] == (string)record["patient_id"]))
                    return Results.Json(new { errors = new { patient_id = new[] { "is not a patient" } } }, statusCode: 422);
                lock (gate)
                {
                    record["id"] = (++next).ToString();
                    store[entity].AsArray().Add(record);
                    return Results.Json(record, statusCode: 201);
                }
            });
        }
    }
}
