// Stands in for the Trengo REST API v2 (CrmAddin.Trengo) at app.trengo.com/api/v2: GET contacts?page=&term= (pages of
// three, term matched against name, e-mail and phone digits without leading zeros), GET contacts/{id}, POST contacts,
// POST contacts/{id}/notes and POST voip/sip/callback (call events, kept and listed per channel token by GET).
// Every call needs "Authorization: Bearer <apiKey>"; contacts come from stubs/data/trengo.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Trengo
    {
        public const string Host = "app.trengo.com";
        private const int PageSize = 3;

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "trengo.json"))).AsObject();
            var contacts = data["contacts"].AsArray();
            var notes = new JsonArray();
            var sipEvents = new JsonArray();
            string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());
            bool Matches(JsonNode c, string term) => string.IsNullOrWhiteSpace(term)
                || new[] { "name", "full_name", "email" }.Any(f => ((string)c[f] ?? "").Contains(term, StringComparison.OrdinalIgnoreCase))
                || (Digits(term).TrimStart('0').Length > 5 && Digits((string)c["phone"]).Contains(Digits(term).TrimStart('0')));

            var api = app.MapGroup("/api/v2").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
                ctx.HttpContext.Request.Headers.Authorization == "Bearer " + (string)data["apiKey"]
                    ? await next(ctx) : Results.Json(new JsonObject { ["message"] = "Unauthenticated." }, statusCode: 401));

            api.MapGet("/contacts", (int? page, string term) =>
            {
                var p = page ?? 1;
                var found = contacts.Where(c => Matches(c, term)).ToList();
                string Link(int n) => $"https://{Host}/api/v2/contacts?page={n}" + (term == null ? "" : "&term=" + Uri.EscapeDataString(term));
                var last = Math.Max(1, (found.Count + PageSize - 1) / PageSize);
                return Results.Json(new JsonObject
                {
                    ["data"] = new JsonArray(found.Skip((p - 1) * PageSize).Take(PageSize).Select(c => c.DeepClone()).ToArray()),
                    ["links"] = new JsonObject { ["first"] = Link(1), ["last"] = Link(last), ["prev"] = p > 1 ? Link(p - 1) : null, ["next"] = p < last ? Link(p + 1) : null },
                    ["meta"] = new JsonObject { ["current_page"] = p, ["per_page"] = PageSize, ["path"] = $"https://{Host}/api/v2/contacts" },
                });
            });

            api.MapGet("/contacts/{id:int}", (int id) =>
            {
                var c = contacts.FirstOrDefault(x => (int)x["id"] == id);
                return c == null ? Results.Json(new JsonObject { ["message"] = "Not found." }, statusCode: 404) : Results.Json(c.DeepClone());
            });

            api.MapPost("/contacts", (JsonObject body) =>
            {
                if (string.IsNullOrWhiteSpace((string)body["name"]))
                    return Results.Json(new JsonObject { ["message"] = "The name field is required." }, statusCode: 422);
                var c = new JsonObject
                {
                    ["id"] = contacts.Max(x => (int)x["id"]) + 1, ["name"] = (string)body["name"], ["full_name"] = (string)body["name"],
                    ["email"] = (string)body["email"], ["phone"] = (string)body["phone"],
                };
                contacts.Add(c);
                return Results.Json(c.DeepClone(), statusCode: 201);
            });

            api.MapPost("/contacts/{id:int}/notes", (int id, JsonObject body) =>
            {
                var c = contacts.FirstOrDefault(x => (int)x["id"] == id);
                if (c == null)
                    return Results.Json(new JsonObject { ["message"] = "Not found." }, statusCode: 404);
                var note = new JsonObject { ["id"] = notes.Count + 1, ["contact"] = c.DeepClone(), ["body"] = (string)body["body"] };
                notes.Add(note);
                return Results.Json(note.DeepClone(), statusCode: 201);
            });

            api.MapGet("/contacts/{id:int}/notes", (int id) =>
                Results.Json(new JsonObject { ["data"] = new JsonArray(notes.Where(n => (int)n["contact"]["id"] == id).Select(n => n.DeepClone()).ToArray()) }));

            api.MapPost("/voip/sip/callback", (JsonObject body) =>
            {
                sipEvents.Add(body.DeepClone());
                return Results.Json(new JsonObject { ["message"] = "OK" });
            });

            api.MapGet("/voip/sip/callback", (string channel_token) =>
                Results.Json(new JsonArray(sipEvents.Where(e => channel_token == null || (string)e["channel_token"] == channel_token).Select(e => e.DeepClone()).ToArray())));
        }
    }
}
