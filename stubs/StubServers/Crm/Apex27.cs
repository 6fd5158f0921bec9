// Stands in for the Apex27 API (CrmAddin.Apex27) at api.apex27.co.uk: GET /users (key check), GET /contacts (by
// email/e164, or all changed since minDtsUpdated, 25 a page), GET /contacts/{id}, POST /contacts, POST
// /contacts/{id}/call-logs, GET /branches. The X-Api-Key header must match; the store comes from stubs/data/apex27.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Apex27
    {
        public const string Host = "api.apex27.co.uk";
        private const int PageSize = 25;

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "apex27.json"))).AsObject();
            var contacts = data["contacts"].AsArray();
            var gate = new object();
            var api = app.MapGroup("/").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
                ctx.HttpContext.Request.Headers["X-Api-Key"] == (string)data["apiKey"]
                    ? await next(ctx)
                    : Results.Json(new JsonObject { ["success"] = false, ["message"] = "Invalid API key.", ["errors"] = new JsonArray() }, statusCode: 401));

            api.MapGet("/users", () => Results.Json(data["users"]));
            api.MapGet("/branches", (int? page) => Page(data["branches"].AsArray(), page));
            api.MapGet("/contacts", (string email, string e164, string minDtsUpdated, int? page) =>
            {
                lock (gate)
                    return Page(new JsonArray(contacts.Where(c =>
                        (email == null || string.Equals((string)c["email"], email, StringComparison.OrdinalIgnoreCase))
                        && (e164 == null || new[] { "phone", "mobile", "workPhone" }.Any(p => c[p] != null && E164((string)c[p]) == Digits(e164)))
                        && (minDtsUpdated == null || string.CompareOrdinal((string)c["dtsUpdated"], minDtsUpdated) >= 0)).Select(c => c.DeepClone()).ToArray()), page);
            });
            api.MapGet("/contacts/{id:int}", (int id) =>
            {
                lock (gate)
                {
                    var c = contacts.FirstOrDefault(x => (int)x["id"] == id);
                    return c == null ? Results.Json(new JsonObject { ["success"] = false, ["message"] = "Contact not found." }, statusCode: 404) : Results.Json(c.DeepClone());
                }
            });
            api.MapPost("/contacts", (JsonObject body) =>
            {
                lock (gate)
                {
                    var now = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
                    var c = body.DeepClone().AsObject();
                    c["id"] = contacts.Max(x => (int)x["id"]) + 1;
                    c["dtsCreated"] = now;
                    c["dtsUpdated"] = now;
                    c["archived"] = false;
                    contacts.Add(c);
                    return Results.Json(c.DeepClone());
                }
            });
            api.MapPost("/contacts/{id:int}/call-logs", (int id, JsonObject body) =>
            {
                lock (gate)
                {
                    var c = contacts.FirstOrDefault(x => (int)x["id"] == id);
                    if (c == null)
                        return Results.Json(new JsonObject { ["success"] = false, ["message"] = "Contact not found." }, statusCode: 404);
                    var logs = (c["callLogs"] ??= new JsonArray()).AsArray();
                    var log = body.DeepClone().AsObject();
                    log["id"] = id * 1000 + logs.Count + 1;
                    logs.Add(log);
                    return Results.Json(log.DeepClone());
                }
            });
        }

        private static string Digits(string s) => new string(s.Where(char.IsDigit).ToArray());

        // Stored numbers are UK numbers, national (0...) or international.
        private static string E164(string s)
        {
            var d = Digits(s);
            return s.TrimStart().StartsWith("+") ? d : d.StartsWith("0") ? "44" + d[1..] : d;
        }

        private static IResult Page(JsonArray all, int? page) =>
            Results.Json(new JsonArray(all.Skip(((page ?? 1) - 1) * PageSize).Take(PageSize).Select(n => n.DeepClone()).ToArray()));
    }
}
