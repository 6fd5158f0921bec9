// Stands in for Arthur Online (CrmAddin.Arthur): auth.arthuronline.co.uk/oauth/token renews the tokens of a known
// sign-in for the app's client (id and secret in the form); with such a bearer token and an X-EntityID header naming an
// account of that sign-in, api.arthuronline.co.uk/v2 serves that account's lists (GET {list}?page=&limit=, paged, in
// the {data, pagination} envelope), a record's child lists (GET {list}/{id}/{child}), a new record (POST {list}) and a
// new note (POST {list}/{id}/notes). The accounts' records come from stubs/data/arthur.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Arthur
    {
        public const string Host = "api.arthuronline.co.uk";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "arthur.json"))).AsObject();
            var signIns = data["signIns"].AsObject();
            var accounts = data["accounts"].AsObject();
            var tokens = new Dictionary<string, JsonObject>();
            var gate = new object();
            var next = 5000;
            IResult Error(int status, string message) => Results.Json(new JsonObject { ["message"] = message }, statusCode: status);

            app.MapPost("/oauth/token", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                if (form["client_id"] != (string)data["clientId"] || form["client_secret"] != (string)data["clientSecret"])
                    return Results.Json(new JsonObject { ["error"] = "invalid_client" }, statusCode: 401);
                lock (gate)
                {
                    if (form["grant_type"] != "refresh_token" || signIns[(string)form["refresh_token"]] is not JsonObject signIn)
                        return Results.Json(new JsonObject { ["error"] = "invalid_grant" }, statusCode: 400);
                    var access = "ar-at-" + Guid.NewGuid().ToString("N");
                    var refresh = "ar-rt-" + Guid.NewGuid().ToString("N");
                    tokens[access] = signIn;
                    signIns[refresh] = signIn.DeepClone();
                    return Results.Json(new JsonObject { ["access_token"] = access, ["refresh_token"] = refresh, ["token_type"] = "Bearer", ["expires_in"] = 1209600 });
                }
            }).RequireHost("auth.arthuronline.co.uk");

            // The caller's sign-in and the account its X-EntityID names, or the refusal.
            (JsonObject SignIn, JsonObject Account, IResult Refused) Caller(HttpContext ctx)
            {
                var auth = ctx.Request.Headers.Authorization.ToString();
                var entity = ctx.Request.Headers["X-EntityID"].ToString();
                lock (gate)
                {
                    if (!auth.StartsWith("Bearer ") || !tokens.TryGetValue(auth[7..], out var signIn))
                        return (null, null, Error(401, "Unauthorized"));
                    if (string.IsNullOrEmpty(entity))
                        return (null, null, Error(400, "The X-EntityID header is required."));
                    if (!signIn["entities"].AsArray().Any(e => (string)e == entity) || accounts[entity] is not JsonObject account)
                        return (null, null, Error(403, "You have no access to this entity."));
                    return (signIn, account, null);
                }
            }
            JsonArray List(JsonObject account, string name) => account[name] as JsonArray ?? (JsonArray)(account[name] = new JsonArray());

            var api = app.MapGroup("/v2").RequireHost(Host);
            api.MapGet("/{list}", (HttpContext ctx, string list, int? page, int? limit) =>
            {
                var (_, account, refused) = Caller(ctx);
                if (refused != null) return refused;
                var size = Math.Clamp(limit ?? 20, 1, 100);
                var at = Math.Max(page ?? 1, 1);
                lock (gate)
                {
                    var all = List(account, list).Where(r => r["parent"] == null).ToList();
                    return Results.Json(new JsonObject
                    {
                        ["data"] = new JsonArray(all.Skip((at - 1) * size).Take(size).Select(r => r.DeepClone()).ToArray()),
                        ["pagination"] = new JsonObject { ["page"] = at, ["limit"] = size, ["count"] = all.Count, ["pageCount"] = (all.Count + size - 1) / size },
                    });
                }
            });
            api.MapGet("/{list}/{id}/{child}", (HttpContext ctx, string list, string id, string child, int? page, int? limit) =>
            {
                var (_, account, refused) = Caller(ctx);
                if (refused != null) return refused;
                var size = Math.Clamp(limit ?? 20, 1, 100);
                var at = Math.Max(page ?? 1, 1);
                lock (gate)
                {
                    if (!List(account, list).Any(r => (string)r["id"] == id))
                        return Error(404, "Not found.");
                    var all = List(account, child).Where(r => (string)r["parent"] == list + "/" + id).ToList();
                    return Results.Json(new JsonObject { ["data"] = new JsonArray(all.Skip((at - 1) * size).Take(size).Select(r => r.DeepClone()).ToArray()) });
                }
            });
            api.MapPost("/{list}", (HttpContext ctx, string list, JsonObject body) =>
            {
                var (_, account, refused) = Caller(ctx);
                if (refused != null) return refused;
                if (string.IsNullOrWhiteSpace((string)body["DisplayName"]))
                    return Error(422, "A name is required.");
                lock (gate)
                {
                    var record = body.DeepClone().AsObject();
                    record["id"] = (++next).ToString();
                    record["CreatedAt"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
                    List(account, list).Add(record);
                    return Results.Json(new JsonObject { ["data"] = record.DeepClone() }, statusCode: 201);
                }
            });
            api.MapPost("/{list}/{id}/notes", (HttpContext ctx, string list, string id, JsonObject body) =>
            {
                var (signIn, account, refused) = Caller(ctx);
                if (refused != null) return refused;
                lock (gate)
                {
                    if (!List(account, list).Any(r => (string)r["id"] == id))
                        return Error(404, "Not found.");
                    var note = new JsonObject
                    {
                        ["id"] = (++next).ToString(), ["parent"] = list + "/" + id, ["content"] = (string)body["note"],
                        ["created_by"] = new JsonObject { ["full_name"] = (string)signIn["user"] }, ["created"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"),
                    };
                    List(account, "notes").Add(note);
                    return Results.Json(new JsonObject { ["data"] = note.DeepClone() }, statusCode: 201);
                }
            });
        }
    }
}
