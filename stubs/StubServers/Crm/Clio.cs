// Stands in for Clio (CrmAddin.Clio) at app.clio.com: POST /oauth/token issues tokens for the app's client id and
// secret against a known refresh token or one it issued; with such a bearer token under /api/v4: users/who_am_i.json,
// contacts.json (search by query and type, or listing by id with a next-page link), contacts/{id}.json, POST contacts.json,
// POST communications.json and activities.json, and a contact's related lists (matters, communications, notes,
// conversations, documents, bills filtered by client_id/contact_id). A user without API access (signed in with one of
// "forbiddenRefreshTokens") gets 403 on every API call. The store comes from stubs/data/clio.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Clio
    {
        public const string Host = "app.clio.com";
        private const int PageSize = 2;

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "clio.json"))).AsObject();
            var accessTokens = new HashSet<string>();
            var refreshTokens = new HashSet<string>(data["refreshTokens"].AsArray().Select(t => (string)t));
            var forbidden = new HashSet<string>(data["forbiddenRefreshTokens"].AsArray().Select(t => (string)t));
            var contacts = data["contacts"].AsArray();
            var gate = new object();
            var next = 1000L;
            IResult Error(int status, string message) => Results.Json(new JsonObject { ["error"] = new JsonObject { ["type"] = "Error", ["message"] = message } }, statusCode: status);
            JsonObject One(JsonNode item) => new JsonObject { ["data"] = item.DeepClone() };

            app.MapPost("/oauth/token", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                if (form["client_id"] != (string)data["clientId"] || form["client_secret"] != (string)data["clientSecret"])
                    return Results.Json(new JsonObject { ["error"] = "invalid_client" }, statusCode: 401);
                lock (gate)
                {
                    if (form["grant_type"] != "refresh_token" || !refreshTokens.Contains((string)form["refresh_token"]) && !forbidden.Contains((string)form["refresh_token"]))
                        return Results.Json(new JsonObject { ["error"] = "invalid_grant", ["error_description"] = "The provided authorization grant is invalid." }, statusCode: 400);
                    var access = "clio-at-" + Guid.NewGuid().ToString("N");
                    (forbidden.Contains((string)form["refresh_token"]) ? forbidden : accessTokens).Add(access);
                    return Results.Json(new JsonObject { ["token_type"] = "bearer", ["access_token"] = access, ["expires_in"] = 2592000 });
                }
            }).RequireHost(Host);

            var api = app.MapGroup("/api/v4").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
            {
                var auth = ctx.HttpContext.Request.Headers.Authorization.ToString();
                bool ok, denied;
                lock (gate)
                {
                    ok = auth.StartsWith("Bearer ") && accessTokens.Contains(auth[7..]);
                    denied = auth.StartsWith("Bearer ") && forbidden.Contains(auth[7..]);
                }
                return ok ? await next(ctx) : denied ? Error(403, "You are not permitted to access the API.") : Error(401, "Unauthorized");
            });

            api.MapGet("/users/who_am_i.json", () => Results.Json(One(data["user"])));

            // A search matches the query in name, e-mail, city or a phone number; a listing has no query and pages by offset.
            api.MapGet("/contacts.json", (HttpRequest request, string query, string type, int? offset, int? limit) =>
            {
                var start = offset ?? 0;
                var size = limit ?? PageSize;
                lock (gate)
                {
                    var all = contacts.Where(c => string.IsNullOrEmpty(type) || (string)c["type"] == type)
                        .Where(c => string.IsNullOrEmpty(query) || new[] { (string)c["name"], (string)c["primary_email_address"], (string)c["primary_address"]?["city"] }
                            .Concat(c["phone_numbers"]?.AsArray().Select(p => (string)p["number"]) ?? Enumerable.Empty<string>())
                            .Any(v => v != null && v.Contains(query, StringComparison.OrdinalIgnoreCase)))
                        .ToList();
                    var paging = new JsonObject();
                    if (string.IsNullOrEmpty(query) && start + size < all.Count)
                        paging["next"] = $"https://{Host}/api/v4/contacts.json?type={Uri.EscapeDataString(type ?? "")}&offset={start + size}&limit={size}";
                    return Results.Json(new JsonObject { ["data"] = new JsonArray(all.Skip(start).Take(size).Select(c => c.DeepClone()).ToArray()), ["meta"] = new JsonObject { ["paging"] = paging } });
                }
            });
            api.MapGet("/contacts/{id:long}.json", (long id) =>
            {
                lock (gate)
                {
                    var c = contacts.FirstOrDefault(x => (long)x["id"] == id);
                    return c == null ? Error(404, "Contact not found") : Results.Json(One(c));
                }
            });
            api.MapPost("/contacts.json", (JsonObject body) =>
            {
                var c = body["data"]?.DeepClone().AsObject();
                lock (gate)
                {
                    if (c == null || ((string)c["type"] == "Person" ? c["last_name"] == null : c["name"] == null))
                        return Error(422, "A name is required.");
                    c["id"] = ++next;
                    if ((string)c["type"] == "Person")
                        c["name"] = string.Join(" ", new[] { (string)c["first_name"], (string)c["last_name"] }.Where(n => !string.IsNullOrEmpty(n)));
                    if (c["company"]?["id"] != null)
                        c["company"] = contacts.FirstOrDefault(x => (long)x["id"] == (long)c["company"]["id"]) is JsonNode co ? new JsonObject { ["id"] = (long)co["id"], ["name"] = (string)co["name"] } : null;
                    c["primary_email_address"] = (string)c["email_addresses"]?.AsArray().FirstOrDefault()?["address"];
                    c["primary_address"] = c["addresses"]?.AsArray().FirstOrDefault()?.DeepClone();
                    contacts.Add(c);
                    return Results.Json(One(c), statusCode: 201);
                }
            });
            // A phone communication is listed under the contact among its senders or receivers.
            api.MapPost("/communications.json", (JsonObject body) =>
            {
                var c = body["data"]?.DeepClone().AsObject();
                lock (gate)
                {
                    var party = c?["senders"]?.AsArray().Concat(c["receivers"]?.AsArray() ?? new JsonArray()).FirstOrDefault(p => (string)p["type"] == "Contact");
                    if (party == null || !contacts.Any(x => (long)x["id"] == (long)party["id"]))
                        return Error(422, "A communication needs a known contact.");
                    c["id"] = ++next;
                    c["contact_id"] = (long)party["id"];
                    data["communications"].AsArray().Add(c);
                    return Results.Json(One(c), statusCode: 201);
                }
            });
            api.MapPost("/activities.json", (JsonObject body) =>
            {
                var a = body["data"]?.DeepClone().AsObject();
                lock (gate)
                {
                    if (a?["communication"]?["id"] == null || a["quantity"] == null)
                        return Error(422, "A time entry needs a communication and a quantity.");
                    a["id"] = ++next;
                    return Results.Json(One(a), statusCode: 201);
                }
            });
            api.MapGet("/{kind:regex(^(matters|communications|notes|conversations|documents|bills)$)}.json", (string kind, HttpRequest request, int? limit) =>
            {
                var key = request.Query.ContainsKey("client_id") ? "client_id" : "contact_id";
                lock (gate)
                {
                    var items = data[kind].AsArray().Where(i => i[key]?.ToString() == request.Query[key]).Take(limit ?? 200);
                    return Results.Json(new JsonObject { ["data"] = new JsonArray(items.Select(i => i.DeepClone()).ToArray()) });
                }
            });
        }
    }
}
