// Stands in for the Surefire CRM API that CrmAddin.Surefire calls (test and live hosts):
// GET /Galnotec/Search?key=&id=&searchTerm= -> the tenant's contacts matching the term, as a JSON array.
// Tenants (id -> API key) and contacts come from stubs/data/surefire.json; a wrong key or tenant gets 401.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Surefire
    {
        public const string Host = "crm-live.example";
        public const string TestHost = "crm-test.example";

        private static readonly string[] TextFields = { "FullName", "FirstName", "Surname", "CompanyName", "Email", "Town", "Postcode" };
        private static readonly string[] PhoneFields = { "Phone", "Mobile", "OtherPhone" };

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "surefire.json")));
            var tenants = data["tenants"].Deserialize<Dictionary<string, string>>();
            var contacts = data["contacts"].AsArray().Select(c => c.AsObject()).ToList();

            app.MapGroup("").RequireHost(Host, TestHost).MapGet("/Galnotec/Search", (string key, string id, string searchTerm) =>
            {
                if (id == null || !tenants.TryGetValue(id, out var tenantKey) || tenantKey != key)
                    return Results.Unauthorized();
                var term = (searchTerm ?? "").Trim();
                var digits = new string(term.Where(char.IsDigit).ToArray());
                var found = contacts.Where(c => (string)c["Tenant"] == id && term.Length > 0 &&
                    (TextFields.Any(f => ((string)c[f] ?? "").Contains(term, StringComparison.OrdinalIgnoreCase))
                     || digits.Length == term.Length && PhoneFields.Any(f => SameNumber((string)c[f], digits))));
                return Results.Content(new JsonArray(found.Select(c => c.DeepClone()).ToArray()).ToJsonString(), "application/json");
            });
        }

        // The add-in sends a number's national digits; a stored number matches when its last nine digits are the same.
        private static bool SameNumber(string stored, string digits)
        {
            var s = new string((stored ?? "").Where(char.IsDigit).ToArray());
            var n = Math.Min(9, Math.Min(s.Length, digits.Length));
            return n >= 6 && s.EndsWith(digits.Substring(digits.Length - n), StringComparison.Ordinal);
        }
    }
}
