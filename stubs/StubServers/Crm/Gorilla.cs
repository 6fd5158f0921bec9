// Stands in for the Gorilla CRM telephone API (CrmAddin.Gorilla) at https://demo.gorillacrm.cc/api/telephone/:
// GET leads, companies and company/{id}/contacts, each paged by ?per_page=&page= (1-based) as
// { data, current_page, last_page, total }. The bearer token must match; the store comes from stubs/data/gorilla.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Gorilla
    {
        public const string Host = "demo.gorillacrm.cc";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "gorilla.json"))).AsObject();
            var api = app.MapGroup("/api/telephone").RequireHost(Host)
                .AddEndpointFilter(async (ctx, next) =>
                    ctx.HttpContext.Request.Headers.Authorization == "Bearer " + (string)data["apiToken"]
                        ? await next(ctx)
                        : Results.Json(new JsonObject { ["message"] = "Unauthenticated." }, statusCode: 401));

            api.MapGet("/leads", (int per_page, int page) => Page(data["leads"].AsArray(), per_page, page));
            api.MapGet("/companies", (int per_page, int page) => Page(data["companies"].AsArray(), per_page, page));
            api.MapGet("/company/{id}/contacts", (string id, int per_page, int page) =>
            {
                var company = data["companies"].AsArray().FirstOrDefault(c => (string)c["id"] == id);
                return company == null
                    ? Results.Json(new JsonObject { ["message"] = "Company not found." }, statusCode: 404)
                    : Page((company["contacts"] ?? new JsonArray()).AsArray(), per_page, page);
            });
        }

        private static IResult Page(JsonArray all, int perPage, int page)
        {
            perPage = Math.Max(perPage, 1);
            var items = all.Skip((Math.Max(page, 1) - 1) * perPage).Take(perPage).Select(n =>
            {
                var copy = n.DeepClone().AsObject();
                copy.Remove("contacts");
                return (JsonNode)copy;
            });
            return Results.Json(new JsonObject
            {
                ["data"] = new JsonArray(items.ToArray()),
                ["current_page"] = page,
                ["last_page"] = Math.Max(1, (all.Count + perPage - 1) / perPage),
                ["total"] = all.Count
            });
        }
    }
}
