// Stands in for the Recruit CRM API v1 (CrmAddin.RecruitCrm) at api.recruitcrm.io: GET /v1/sales-pipeline,
// /v1/users, /v1/{candidates|contacts|companies}?limit=&page= (a page with next_page_url), /v1/{...}/search?email=&
// first_name=&last_name=&company_name=&contact_number=&{type}_slug= (an array of the matches), POST /v1/{...} and
// /v1/call-logs (added to the store). The bearer token must match. The store comes from stubs/data/recruitcrm.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class RecruitCrm
    {
        public const string Host = "api.recruitcrm.io";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "recruitcrm.json"))).AsObject();
            var gate = new object();
            var api = app.MapGroup("/v1").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
                ctx.HttpContext.Request.Headers.Authorization == $"Bearer {data["apiToken"]}"
                    ? await next(ctx)
                    : Results.Json(new JsonObject { ["message"] = "Unauthenticated." }, statusCode: 401));

            api.MapGet("/sales-pipeline", () => Results.Json(data["stages"]));
            api.MapGet("/users", () => Results.Json(data["users"]));

            api.MapGet("/{type}/search", (string type, HttpRequest http) =>
            {
                if (type == "users" || type == "stages" || data[type] is not JsonArray list)
                    return Results.NotFound();
                var q = http.Query;
                var exact = q["exact_search"] == "1";
                var digits = Digits(q["contact_number"]);
                bool Is(JsonNode r, string key, string value) => string.IsNullOrEmpty(value)
                    || (exact ? string.Equals((string)r[key], value, StringComparison.OrdinalIgnoreCase) : ((string)r[key] ?? "").Contains(value, StringComparison.OrdinalIgnoreCase));
                lock (gate)
                    return Results.Json(new JsonArray(list.Where(r =>
                        (string.IsNullOrEmpty(q[type.TrimEnd('s').Replace("companie", "company") + "_slug"]) || (string)r["slug"] == q[type.TrimEnd('s').Replace("companie", "company") + "_slug"])
                        && Is(r, "email", q["email"]) && Is(r, "first_name", q["first_name"]) && Is(r, "last_name", q["last_name"]) && Is(r, "company_name", q["company_name"])
                        && (digits == "" || Digits((string)r["contact_number"]).EndsWith(digits.TrimStart('0'))))
                        .Select(r => r.DeepClone()).ToArray()));
            });

            api.MapGet("/{type}", (string type, int? limit, int? page, HttpRequest http) =>
            {
                if (data[type] is not JsonArray list || type == "users")
                    return Results.NotFound();
                int size = limit ?? 100, p = page ?? 1;
                lock (gate)
                    return Results.Json(new JsonObject
                    {
                        ["current_page"] = p,
                        ["per_page"] = size,
                        ["data"] = new JsonArray(list.Skip((p - 1) * size).Take(size).Select(r => r.DeepClone()).ToArray()),
                        ["next_page_url"] = p * size < list.Count ? $"https://{Host}/v1/{type}?limit={size}&page={p + 1}" : null
                    });
            });

            api.MapPost("/{type}", (string type, JsonObject body) =>
            {
                if (data[type] is not JsonArray list || type == "users")
                    return Results.NotFound();
                lock (gate)
                {
                    var r = body.DeepClone().AsObject();
                    r["slug"] = $"{type}-{list.Count + 1}";
                    r["id"] = list.Count + 1;
                    if (type == "candidates" || type == "contacts")
                        r["custom_fields"] ??= new JsonArray();
                    list.Add(r);
                    return Results.Json(r.DeepClone(), statusCode: 201);
                }
            });
        }

        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());
    }
}
