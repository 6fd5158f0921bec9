// Stands in for the Cloud Contacts service (CrmAddin.CloudContacts) at the branded addresses https://cloudcontacts.acme.example:
// POST /login ({Username, Password, Partner, Token} -> {AccessToken}), and with "Authorization: Bearer <token>":
// GET /contacts (skip, limit, number, who, where, other filter the store), GET /contacts/{id}, POST /contacts (create),
// POST /contacts/{id} (update), DELETE /contacts/{id}. Shared (IsPublic) contacts are seen by every user of a partner,
// personal ones only by their owner; a save with no Name is refused with {Errors:{field:[...]}}. Users and the first
// contacts come from stubs/data/cloudcontacts.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class CloudContacts
    {
        public const string Host = "cloudcontacts.acme.example";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "cloudcontacts.json"))).AsObject();
            var contacts = data["contacts"].AsArray();
            var tokens = new Dictionary<string, JsonObject>();

            JsonObject UserOf(HttpRequest rq) =>
                tokens.GetValueOrDefault(rq.Headers.Authorization.ToString().Replace("Bearer ", "")) is JsonObject u ? u : null;
            bool Visible(JsonNode c, JsonObject u) => (string)c["Partner"] == (string)u["Partner"] && ((bool)c["IsPublic"] || (string)c["Owner"] == (string)u["Username"]);
            JsonNode Out(JsonNode c, bool images)
            {
                var o = c.DeepClone().AsObject();
                o.Remove("Owner");
                o.Remove("Partner");
                if (!images)
                    o.Remove("ImageBase64");
                return o;
            }
            IResult Page(IEnumerable<JsonNode> items, bool images) => Results.Json(new JsonObject { ["Data"] = new JsonArray(items.Select(c => Out(c, images)).ToArray()) });
            string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray()).TrimStart('0');
            bool Contains(JsonNode c, string[] keys, string text) => keys.Any(k => ((string)c[k] ?? "").Contains(text, StringComparison.OrdinalIgnoreCase));

            app.MapPost("/login", (JsonObject body) =>
            {
                var user = data["users"].AsArray().Select(u => u.AsObject()).FirstOrDefault(u =>
                    (string)u["Username"] == (string)body["Username"] && (string)u["Password"] == (string)body["Password"] && (string)u["Partner"] == (string)body["Partner"]);
                if (user == null)
                    return Results.Json(new JsonObject { ["Errors"] = new JsonObject { ["Login"] = new JsonArray("Invalid username, password or partner") } }, statusCode: 401);
                var token = Guid.NewGuid().ToString("N");
                tokens[token] = user;
                return Results.Json(new JsonObject { ["AccessToken"] = token });
            }).RequireHost(Host);

            var api = app.MapGroup("/contacts").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
                UserOf(ctx.HttpContext.Request) != null ? await next(ctx) : Results.Json(new JsonObject { ["Errors"] = new JsonObject { ["Token"] = new JsonArray("Not signed in") } }, statusCode: 401));

            api.MapGet("", (HttpRequest rq, int? skip, int? limit, string number, string images) =>
            {
                var u = UserOf(rq);
                var who = rq.Query["who"].ToArray();
                var where = rq.Query["where"].ToArray();
                var other = rq.Query["other"].ToArray();
                var found = contacts.Where(c => Visible(c, u)
                    && (number == null || new[] { "Phone1", "Phone2", "Phone3" }.Any(p => Digits((string)c[p]) is var d && d.Length > 0 && (d.EndsWith(Digits(number)) || Digits(number).EndsWith(d))))
                    && who.All(w => Contains(c, new[] { "Name", "Company" }, w))
                    && where.All(w => Contains(c, new[] { "Address", "Town", "PostalCode", "Country" }, w))
                    && other.All(o => Contains(c, new[] { "Email", "Notes", "Website", "ContactType" }, o)));
                return Page(found.Skip(skip ?? 0).Take(limit ?? 100), images == "1");
            });
            api.MapGet("/{id}", (HttpRequest rq, string id) => Page(contacts.Where(c => (string)c["Id"] == id && Visible(c, UserOf(rq))), true));

            IResult Save(HttpRequest rq, JsonObject body, string id)
            {
                var u = UserOf(rq);
                if (string.IsNullOrWhiteSpace((string)body["Name"]))
                    return Results.Json(new JsonObject { ["Errors"] = new JsonObject { ["Name"] = new JsonArray("The name is required") } }, statusCode: 422);
                var c = id == null ? null : contacts.FirstOrDefault(x => (string)x["Id"] == id && Visible(x, u));
                if (id != null && c == null)
                    return Results.NotFound();
                var saved = body.DeepClone().AsObject();
                saved.Remove("AvatarIsDirty");
                saved["Id"] = id ?? Guid.NewGuid().ToString("N");
                saved["Owner"] = (string)u["Username"];
                saved["Partner"] = (string)u["Partner"];
                if (c != null)
                    contacts.Remove(c);
                contacts.Add(saved);
                return Page(new[] { saved }, false);
            }
            api.MapPost("", (HttpRequest rq, JsonObject body) => Save(rq, body, null));
            api.MapPost("/{id}", (HttpRequest rq, JsonObject body, string id) => Save(rq, body, id));
            api.MapDelete("/{id}", (HttpRequest rq, string id) =>
            {
                var c = contacts.FirstOrDefault(x => (string)x["Id"] == id && Visible(x, UserOf(rq)));
                if (c == null)
                    return Results.NotFound();
                contacts.Remove(c);
                return Results.Ok();
            });
        }
    }
}
