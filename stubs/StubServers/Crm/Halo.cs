// Stands in for a HaloPSA/HaloITSM/HaloCRM tenant (acme.halopsa.com) that CrmAddin.Halo calls: the authorization
// server's POST /auth/token (refresh_token grant for a known client and refresh token, issuing a new access token) and the
// resource server's API under /api (Bearer token): Agent/me, and any list resource (Users, Client, Site, Supplier, Tickets,
// asset, CRMNote, Item, ClientContract, users) filtered by ?search= (words, or % between digits for phone numbers) and by
// ?{x}_id=, paged by page_no/page_size as { record_count, <list> }, plus {resource}/{id}. The store is stubs/data/halo.json.
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class Halo
    {
        public const string Host = "acme.halopsa.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "halo.json"))).AsObject();
            var tokens = new HashSet<string>();
            // Each resource's records sit in the store under its lower-case name, and its list under this key.
            var listKeys = new Dictionary<string, string>
            {
                ["users"] = "users", ["client"] = "clients", ["site"] = "sites", ["supplier"] = "suppliers", ["tickets"] = "tickets",
                ["asset"] = "assets", ["crmnote"] = "actions", ["item"] = "items", ["clientcontract"] = "contracts"
            };

            app.MapPost("/auth/token", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                var client = data["clients"][form["client_id"].ToString()];
                if (client == null || form["grant_type"] != "refresh_token" || !client["refreshTokens"].AsArray().Any(t => (string)t == form["refresh_token"]))
                    return Results.Json(new JsonObject { ["error"] = "invalid_grant" }, statusCode: 400);
                var access = Guid.NewGuid().ToString("N");
                tokens.Add(access);
                return Results.Json(new JsonObject { ["access_token"] = access, ["refresh_token"] = form["refresh_token"].ToString(), ["token_type"] = "Bearer", ["expires_in"] = 3600 });
            }).RequireHost(Host);

            var api = app.MapGroup("/api").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
                tokens.Contains(ctx.HttpContext.Request.Headers.Authorization.ToString().Replace("Bearer ", "")) ? await next(ctx)
                    : Results.Json(new JsonObject { ["Message"] = "Authorization has been denied for this request." }, statusCode: 401));

            api.MapGet("/Agent/me", () => Results.Json(data["agent"].DeepClone()));
            api.MapGet("/{resource}", (string resource, HttpRequest request) =>
            {
                var key = resource.ToLowerInvariant();
                if (!listKeys.ContainsKey(key))
                    return Results.Json(new JsonObject { ["Message"] = "No resource " + resource }, statusCode: 404);
                var q = request.Query;
                var search = (string)q["search"];
                var filters = q.Keys.Where(k => k.EndsWith("_id")).Select(k => (k == "stocklocation_id" ? "site_id" : k, (string)q[k])).ToArray();
                var found = (data[key]?.AsArray() ?? new JsonArray()).Where(r =>
                    filters.All(f => r[f.Item1]?.ToString() == f.Item2) && (string.IsNullOrEmpty(search) || Matches(r, search))).ToArray();
                var size = int.TryParse(q["page_size"], out var s) && s > 0 ? s : found.Length;
                var page = int.TryParse(q["page_no"], out var p) ? Math.Max(p, 1) : 1;
                return Results.Json(new JsonObject
                {
                    ["record_count"] = found.Length,
                    [listKeys[key]] = new JsonArray(found.Skip((page - 1) * size).Take(size).Select(r => r.DeepClone()).ToArray())
                });
            });
            api.MapGet("/{resource}/{id:long}", (string resource, long id) =>
                (data[resource.ToLowerInvariant()]?.AsArray() ?? new JsonArray()).FirstOrDefault(r => (long)r["id"] == id) is JsonNode r ? Results.Json(r.DeepClone())
                    : Results.Json(new JsonObject { ["Message"] = $"{resource} {id} not found" }, statusCode: 404));
        }

        // A term with % between digits matches a phone number with those digits in order; words match any text field.
        private static bool Matches(JsonNode record, string search)
        {
            var texts = record.AsObject().Where(p => p.Value?.GetValueKind() == JsonValueKind.String).Select(p => (string)p.Value).ToArray();
            if (search.Contains('%'))
            {
                var pattern = new Regex(string.Join(".*", search.Split('%', StringSplitOptions.RemoveEmptyEntries).Select(Regex.Escape)));
                return texts.Any(t => pattern.IsMatch(t));
            }
            return search.Split(' ', StringSplitOptions.RemoveEmptyEntries).All(w => texts.Any(t => t.Contains(w, StringComparison.OrdinalIgnoreCase)));
        }
    }
}
