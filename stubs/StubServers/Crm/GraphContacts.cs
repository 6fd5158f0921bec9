// Stands in for the Microsoft Graph contacts API (https://graph.microsoft.com/v1.0/, Bearer token from the MSAL sign-in)
// that CrmAddin.GraphContacts calls: GET me; GET me/contacts with an OData $filter of the forms the add-in writes
// (contains(p,'x'), list/any(t: contains(t,'x')), emailAddresses/any(e: e/address eq 'x'), joined with "or");
// GET me/contacts/{id}; GET me/contacts/{id}/photo/$value (none: 404); GET me/contacts/delta (all contacts, then those
// changed after the $deltatoken); POST me/contacts. Users (token -> name) and contacts come from stubs/data/graph.json.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class GraphContacts
    {
        public const string Host = "graph.microsoft.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "graph.json"))).AsObject();
            var sync = new object();
            var contacts = data["contacts"].AsArray();
            app.MapGet("/v1.0/me", (HttpRequest request) =>
                User(data, request) is string name ? Results.Json(new JsonObject { ["displayName"] = name }) : Refused()).RequireHost(Host);
            app.MapGet("/v1.0/me/contacts", (HttpRequest request) =>
            {
                if (User(data, request) == null)
                    return Refused();
                var filter = request.Query["$filter"].FirstOrDefault();
                lock (sync)
                    return Results.Json(new JsonObject { ["value"] = new JsonArray(contacts.Where(c => filter == null || Matches(c, filter)).Select(c => c.DeepClone()).ToArray()) });
            }).RequireHost(Host);
            app.MapGet("/v1.0/me/contacts/delta", (HttpRequest request) =>
            {
                if (User(data, request) == null)
                    return Refused();
                var since = long.Parse(request.Query["$deltatoken"].FirstOrDefault() ?? "0");
                lock (sync)
                {
                    var changed = contacts.Where(c => (long)c["changeKey"] > since).Select(c => c.DeepClone()).ToArray();
                    var latest = contacts.Select(c => (long)c["changeKey"]).DefaultIfEmpty(0).Max();
                    return Results.Json(new JsonObject { ["value"] = new JsonArray(changed), ["@odata.deltaLink"] = $"https://{Host}/v1.0/me/contacts/delta?$deltatoken={latest}" });
                }
            }).RequireHost(Host);
            app.MapGet("/v1.0/me/contacts/{id}", (HttpRequest request, string id) =>
            {
                if (User(data, request) == null)
                    return Refused();
                lock (sync)
                {
                    var contact = contacts.FirstOrDefault(c => (string)c["id"] == id);
                    return contact == null ? NotFound("The specified object was not found in the store.") : Results.Json(contact.DeepClone());
                }
            }).RequireHost(Host);
            app.MapGet("/v1.0/me/contacts/{id}/photo/$value", (HttpRequest request, string id) =>
                User(data, request) == null ? Refused() : NotFound("The photo wasn't found.")).RequireHost(Host);
            app.MapPost("/v1.0/me/contacts", async (HttpRequest request) =>
            {
                if (User(data, request) == null)
                    return Refused();
                var contact = (await JsonNode.ParseAsync(request.Body)).AsObject();
                lock (sync)
                {
                    contact["id"] = "AAMk" + Guid.NewGuid().ToString("N").Substring(0, 16);
                    contact["changeKey"] = contacts.Select(c => (long)c["changeKey"]).DefaultIfEmpty(0).Max() + 1;
                    contacts.Add(contact);
                    return Results.Json(contact.DeepClone(), statusCode: 201);
                }
            }).RequireHost(Host);
        }

        internal static string User(JsonObject data, HttpRequest request)
        {
            var header = request.Headers.Authorization.ToString();
            return header.StartsWith("Bearer ") ? (string)data["tokens"][header.Substring(7)] : null;
        }

        internal static IResult Refused() =>
            Results.Json(new JsonObject { ["error"] = new JsonObject { ["code"] = "InvalidAuthenticationToken", ["message"] = "Access token validation failure. Invalid audience." } }, statusCode: 401);

        private static IResult NotFound(string message) =>
            Results.Json(new JsonObject { ["error"] = new JsonObject { ["code"] = "ErrorItemNotFound", ["message"] = message } }, statusCode: 404);

        // The filter is a list of conditions joined with "or".
        private static bool Matches(JsonNode contact, string filter) =>
            Regex.Split(filter, @"\s+or\s+").Any(term =>
            {
                var any = Regex.Match(term, @"^(\w+)/any\(\w+:\s*(?:contains\(\w+,\s*'(.*)'\)|\w+/(\w+) eq '(.*)')\)$");
                if (any.Success)
                {
                    var items = (contact[any.Groups[1].Value] as JsonArray ?? new JsonArray()).Select(i => any.Groups[3].Success ? (string)i?[any.Groups[3].Value] : (string)i);
                    return any.Groups[2].Success
                        ? items.Any(i => i?.Contains(Literal(any.Groups[2].Value), StringComparison.OrdinalIgnoreCase) == true)
                        : items.Any(i => string.Equals(i, Literal(any.Groups[4].Value), StringComparison.OrdinalIgnoreCase));
                }
                var contains = Regex.Match(term, @"^contains\(([\w/]+),\s*'(.*)'\)$");
                if (!contains.Success)
                    return false;
                JsonNode value = contact;
                foreach (var step in contains.Groups[1].Value.Split('/'))
                    value = value?[step];
                return value?.ToString().Contains(Literal(contains.Groups[2].Value), StringComparison.OrdinalIgnoreCase) == true;
            });

        private static string Literal(string s) => s.Replace("''", "'");
    }
}
