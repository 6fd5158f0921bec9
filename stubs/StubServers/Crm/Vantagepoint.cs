// Stands in for a Deltek Vantagepoint server (https://acme.deltekfirst.com/vantagepoint) that CrmAddin.Vantagepoint
// calls: LoginConfig (databases), the password-grant token endpoint (client id/secret as Basic auth), security/self and
// security/nonce, and firm/contact/employee lists filtered by filterHash (LIKE, =, >; AND/OR) and paged, or one by id.
// Records come from stubs/data/vantagepoint.json. No photos are served, so the one record marked HasPhoto (E001) has a
// photo that the server cannot give.
using System.Text;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Vantagepoint
    {
        public const string Host = "acme.deltekfirst.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var store = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "vantagepoint.json"))).AsObject();
            var tokens = new System.Collections.Concurrent.ConcurrentDictionary<string, JsonNode>();
            var api = app.MapGroup("/vantagepoint/api").RequireHost(Host);
            IResult Json(JsonNode n) => Results.Text(n.ToJsonString(), "application/json");
            IResult Message(string m, int status) => Results.Text(new JsonObject { ["Message"] = m }.ToJsonString(), "application/json", statusCode: status);
            JsonNode User(HttpRequest r) =>
                tokens.TryGetValue(r.Headers.Authorization.ToString().Replace("Bearer ", ""), out var u) ? u : null;

            api.MapGet("/LoginConfig", () => Json(new JsonObject { ["Databases"] = store["databases"].DeepClone() }));

            api.MapPost("/token", async (HttpRequest r) =>
            {
                var form = await r.ReadFormAsync();
                var basic = r.Headers.Authorization.ToString();
                var pair = basic.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(basic.Substring(6))).Split(':', 2) : new[] { (string)form["client_id"], (string)form["client_secret"] };
                if (pair.Length < 2 || (string)store["clients"][pair[0]] != pair[1])
                    return Results.Json(new { error = "invalid_client", error_description = "Unknown client." }, statusCode: 400);
                var user = store["users"].AsArray().FirstOrDefault(u => string.Equals((string)u["username"], form["username"], StringComparison.OrdinalIgnoreCase)
                    && (string)u["password"] == form["password"] && (string)u["database"] == form["Database"]);
                if (form["grant_type"] != "password" || user == null)
                    return Results.Json(new { error = "invalid_grant", error_description = "Invalid username, password or database." }, statusCode: 400);
                var token = "vp-" + Guid.NewGuid().ToString("N");
                tokens[token] = user;
                return Results.Json(new { access_token = token, token_type = "Bearer", expires_in = 3600, refresh_token = "vpr-" + Guid.NewGuid().ToString("N") });
            });

            api.MapGet("/security/self", (HttpRequest r) => User(r) is JsonNode u
                ? Json(new JsonArray(new JsonObject { ["Username"] = (string)u["username"], ["DisplayUsername"] = (string)u["DisplayUsername"] }))
                : Message("Unauthorized", 401));

            api.MapPost("/security/nonce", (HttpRequest r) => User(r) != null ? Json(JsonValue.Create(Guid.NewGuid().ToString("N"))) : Message("Unauthorized", 401));

            api.MapGet("/{resource}", (string resource, HttpRequest r) =>
            {
                if (User(r) == null)
                    return Message("Unauthorized", 401);
                if (store[resource] is not JsonArray records || resource is "databases" or "clients" or "users")
                    return Message("Unknown hub " + resource, 404);
                var fields = ((string)r.Query["fieldFilter"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
                var filters = Enumerable.Range(0, 20).TakeWhile(i => r.Query.ContainsKey($"filterHash[{i}][name]"))
                    .Select(i => (name: (string)r.Query[$"filterHash[{i}][name]"], op: (string)r.Query[$"filterHash[{i}][opp]"], value: (string)r.Query[$"filterHash[{i}][value]"], or: r.Query[$"filterHash[{i}][condition]"] == "OR")).ToArray();
                var size = int.TryParse(r.Query["pageSize"], out var s) && s > 0 ? s : 25;
                var page = int.TryParse(r.Query["page"], out var p) && p > 0 ? p : 1;
                var order = (string)r.Query["order"];
                var found = records.Where(rec => Matches(rec, filters)).OrderBy(rec => order == null ? "" : rec[order]?.ToString(), StringComparer.Ordinal);
                return Json(new JsonArray(found.Skip((page - 1) * size).Take(size).Select(rec => Pick(rec, fields)).ToArray()));
            });

            api.MapGet("/{resource}/{id}", (string resource, string id, HttpRequest r) =>
            {
                if (User(r) == null)
                    return Message("Unauthorized", 401);
                var idField = resource switch { "firm" => "ClientID", "contact" => "ContactID", "employee" => "Employee", _ => null };
                var rec = idField == null ? null : store[resource]?.AsArray().FirstOrDefault(x => (string)x[idField] == id);
                return rec == null ? Message($"No {resource} record with id {id}.", 404) : Json(new JsonArray(rec.DeepClone()));
            });
        }

        // filterHash entries combined in order: each one joins the result so far with its own AND/OR.
        private static bool Matches(JsonNode rec, (string name, string op, string value, bool or)[] filters)
        {
            bool? result = null;
            foreach (var f in filters)
            {
                var v = rec[f.name]?.ToString() ?? "";
                var hit = f.op switch
                {
                    "LIKE" => v.Contains(f.value.Replace("%", ""), StringComparison.OrdinalIgnoreCase),
                    "=" => string.Equals(v, f.value, StringComparison.OrdinalIgnoreCase),
                    ">" => string.CompareOrdinal(v, f.value) > 0,
                    "<" => string.CompareOrdinal(v, f.value) < 0,
                    _ => false,
                };
                result = result == null ? hit : f.or ? result.Value || hit : result.Value && hit;
            }
            return result ?? true;
        }

        // Only the fields asked for (the id fields always), as the API's fieldFilter does.
        private static JsonNode Pick(JsonNode rec, string[] fields)
        {
            if (fields.Length == 0)
                return rec.DeepClone();
            var result = new JsonObject();
            foreach (var (key, value) in rec.AsObject())
                if (fields.Contains(key) || key is "ClientID" or "ContactID" or "Employee")
                    result[key] = value?.DeepClone();
            return result;
        }
    }
}
