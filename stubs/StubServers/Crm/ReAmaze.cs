// Stands in for the Re:amaze REST API (https://<subdomain>.reamaze.io/api/v1/, Basic auth login e-mail and API token)
// that CrmAddin.ReAmaze calls: GET channels (the sign-in check); GET contacts?q= (name, e-mail or number; numbers
// match on their digits) or contacts?page= (30 a page); GET contacts/{email|mobile|name}/identities; POST contacts
// stores a contact. Accounts and contacts come from stubs/data/reamaze.json; a wrong token answers 403.
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class ReAmaze
    {
        public const string Host = "acme.reamaze.io";
        private const int PageSize = 30;

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "reamaze.json"))).AsObject();
            var sync = new object();
            var contacts = data["contacts"].AsArray();
            app.MapGet("/api/v1/channels", (HttpRequest request) =>
                !Authorized(data, request) ? Refused() : Results.Json(new JsonObject { ["channels"] = data["channels"].DeepClone() })).RequireHost(Host);
            app.MapGet("/api/v1/contacts", (HttpRequest request) =>
            {
                if (!Authorized(data, request))
                    return Refused();
                var q = request.Query["q"].FirstOrDefault();
                var page = int.Parse(request.Query["page"].FirstOrDefault() ?? "1");
                lock (sync)
                {
                    var found = contacts.Where(c => string.IsNullOrEmpty(q) || Matches(c, q)).ToArray();
                    return Results.Json(new JsonObject
                    {
                        ["contacts"] = new JsonArray(found.Skip((page - 1) * PageSize).Take(PageSize).Select(c => Public(c)).ToArray()),
                        ["page_count"] = Math.Max(1, (found.Length + PageSize - 1) / PageSize),
                        ["total_count"] = found.Length
                    });
                }
            }).RequireHost(Host);
            app.MapGet("/api/v1/contacts/{key}/identities", (HttpRequest request, string key) =>
            {
                if (!Authorized(data, request))
                    return Refused();
                lock (sync)
                {
                    var contact = contacts.FirstOrDefault(c => new[] { "email", "mobile", "friendly_name" }.Any(f => (string)c[f] == key));
                    return contact == null ? Results.Json(new JsonObject { ["error"] = "Not found" }, statusCode: 404)
                        : Results.Json(new JsonObject { ["identities"] = contact["identities"]?.DeepClone() ?? new JsonArray() });
                }
            }).RequireHost(Host);
            app.MapPost("/api/v1/contacts", async (HttpRequest request) =>
            {
                if (!Authorized(data, request))
                    return Refused();
                var contact = (await JsonNode.ParseAsync(request.Body))["contact"].DeepClone().AsObject();
                if (string.IsNullOrEmpty((string)contact["email"]) && string.IsNullOrEmpty((string)contact["mobile"]))
                    return Results.Json(new JsonObject { ["errors"] = new JsonObject { ["contact"] = new JsonArray("Email or mobile is required") } }, statusCode: 422);
                lock (sync)
                {
                    contact["friendly_name"] = (string)contact["name"] ?? (string)contact["email"] ?? (string)contact["mobile"];
                    contact["created_at"] = DateTime.UtcNow.ToString("o");
                    contacts.Add(contact);
                    return Results.Json(new JsonObject { ["contact"] = Public(contact) }, statusCode: 201);
                }
            }).RequireHost(Host);
        }

        private static bool Authorized(JsonObject data, HttpRequest request)
        {
            var header = request.Headers.Authorization.ToString();
            if (!header.StartsWith("Basic "))
                return false;
            var login = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6)));
            return data["logins"].AsArray().Any(l => (string)l == login);
        }

        private static IResult Refused() => Results.Json(new JsonObject { ["error"] = "Forbidden" }, statusCode: 403);

        // A contact as listed, without its identities (they have a call of their own).
        private static JsonNode Public(JsonNode contact)
        {
            var copy = contact.DeepClone().AsObject();
            copy.Remove("identities");
            return copy;
        }

        private static bool Matches(JsonNode contact, string q)
        {
            var digits = Regex.Replace(q, @"\D", "");
            return new[] { "name", "email", "mobile" }.Select(f => (string)contact[f]).Where(v => v != null)
                .Concat(contact["identities"]?.AsArray().Select(i => (string)i["identifier"]) ?? Enumerable.Empty<string>())
                .Any(v => v.Contains(q, StringComparison.OrdinalIgnoreCase) || (digits.Length > 4 && digits == q && Regex.Replace(v, @"\D", "").EndsWith(digits.TrimStart('0'))));
        }
    }
}
