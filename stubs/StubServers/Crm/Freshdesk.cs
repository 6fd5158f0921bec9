// Stands in for the Freshdesk API v2 (https://{domain}.freshdesk.com/api/v2/, Basic auth with the API key as user name)
// that CrmAddin.Freshdesk calls: agents/me, contacts/autocomplete?term=, search/contacts?query="(f:"v" OR ...) AND
// ..."&page= (phone/mobile by digits, email, active), contacts/{id}, companies/{id}, tickets?requester_id=|email=,
// GET contacts?_updated_since=&state= (the sync's list), POST contacts, tickets and tickets/{id}/notes. Keys and records come from stubs/data/freshdesk.json; new tickets are added to it.
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class Freshdesk
    {
        public const string Host = "acme.freshdesk.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "freshdesk.json"))).AsObject();
            var sync = new object();
            var api = app.MapGroup("/api/v2").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
            {
                var auth = ctx.HttpContext.Request.Headers.Authorization.ToString();
                var key = auth.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6))).Split(':')[0] : "";
                return data["apiKeys"].AsArray().Any(k => (string)k == key)
                    ? await next(ctx)
                    : Results.Json(new JsonObject { ["code"] = "invalid_credentials", ["description"] = "You have to be logged in to perform this action." }, statusCode: 401);
            });
            JsonArray Contacts() => data["contacts"].AsArray();

            api.MapGet("/agents/me", () => Results.Json(data["agent"].DeepClone()));
            api.MapGet("/contacts/autocomplete", (string term) =>
            {
                lock (sync)
                    return Results.Json(new JsonArray(Contacts().Where(c => ((string)c["name"]).Split(' ').Any(w => w.StartsWith(term, StringComparison.OrdinalIgnoreCase))
                        || ((string)c["name"]).StartsWith(term, StringComparison.OrdinalIgnoreCase))
                        .Select(c => (JsonNode)new JsonObject { ["id"] = c["id"].DeepClone(), ["name"] = c["name"].DeepClone(), ["phone"] = c["phone"]?.DeepClone(), ["mobile"] = c["mobile"]?.DeepClone() }).ToArray()));
            });
            api.MapGet("/search/contacts", (string query, int? page) =>
            {
                // Terms in parentheses joined by AND; inside, field:"value" alternatives joined by OR.
                var groups = query.Trim('"').Split(" AND ").Select(g => Regex.Matches(g, @"(\w+):(?:\\?""([^""\\]*)\\?""|(\w+))").Select(m => (field: m.Groups[1].Value, value: m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value)).ToArray()).ToArray();
                lock (sync)
                {
                    var found = Contacts().Where(c => groups.All(g => g.Any(t => Matches(c, t.field, t.value)))).ToArray();
                    var rows = found.Skip(((page ?? 1) - 1) * 30).Take(30).Select(c => c.DeepClone()).ToArray();
                    return Results.Json(new JsonObject { ["results"] = new JsonArray(rows), ["total"] = found.Length });
                }
            });
            api.MapGet("/contacts/{id:long}", (long id) =>
            {
                lock (sync)
                    return Contacts().FirstOrDefault(c => (long)c["id"] == id) is JsonNode c ? Results.Json(c.DeepClone()) : Results.Json(new JsonObject { ["description"] = "Not found" }, statusCode: 404);
            });
            api.MapGet("/companies/{id:long}", (long id) =>
                data["companies"].AsArray().FirstOrDefault(c => (long)c["id"] == id) is JsonNode c ? Results.Json(c.DeepClone()) : Results.Json(new JsonObject { ["description"] = "Not found" }, statusCode: 404));
            api.MapGet("/tickets", (long? requester_id, string email) =>
            {
                lock (sync)
                {
                    var requester = requester_id ?? (long?)Contacts().FirstOrDefault(c => string.Equals((string)c["email"], email, StringComparison.OrdinalIgnoreCase))?["id"];
                    return Results.Json(new JsonArray(data["tickets"].AsArray().Where(t => (long?)t["requester_id"] == requester)
                        .OrderByDescending(t => (string)t["updated_at"]).Select(t => t.DeepClone()).ToArray()));
                }
            });
            // The contact list for a sync: contacts changed since _updated_since (in the state asked for), one page.
            api.MapGet("/contacts", (HttpRequest request) =>
            {
                var since = DateTime.Parse(request.Query["_updated_since"], null, System.Globalization.DateTimeStyles.AdjustToUniversal);
                var state = (string)request.Query["state"];
                lock (sync)
                    return Results.Json(new JsonArray(data["contacts"].AsArray().Where(c => DateTime.Parse((string)c["updated_at"], null, System.Globalization.DateTimeStyles.AdjustToUniversal) >= since
                        && (state != "deleted" || (bool?)c["deleted"] == true)).Select(c => c.DeepClone()).ToArray()));
            });
            api.MapPost("/contacts", async (HttpRequest request) =>
            {
                var contact = (await JsonNode.ParseAsync(request.Body)).AsObject();
                lock (sync)
                {
                    var contacts = data["contacts"].AsArray();
                    contact["id"] = contacts.Select(c => (long)c["id"]).DefaultIfEmpty(0).Max() + 1;
                    var now = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
                    contact["created_at"] = now;
                    contact["updated_at"] = now;
                    contacts.Add(contact);
                    return Results.Json(contact.DeepClone(), statusCode: 201);
                }
            });
            api.MapPost("/tickets", async (HttpRequest request) =>
            {
                var ticket = (await JsonNode.ParseAsync(request.Body)).AsObject();
                lock (sync)
                {
                    var tickets = data["tickets"].AsArray();
                    var now = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
                    ticket["id"] = tickets.Select(t => (long)t["id"]).DefaultIfEmpty(0).Max() + 1;
                    ticket["created_at"] = now;
                    ticket["updated_at"] = now;
                    ticket["description_text"] = Regex.Replace((string)ticket["description"] ?? "", "<[^>]+>", " ").Trim();
                    tickets.Add(ticket);
                    return Results.Json(ticket.DeepClone(), statusCode: 201);
                }
            });
            api.MapPost("/tickets/{id:long}/notes", async (long id, HttpRequest request) =>
            {
                var note = (await JsonNode.ParseAsync(request.Body)).AsObject();
                note["id"] = Guid.NewGuid().GetHashCode() & 0x7fffffff;
                note["ticket_id"] = id;
                return Results.Json(note, statusCode: 201);
            });
        }

        private static bool Matches(JsonNode contact, string field, string value)
        {
            if (field == "active")
                return ((bool?)contact["active"] ?? true).ToString().ToLowerInvariant() == value;
            var stored = (string)contact[field];
            if (stored == null)
                return false;
            if (field == "phone" || field == "mobile")
            {
                var a = new string(stored.Where(char.IsDigit).ToArray());
                var b = new string(value.Where(char.IsDigit).ToArray());
                return b.Length > 0 && (a == b || a.EndsWith(b) || b.EndsWith(a));
            }
            return string.Equals(stored, value, StringComparison.OrdinalIgnoreCase);
        }
    }
}
