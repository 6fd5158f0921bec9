// Stands in for the agentOS contacts API (CrmAddin.AgentOs), at the server address its settings give (here 127.0.0.1):
// GET {ApiUrl}/v4/contacts/{company}/company/branches/{offset}/{count}, .../{type}/{offset}/{count}?branchID= (a page of
// people of one branch and the total), .../person/{oid}/personcontacts. The api_key header must match; the store of
// branches and people comes from stubs/data/agentos.json.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class AgentOs
    {
        public const string Host = "127.0.0.1";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "agentos.json"))).AsObject();
            var company = app.MapGroup("/v4/contacts/{company}").RequireHost(Host)
                .AddEndpointFilter(async (ctx, next) =>
                    ctx.HttpContext.Request.Headers["api_key"] == (string)data["apiKey"]
                        && ctx.HttpContext.Request.RouteValues["company"] as string == (string)data["company"]
                        ? await next(ctx)
                        : Results.Text("Invalid api key or company.", statusCode: 401));

            company.MapGet("/company/branches/{offset:int}/{count:int}", (int offset, int count) => Page(data["branches"].AsArray(), offset, count));

            company.MapGet("/person/{oid}/personcontacts", (string oid) =>
            {
                var person = data["people"].AsArray().FirstOrDefault(p => (string)p["OID"] == oid);
                return person == null
                    ? Results.NotFound()
                    : Results.Json(new JsonObject { ["OID"] = oid, ["LinkedContacts"] = (person["LinkedContacts"] ?? new JsonArray()).DeepClone() });
            });

            // The type may have two segments (applicants/lettings), so offset and count are the last two.
            company.MapGet("/{**path}", (string path, string branchID) =>
            {
                var parts = path.Split('/');
                if (parts.Length < 3 || !int.TryParse(parts[^2], out var offset) || !int.TryParse(parts[^1], out var count))
                    return Results.NotFound();
                var type = string.Join("/", parts[..^2]);
                var people = data["people"].AsArray().Where(p => (string)p["type"] == type && (branchID == null || (string)p["BranchID"] == branchID));
                return Page(new JsonArray(people.Select(p => p.DeepClone()).ToArray()), offset, count);
            });
        }

        private static IResult Page(JsonArray all, int offset, int count) =>
            Results.Json(new JsonObject { ["Data"] = new JsonArray(all.Skip(offset).Take(count).Select(n => n.DeepClone()).ToArray()), ["Count"] = all.Count });
    }
}
