// Stands in for Fortellis and its Elead customers API (CrmAddin.Elead): the client-credentials token endpoint
// (identity.fortellis.io, issues a bearer token for the registered client), the solution's subscriptions
// (subscriptions.fortellis.io) and the customers API of the test environment (api.fortellis.io/cdk-test/sales/v1/elead/
// customers: POST search?page=&pageSize= with {firstName,lastName,phoneNumber,emailAddress}, GET {id}, POST / to add).
// Errors are {code, message}. The store comes from stubs/data/elead.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Elead
    {
        public const string Host = "api.fortellis.io";
        public const string IdentityHost = "identity.fortellis.io";
        public const string SubscriptionsHost = "subscriptions.fortellis.io";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "elead.json"))).AsObject();
            var customers = data["customers"].AsArray();
            var tokens = new HashSet<string>();
            var gate = new object();

            app.MapPost("/oauth2/{server}/v1/token", (HttpRequest http) =>
            {
                var f = http.Form;
                if (f["grant_type"] != "client_credentials" || f["client_id"] != (string)data["clientId"] || f["client_secret"] != (string)data["clientSecret"])
                    return Results.Json(new JsonObject { ["error"] = "invalid_client", ["error_description"] = "Client authentication failed" }, statusCode: 401);
                var token = Guid.NewGuid().ToString("N");
                lock (gate)
                    tokens.Add(token);
                return Results.Json(new JsonObject { ["access_token"] = token, ["token_type"] = "Bearer", ["expires_in"] = 3600, ["scope"] = (string)f["scope"] });
            }).RequireHost(IdentityHost).DisableAntiforgery();

            Func<EndpointFilterInvocationContext, EndpointFilterDelegate, ValueTask<object>> bearer = async (ctx, next) =>
            {
                var auth = (string)ctx.HttpContext.Request.Headers.Authorization;
                bool ok;
                lock (gate)
                    ok = auth != null && auth.StartsWith("Bearer ") && tokens.Contains(auth.Substring(7));
                return ok ? await next(ctx) : Results.Json(new JsonObject { ["code"] = "401", ["message"] = "Invalid token" }, statusCode: 401);
            };

            app.MapGet("/v1/solution/subscriptions", () => Results.Json(new JsonObject { ["subscriptions"] = data["subscriptions"].DeepClone() }))
                .RequireHost(SubscriptionsHost).AddEndpointFilter((ctx, next) => bearer(ctx, next));

            var api = app.MapGroup("/cdk-test/sales/v1/elead/customers").RequireHost(Host).AddEndpointFilter((ctx, next) => bearer(ctx, next));

            api.MapPost("/search", (int page, int pageSize, JsonObject body) =>
            {
                var digits = new string(((string)body["phoneNumber"] ?? "").Where(char.IsDigit).ToArray());
                lock (gate)
                {
                    var hits = customers.Where(c =>
                        (string.IsNullOrEmpty((string)body["firstName"]) || ((string)c["firstName"]).StartsWith((string)body["firstName"], StringComparison.OrdinalIgnoreCase))
                        && (string.IsNullOrEmpty((string)body["lastName"]) || ((string)c["lastName"]).StartsWith((string)body["lastName"], StringComparison.OrdinalIgnoreCase))
                        && (digits == "" || c["phones"].AsArray().Any(p => digits.EndsWith((string)p["number"])))
                        && (string.IsNullOrEmpty((string)body["emailAddress"]) || c["emails"].AsArray().Any(e => string.Equals((string)e["address"], (string)body["emailAddress"], StringComparison.OrdinalIgnoreCase)))).ToList();
                    var pages = Math.Max(1, (hits.Count + pageSize - 1) / pageSize);
                    return Results.Json(new JsonObject
                    {
                        ["items"] = new JsonArray(hits.Skip((page - 1) * pageSize).Take(pageSize).Select(c => c.DeepClone()).ToArray()),
                        ["pageNumber"] = page,
                        ["totalPages"] = pages,
                        ["totalItems"] = hits.Count
                    });
                }
            });

            api.MapGet("/{id}", (string id) =>
            {
                lock (gate)
                    return customers.FirstOrDefault(c => (string)c["id"] == id) is JsonNode c ? Results.Json(c) : Results.Json(new JsonObject { ["code"] = "404", ["message"] = "Customer not found" }, statusCode: 404);
            });

            api.MapPost("/", (JsonObject body) =>
            {
                lock (gate)
                {
                    var c = body.DeepClone().AsObject();
                    c["id"] = "c-" + (1001 + customers.Count);
                    c["emails"] ??= new JsonArray();
                    c["phones"] ??= new JsonArray();
                    customers.Add(c);
                    return Results.Json(c.DeepClone(), statusCode: 201);
                }
            });
        }
    }
}
