// Stands in for a selnoTor server's REST interface (CrmAddin.Selnotor), at the address its settings give (here
// http://127.0.0.1/selnotor): POST rest/auth (form Username/Password; a refused login answers a page that is not JSON),
// GET rest/addresses/{phone|name64|keyword64}/{value} (values ending in 64 are Base64), GET rest/addresses/address/{id},
// POST rest/calls/call (the call states the add-in reports). Basic auth on every request; addresses come from
// stubs/data/selnotor.json, reported calls are kept in memory.
using System.Text;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Selnotor
    {
        public const string Host = "127.0.0.1";

        public static void Map(WebApplication app, string dataDir)
        {
            var store = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "selnotor.json"))).AsObject();
            var auth = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes($"{store["username"]}:{store["password"]}"));
            var calls = new JsonArray();
            var addresses = store["addresses"].AsArray();
            var rest = app.MapGroup("/selnotor/rest").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
                ctx.HttpContext.Request.Headers.Authorization.ToString() == auth
                    ? await next(ctx)
                    : Results.Content("<html><body>Login failed</body></html>", "text/html"));

            rest.MapPost("/auth", () => Results.Json(new { success = true, user = (string)store["username"] }));

            // An unknown id gives an empty list, as the add-in expects.
            rest.MapGet("/addresses/address/{id}", (string id) =>
                addresses.FirstOrDefault(a => (string)a["id"] == id) is JsonNode found ? Results.Json(found) : Results.Json(new JsonArray()));

            rest.MapGet("/addresses/{key}/{value}", (string key, string value) =>
            {
                if (key.EndsWith("64"))
                    value = Encoding.UTF8.GetString(Convert.FromBase64String(value));
                var words = value.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                string[] fields = key switch
                {
                    "name64" => new[] { "name", "first_name", "contact_person" },
                    "keyword64" => new[] { "name", "first_name", "contact_person", "email", "street", "town", "zip", "comment_main" },
                    _ => Array.Empty<string>()
                };
                var found = addresses.Where(a => key == "phone"
                    ? new[] { "phone1", "phone2", "mobile_phone", "fax" }.Any(f => SameNumber((string)a[f], value))
                    : words.All(w => fields.Any(f => ((string)a[f])?.Contains(w, StringComparison.OrdinalIgnoreCase) == true)));
                return Results.Json(new JsonArray(found.Select(a => a.DeepClone()).ToArray()));
            });

            rest.MapPost("/calls/call", (HttpRequest r) =>
            {
                var call = new JsonObject(r.Form.Select(f => KeyValuePair.Create(f.Key, (JsonNode)JsonValue.Create((string)f.Value))));
                lock (calls)
                    calls.Add(call);
                return Results.Json(new { success = true });
            });
        }

        // Numbers match when their digits, without leading zeros, are equal or one ends with the other.
        private static bool SameNumber(string stored, string searched)
        {
            var a = new string((stored ?? "").Where(char.IsDigit).ToArray()).TrimStart('0');
            var b = new string((searched ?? "").Where(char.IsDigit).ToArray()).TrimStart('0');
            return a.Length >= 6 && b.Length >= 6 && (a.EndsWith(b) || b.EndsWith(a));
        }
    }
}
