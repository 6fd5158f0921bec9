// Stands in for the ServiceM8 REST API (api.servicem8.com/api_1.0) that CrmAddin.ServiceM8 calls with Basic
// authentication: lists of company, job, companycontact, jobcontact and staff records paged by ?cursor= and the
// x-next-cursor header, with an optional $filter "field eq 'value'"; new records and notes by POST, whose uuid comes
// back in the x-record-uuid header. The store is seeded from stubs/data/servicem8.json.
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class ServiceM8
    {
        public const string Host = "api.servicem8.com";
        private const int PageSize = 2;

        public static void Map(WebApplication app, string dataDir)
        {
            var store = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "servicem8.json"))).AsObject();
            var login = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes($"{store["username"]}:{store["password"]}"));
            var gate = new object();
            var api = app.MapGroup("/api_1.0").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
                ctx.HttpContext.Request.Headers.Authorization.ToString() == login
                    ? await next(ctx)
                    : Results.Text("Authentication failed", statusCode: 401));

            JsonArray Records(string resource) => store[resource] as JsonArray ?? throw new BadHttpRequestException("Unknown resource");

            api.MapGet("/{resource}.json", (string resource, HttpRequest r, HttpResponse response) =>
            {
                lock (gate)
                {
                    IEnumerable<JsonNode> rows = Records(resource);
                    var filter = (string)r.Query["$filter"];
                    if (!string.IsNullOrEmpty(filter))
                    {
                        var m = Regex.Match(filter, @"^(\w+) eq '((?:[^']|'')*)'$");
                        if (!m.Success)
                            return Results.Json(new { errorCode = 400, message = "Invalid filter" }, statusCode: 400);
                        rows = rows.Where(x => (string)x[m.Groups[1].Value] == m.Groups[2].Value.Replace("''", "'"));
                    }
                    var start = int.TryParse(r.Query["cursor"], out var c) && c > 0 ? c : 0;
                    var all = rows.ToList();
                    if (start + PageSize < all.Count)
                        response.Headers["x-next-cursor"] = (start + PageSize).ToString();
                    return Results.Json(new JsonArray(all.Skip(start).Take(PageSize).Select(x => x.DeepClone()).ToArray()));
                }
            });

            api.MapPost("/{resource}.json", (string resource, JsonObject body, HttpResponse response) =>
            {
                lock (gate)
                {
                    var uuid = Guid.NewGuid().ToString();
                    body["uuid"] = uuid;
                    Records(resource).Add(body);
                    response.Headers["x-record-uuid"] = uuid;
                    return Results.Json(new { errorCode = 0, message = "OK" });
                }
            });
        }
    }
}
