// Stands in for HighLevel (CrmAddin.HighLevel) at services.leadconnectorhq.com: POST /oauth/token refreshes the
// tokens of a known sign-in for the app's client (Basic auth) and names its company and location; with such a bearer
// token and a Version header: POST contacts/search (filters and groups on the store, paged), GET contacts/{id},
// POST contacts, a contact's tasks, appointments and notes, and POST a note. A token only sees its own location.
// The store comes from stubs/data/highlevel.json.
using System.Globalization;
using System.Text;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class HighLevel
    {
        public const string Host = "services.leadconnectorhq.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "highlevel.json"))).AsObject();
            var signIns = data["signIns"].AsObject();
            var tokens = new Dictionary<string, JsonObject>();
            var contacts = data["contacts"].AsArray();
            var gate = new object();
            var next = 1000;
            IResult Error(int status, string message) => Results.Json(new JsonObject { ["statusCode"] = status, ["message"] = message }, statusCode: status);
            JsonObject Caller(HttpContext ctx)
            {
                var auth = ctx.Request.Headers.Authorization.ToString();
                lock (gate)
                    return auth.StartsWith("Bearer ") && tokens.TryGetValue(auth[7..], out var s) ? s : null;
            }

            app.MapPost("/oauth/token", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                var basic = request.Headers.Authorization.ToString();
                var client = basic.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(basic[6..])) : $"{form["client_id"]}:{form["client_secret"]}";
                if (client != $"{data["clientId"]}:{data["clientSecret"]}")
                    return Results.Json(new JsonObject { ["error"] = "invalid_client" }, statusCode: 401);
                lock (gate)
                {
                    if (form["grant_type"] != "refresh_token" || signIns[(string)form["refresh_token"]] is not JsonObject signIn)
                        return Results.Json(new JsonObject { ["error"] = "invalid_grant", ["error_description"] = "Invalid grant: refresh token is invalid" }, statusCode: 400);
                    var access = "hl-at-" + Guid.NewGuid().ToString("N");
                    var refresh = "hl-rt-" + Guid.NewGuid().ToString("N");
                    tokens[access] = signIn;
                    signIns[refresh] = signIn.DeepClone();
                    var result = signIn.DeepClone().AsObject();
                    result["access_token"] = access;
                    result["refresh_token"] = refresh;
                    result["token_type"] = "Bearer";
                    result["expires_in"] = 86399;
                    return Results.Json(result);
                }
            }).RequireHost(Host);

            var api = app.MapGroup("/contacts").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
                Caller(ctx.HttpContext) == null ? Error(401, "Invalid JWT")
                : string.IsNullOrEmpty(ctx.HttpContext.Request.Headers["Version"]) ? Error(400, "Version header was not found")
                : await next(ctx));

            bool Matches(JsonNode c, JsonNode filter)
            {
                if (filter["group"] != null)
                {
                    var parts = filter["filters"].AsArray();
                    return parts.Count == 0 || ((string)filter["group"] == "AND" ? parts.All(f => Matches(c, f)) : parts.Any(f => Matches(c, f)));
                }
                var field = (string)filter["field"];
                var value = c[field]?.ToString() ?? "";
                switch ((string)filter["operator"])
                {
                    case "contains": return value.Contains((string)filter["value"], StringComparison.OrdinalIgnoreCase);
                    case "eq": return value.Equals((string)filter["value"], StringComparison.OrdinalIgnoreCase);
                    case "range":
                        var at = DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
                        return filter["value"]?["gt"] == null || at > DateTime.Parse((string)filter["value"]["gt"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
                    default: return false;
                }
            }

            api.MapPost("/search", (HttpContext ctx, JsonObject body) =>
            {
                var location = (string)Caller(ctx)["locationId"];
                if ((string)body["locationId"] != location)
                    return Error(403, "The token does not have access to this location.");
                var page = (int?)body["page"] ?? 1;
                var size = (int?)body["pageLimit"] ?? 20;
                lock (gate)
                {
                    var all = contacts.Where(c => (string)c["locationId"] == location && (body["filters"]?.AsArray() ?? new JsonArray()).All(f => Matches(c, f))).ToList();
                    return Results.Json(new JsonObject { ["contacts"] = new JsonArray(all.Skip((page - 1) * size).Take(size).Select(c => c.DeepClone()).ToArray()), ["total"] = all.Count });
                }
            });
            api.MapGet("/{id}", (HttpContext ctx, string id) =>
            {
                lock (gate)
                {
                    var c = contacts.FirstOrDefault(x => (string)x["id"] == id && (string)x["locationId"] == (string)Caller(ctx)["locationId"]);
                    return c == null ? Error(400, "Contact not found") : Results.Json(new JsonObject { ["contact"] = c.DeepClone() });
                }
            });
            api.MapPost("", (HttpContext ctx, JsonObject body) =>
            {
                if ((string)body["locationId"] != (string)Caller(ctx)["locationId"])
                    return Error(403, "The token does not have access to this location.");
                if (body["email"] == null && body["phone"] == null)
                    return Error(422, "A contact needs a phone or an email.");
                var c = body.DeepClone().AsObject();
                lock (gate)
                {
                    c["id"] = "c" + ++next;
                    c["firstNameLowerCase"] = ((string)c["firstName"])?.ToLowerInvariant();
                    c["lastNameLowerCase"] = ((string)c["lastName"])?.ToLowerInvariant();
                    c["address"] = (string)c["address1"];
                    c["dateAdded"] = DateTime.UtcNow.ToString("o");
                    c["dateUpdated"] = (string)c["dateAdded"];
                    contacts.Add(c);
                    return Results.Json(new JsonObject { ["contact"] = c.DeepClone() }, statusCode: 201);
                }
            });
            // A contact's tasks, appointments ("events") and notes.
            api.MapGet("/{id}/{kind:regex(^(tasks|appointments|notes)$)}", (HttpContext ctx, string id, string kind) =>
            {
                var key = kind == "appointments" ? "events" : kind;
                lock (gate)
                {
                    if (!contacts.Any(x => (string)x["id"] == id && (string)x["locationId"] == (string)Caller(ctx)["locationId"]))
                        return Error(400, "Contact not found");
                    return Results.Json(new JsonObject { [key] = new JsonArray(data[key].AsArray().Where(i => (string)i["contactId"] == id).Select(i => i.DeepClone()).ToArray()) });
                }
            });
            api.MapPost("/{id}/notes", (HttpContext ctx, string id, JsonObject body) =>
            {
                lock (gate)
                {
                    if (!contacts.Any(x => (string)x["id"] == id && (string)x["locationId"] == (string)Caller(ctx)["locationId"]))
                        return Error(400, "Contact not found");
                    var note = new JsonObject { ["id"] = "n" + ++next, ["contactId"] = id, ["body"] = (string)body["body"] ?? "", ["userId"] = (string)Caller(ctx)["userId"], ["dateAdded"] = DateTime.UtcNow.ToString("o") };
                    data["notes"].AsArray().Add(note);
                    return Results.Json(note.DeepClone(), statusCode: 201);
                }
            });
        }
    }
}
