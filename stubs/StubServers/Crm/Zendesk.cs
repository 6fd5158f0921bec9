// Stands in for the Zendesk Support API v2 (https://acme.zendesk.com/api/v2/, Basic auth "email:password" or
// "email/token:apitoken") that CrmAddin.Zendesk (ZendeskAddin) calls: users/me.json (an anonymous user, id null, for
// credentials it does not know), help_center/locales.json, search.json?query= (type:user with name:/email:/phone:/tags:/
// notes: terms, all of which must match), users/{id}.json, organizations/{id}.json, users.json (GET: one cursor page with
// organizations; POST: a new user, its organization found or made by name), deleted_users.json, POST tickets.json, and a
// user's tickets/{requested|assigned|ccd|followed}.json and organizations.json. The store comes from stubs/data/zendesk.json.
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class Zendesk
    {
        public const string Host = "acme.zendesk.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "zendesk.json"))).AsObject();
            var users = data["users"].AsArray();
            var orgs = data["organizations"].AsArray();
            var tickets = data["tickets"].AsArray();
            var api = app.MapGroup("/api/v2").RequireHost(Host);

            JsonNode Me(HttpRequest request)
            {
                var auth = request.Headers.Authorization.ToString();
                if (!auth.StartsWith("Basic "))
                    return null;
                var pair = Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6))).Split(':', 2);
                var agent = data["agents"].AsArray().FirstOrDefault(a => pair.Length == 2 &&
                    (pair[0] == (string)a["email"] && pair[1] == (string)a["password"] || pair[0] == (string)a["email"] + "/token" && pair[1] == (string)a["apiToken"]));
                return agent == null ? null : users.First(u => (long)u["id"] == (long)agent["userId"]);
            }
            JsonNode Org(long? id) => orgs.FirstOrDefault(o => (long)o["id"] == id);
            JsonArray OrgsOf(IEnumerable<JsonNode> list) => new JsonArray(list.Select(u => Org((long?)u["organization_id"])).Where(o => o != null).Distinct().Select(o => o.DeepClone()).ToArray());
            long NextId()
            {
                var id = (long)data["nextId"];
                data["nextId"] = id + 1;
                return 80000 + id;
            }

            api.AddEndpointFilter(async (ctx, next) =>
                ctx.HttpContext.Request.Path.Value.EndsWith("/users/me.json") || Me(ctx.HttpContext.Request) != null ? await next(ctx)
                    : Results.Json(new JsonObject { ["error"] = "Couldn't authenticate you" }, statusCode: 401));

            api.MapGet("/users/me.json", (HttpRequest request) => Results.Json(new JsonObject
            {
                ["user"] = Me(request)?.DeepClone() ?? new JsonObject { ["id"] = null, ["name"] = "Anonymous user", ["role"] = "end-user" }
            }));
            api.MapGet("/help_center/locales.json", () => Results.Json(new JsonObject { ["locales"] = new JsonArray("en-us"), ["default_locale"] = "en-us" }));
            api.MapGet("/search.json", (string query, int per_page, int page) =>
            {
                var terms = Regex.Matches(query ?? "", "(\\w+):(\"[^\"]*\"|\\S+)").Select(m => (m.Groups[1].Value, m.Groups[2].Value.Trim('"'))).Where(t => t.Item1 != "type").ToArray();
                var found = users.Where(u => terms.All(t => Matches(u, t.Item1, t.Item2))).ToArray();
                var size = Math.Max(per_page, 1);
                var rows = found.Skip((Math.Max(page, 1) - 1) * size).Take(size).Select(u => u.DeepClone()).ToArray();
                return Results.Json(new JsonObject { ["results"] = new JsonArray(rows), ["count"] = found.Length, ["next_page"] = Math.Max(page, 1) * size < found.Length ? "next" : null });
            });
            api.MapGet("/users/{id:long}.json", (long id) =>
            {
                var user = users.FirstOrDefault(u => (long)u["id"] == id);
                return user == null ? Results.Json(new JsonObject { ["error"] = "RecordNotFound" }, statusCode: 404)
                    : Results.Json(new JsonObject { ["user"] = user.DeepClone(), ["organizations"] = OrgsOf(new[] { user }) });
            });
            api.MapGet("/organizations/{id:long}.json", (long id) =>
                Org(id) is JsonNode org ? Results.Json(new JsonObject { ["organization"] = org.DeepClone() }) : Results.Json(new JsonObject { ["error"] = "RecordNotFound" }, statusCode: 404));
            api.MapGet("/users.json", () => Results.Json(new JsonObject
            {
                ["users"] = new JsonArray(users.Select(u => u.DeepClone()).ToArray()), ["organizations"] = OrgsOf(users),
                ["meta"] = new JsonObject { ["has_more"] = false }, ["links"] = new JsonObject { ["next"] = null }
            }));
            api.MapGet("/deleted_users.json", () => Results.Json(new JsonObject
            {
                ["deleted_users"] = new JsonArray(), ["meta"] = new JsonObject { ["has_more"] = false }, ["links"] = new JsonObject { ["next"] = null }
            }));
            api.MapPost("/users.json", async (HttpRequest request) =>
            {
                var user = (await JsonNode.ParseAsync(request.Body))["user"].DeepClone().AsObject();
                if (string.IsNullOrEmpty((string)user["name"]))
                    return Results.Json(new JsonObject { ["error"] = "RecordInvalid", ["description"] = "Record validation errors", ["details"] = new JsonObject { ["name"] = new JsonArray(new JsonObject { ["description"] = "Name: is too short" }) } }, statusCode: 422);
                var orgName = (string)user["organization"]?["name"];
                user.Remove("organization");
                if (!string.IsNullOrEmpty(orgName))
                {
                    var org = orgs.FirstOrDefault(o => string.Equals((string)o["name"], orgName, StringComparison.OrdinalIgnoreCase));
                    if (org == null)
                        orgs.Add(org = new JsonObject { ["id"] = NextId(), ["name"] = orgName });
                    user["organization_id"] = (long)org["id"];
                }
                var now = DateTimeOffset.UtcNow.ToString("o");
                user["id"] = NextId();
                user["role"] ??= "end-user";
                user["active"] = true;
                user["created_at"] = now;
                user["updated_at"] = now;
                users.Add(user);
                return Results.Json(new JsonObject { ["user"] = user.DeepClone() }, statusCode: 201);
            });
            api.MapPost("/tickets.json", async (HttpRequest request) =>
            {
                var ticket = (await JsonNode.ParseAsync(request.Body))["ticket"].DeepClone().AsObject();
                ticket["id"] = NextId();
                ticket["description"] = ticket["comment"]?["body"]?.DeepClone();
                ticket["updated_at"] = DateTimeOffset.UtcNow.ToString("o");
                tickets.Add(ticket);
                return Results.Json(new JsonObject { ["ticket"] = ticket.DeepClone() }, statusCode: 201);
            });
            api.MapGet("/users/{id:long}/tickets/{kind}.json", (long id, string kind) =>
            {
                var field = kind == "requested" ? "requester_id" : kind == "assigned" ? "assignee_id" : null;
                return Results.Json(new JsonObject { ["tickets"] = new JsonArray(tickets.Where(t => field != null && (long?)t[field] == id).Select(t => t.DeepClone()).ToArray()) });
            });
            api.MapGet("/users/{id:long}/organizations.json", (long id) =>
                Results.Json(new JsonObject { ["organizations"] = OrgsOf(users.Where(u => (long)u["id"] == id)) }));
        }

        // name: a word of the name starts with value* (or holds the quoted phrase); phone: the same digits; email: equal.
        private static bool Matches(JsonNode user, string field, string value)
        {
            var have = user[field == "tags" ? "notes" : field]?.GetValueKind() == JsonValueKind.String ? (string)user[field == "tags" ? "notes" : field] : "";
            if (field == "phone")
                return Digits(have).Length > 0 && Digits(have) == Digits(value.TrimStart('*')) || value.StartsWith('*') && Digits(have).EndsWith(Digits(value));
            if (field == "email")
                return string.Equals(have, value, StringComparison.OrdinalIgnoreCase);
            return value.EndsWith('*') ? have.Split(' ').Any(w => w.StartsWith(value.TrimEnd('*'), StringComparison.OrdinalIgnoreCase))
                : have.Contains(value, StringComparison.OrdinalIgnoreCase);
        }

        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());
    }
}
