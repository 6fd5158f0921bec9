// Stands in for the FuseMetrix web service (https://{subdomain}.fusemetrix.com/ws/) that CrmAddin.FuseMetrix calls with
// Basic auth: GET phone_lookup.php?phone={E.164}&q={text} -> {"matches":[contacts whose number is that phone, or whose name,
// company or e-mail contain every word of q]}; neither given -> no matches. Data: stubs/data/fusemetrix.json.
using System.Text;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class FuseMetrix
    {
        public const string Host = "acme.fusemetrix.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "fusemetrix.json")));
            var users = data["users"].AsObject().ToDictionary(u => u.Key, u => (string)u.Value);
            var contacts = data["contacts"].AsArray().Select(c => c.AsObject()).ToList();

            app.MapGet("/ws/phone_lookup.php", (HttpRequest http, string phone, string q) =>
            {
                var auth = http.Headers.Authorization.ToString();
                var pair = auth.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6))).Split(':', 2) : new string[0];
                if (pair.Length != 2 || !users.TryGetValue(pair[0], out var password) || password != pair[1])
                    return Results.Text("Invalid username or password", statusCode: 401);
                var words = (q ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var found = contacts.Where(c => !string.IsNullOrEmpty(phone) ? Digits((string)c["tel"]) == Digits(phone)
                    : words.Length > 0 && words.All(w => new[] { "firstname", "lastname", "company", "email" }
                        .Any(f => ((string)c[f] ?? "").Contains(w, StringComparison.OrdinalIgnoreCase))));
                return Results.Json(new JsonObject { ["matches"] = new JsonArray(found.Select(c => c.DeepClone()).ToArray()) });
            }).RequireHost(Host);
        }

        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());
    }
}
