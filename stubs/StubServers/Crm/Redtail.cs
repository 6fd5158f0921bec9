// Stands in for Redtail's public CRM API v1 (CrmAddin.Redtail) at crm.redtailtechnology.com/api/public/v1:
// GET /authentication (Basic apiKey:username:password, gives the user key), GET /authentication/sso (the page of a
// contact or of its activities), GET /contacts/search (by phone_number, name or email), GET /contacts?page= (a page and
// meta.total_pages), POST /contacts, POST /contacts/{id}/{phones|emails|addresses}, GET and POST /contacts/{id}/photo,
// POST /activities. Other calls sign with "UserkeyAuth base64(apiKey:user_key)"; the "include" header names the lists a
// contact carries. Product key, users and contacts come from stubs/data/redtail.json.
using System.Text;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Redtail
    {
        public const string Host = "crm.redtailtechnology.com";
        private const int PageSize = 2; // small, so a sync spans pages
        private static readonly Dictionary<string, string> Lists = new() { ["phones"] = "phone", ["emails"] = "email", ["addresses"] = "address" };

        public static void Map(WebApplication app, string dataDir)
        {
            var store = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "redtail.json"))).AsObject();
            var apiKey = (string)store["apiKey"];
            var users = store["users"].AsArray();
            var contacts = store["contacts"].AsArray();
            var activities = new JsonArray();
            var photos = new Dictionary<string, (byte[] Bytes, string Type)>();
            var next = 5000;
            string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
            JsonNode Contact(string id) => contacts.FirstOrDefault(c => c["id"].ToString() == id);
            static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray()).TrimStart('0');
            // The same number with or without its country code: one ends with the other (at least six digits).
            static bool SameNumber(string a, string b) => Math.Min(Digits(a).Length, Digits(b).Length) > 5 && (Digits(a).EndsWith(Digits(b)) || Digits(b).EndsWith(Digits(a)));
            JsonObject Out(JsonNode c, HttpRequest r)
            {
                var o = c.DeepClone().AsObject();
                var include = r.Headers["include"].ToString().Split(',');
                foreach (var list in Lists.Keys.Where(l => !include.Contains(l)))
                    o.Remove(list);
                return o;
            }
            var api = app.MapGroup("/api/public/v1").RequireHost(Host).AddEndpointFilter(async (ctx, nextFilter) =>
                ctx.HttpContext.Request.Path.Value.EndsWith("/authentication")
                || users.Any(u => ctx.HttpContext.Request.Headers.Authorization.ToString() == "UserkeyAuth " + B64(apiKey + ":" + (string)u["user_key"]))
                    ? await nextFilter(ctx)
                    : Results.Json(new { message = "Unauthorized" }, statusCode: 401));

            api.MapGet("/authentication", (HttpRequest r) =>
            {
                var user = users.FirstOrDefault(u => r.Headers.Authorization.ToString() == "Basic " + B64(apiKey + ":" + (string)u["username"] + ":" + (string)u["password"]));
                return user == null
                    ? Results.Json(new { message = "Invalid credentials" }, statusCode: 401)
                    : Results.Json(new JsonObject { ["authenticated_user"] = new JsonObject { ["id"] = (int)user["id"], ["user_key"] = (string)user["user_key"] } });
            });

            api.MapGet("/authentication/sso", (string endpoint, string id) =>
                Contact(id) == null || endpoint != "contactoverview" && endpoint != "contactactivities"
                    ? Results.NotFound()
                    : Results.Json(new { redirect_url = $"https://{Host}/contacts/{id}" + (endpoint == "contactactivities" ? "/activities" : "") }));

            api.MapGet("/contacts/search", (HttpRequest r, string phone_number, string name, string email) =>
            {
                var words = (name ?? "").ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var found = contacts.Where(c =>
                    (phone_number == null || c["phones"].AsArray().Any(p => SameNumber((string)p["phone"], phone_number)))
                    && (email == null || c["emails"].AsArray().Any(e => string.Equals((string)e["email"], email, StringComparison.OrdinalIgnoreCase)))
                    && words.All(w => $"{c["first_name"]} {c["last_name"]}".ToLowerInvariant().Split(' ').Any(n => n.StartsWith(w)))).ToList();
                return Results.Json(new JsonObject { ["contacts"] = new JsonArray(found.Select(c => Out(c, r)).ToArray()), ["meta"] = new JsonObject { ["total_records"] = found.Count, ["total_pages"] = 1 } });
            });

            api.MapGet("/contacts", (HttpRequest r, int page) => Results.Json(new JsonObject
            {
                ["contacts"] = new JsonArray(contacts.Skip((page - 1) * PageSize).Take(PageSize).Select(c => Out(c, r)).ToArray()),
                ["meta"] = new JsonObject { ["total_records"] = contacts.Count, ["total_pages"] = (contacts.Count + PageSize - 1) / PageSize },
            }));

            api.MapPost("/contacts", async (HttpRequest r) =>
            {
                var contact = (await JsonNode.ParseAsync(r.Body)).AsObject();
                if (string.IsNullOrEmpty((string)contact["last_name"]) || (string)contact["type"] != "Crm::Contact::Individual")
                    return Results.Json(new { message = "An individual needs a last name" }, statusCode: 422);
                contact["id"] = ++next;
                foreach (var list in Lists.Keys)
                    contact[list] = new JsonArray();
                contacts.Add(contact);
                return Results.Json(new JsonObject { ["contact"] = contact.DeepClone() }, statusCode: 201);
            });

            api.MapPost("/contacts/{id}/{list}", async (string id, string list, HttpRequest r) =>
            {
                if (Contact(id) == null || !Lists.ContainsKey(list))
                    return Results.NotFound();
                var item = (await JsonNode.ParseAsync(r.Body)).AsObject();
                item["id"] = ++next;
                Contact(id)[list].AsArray().Add(item);
                return Results.Json(new JsonObject { [Lists[list]] = item.DeepClone() }, statusCode: 201);
            });

            api.MapGet("/contacts/{id}/photo", (string id) =>
                photos.TryGetValue(id, out var photo) ? Results.Bytes(photo.Bytes, photo.Type) : Results.NotFound());

            api.MapPost("/contacts/{id}/photo", async (string id, HttpRequest r) =>
            {
                var original = (await r.ReadFormAsync()).Files["original"];
                if (Contact(id) == null || original == null)
                    return Results.NotFound();
                using var bytes = new MemoryStream();
                await original.CopyToAsync(bytes);
                photos[id] = (bytes.ToArray(), original.ContentType);
                return Results.Json(new { success = true }, statusCode: 201);
            });

            api.MapPost("/activities", async (HttpRequest r) =>
            {
                var activity = (await JsonNode.ParseAsync(r.Body)).AsObject();
                if (activity["contacts"]?.AsArray().All(c => Contact(c["id"].ToString()) != null) != true)
                    return Results.Json(new { message = "Linked contact not found" }, statusCode: 422);
                activity["id"] = ++next;
                activities.Add(activity);
                return Results.Json(new JsonObject { ["activity"] = activity.DeepClone() }, statusCode: 201);
            });
        }
    }
}
