// Stands in for the Really Simple Systems REST API v3 (CrmAddin.ReallySimpleSystems) at api.reallysimplesystems.com:
// GET /v3/{users|accounts|contacts}?page=&limit= (a page of {record, metadata} items under "list") and
// POST /v3/{accounts|contacts|activities} (a new record: a contact or activity names an existing account). Bearer token;
// users, accounts and contacts come from stubs/data/reallysimplesystems.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class ReallySimpleSystems
    {
        public const string Host = "api.reallysimplesystems.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var store = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "reallysimplesystems.json"))).AsObject();
            var next = 900;
            JsonObject Item(string resource, JsonNode record) => new JsonObject
            {
                ["record"] = record.DeepClone(),
                ["metadata"] = new JsonObject { ["url"] = $"https://{Host}/v3/{resource}/{record["id"]}" },
            };
            var v3 = app.MapGroup("/v3").RequireHost(Host).AddEndpointFilter(async (ctx, nextFilter) =>
                ctx.HttpContext.Request.Headers.Authorization.ToString() == "Bearer " + (string)store["token"]
                    ? await nextFilter(ctx)
                    : Results.Json(new { message = "Invalid access token" }, statusCode: 401));

            v3.MapGet("/{resource}", (string resource, int page, int limit) =>
                !new[] { "users", "accounts", "contacts" }.Contains(resource)
                    ? Results.NotFound()
                    : Results.Json(new JsonObject { ["list"] = new JsonArray(store[resource].AsArray().Skip((page - 1) * limit).Take(limit).Select(r => Item(resource, r)).ToArray()) }));

            v3.MapPost("/{resource}", async (string resource, HttpRequest r) =>
            {
                if (!new[] { "accounts", "contacts", "activities" }.Contains(resource))
                    return Results.NotFound();
                var record = (await JsonNode.ParseAsync(r.Body)).AsObject();
                var account = (string)(resource == "contacts" ? record["accountid"] : record["accountId"]);
                if (resource == "accounts" ? string.IsNullOrEmpty((string)record["name"]) : !store["accounts"].AsArray().Any(a => (string)a["id"] == account))
                    return Results.Json(new { message = resource == "accounts" ? "name is required" : "no such account" }, statusCode: 422);
                record["id"] = (++next).ToString();
                store[resource].AsArray().Add(record);
                return Results.Json(Item(resource, record), statusCode: 201);
            });
        }
    }
}
