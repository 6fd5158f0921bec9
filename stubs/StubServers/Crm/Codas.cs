// Stands in for a CODAS server's Galnotec API (https://{server}/api/galnotec/) that CrmAddin.Codas calls with a
// UserToken header: POST search?limit=n (body: the number's digits) -> [{Id, ContactType}] of contacts with a phone
// ending in them, GET contact/{Customer|Prospect|Lead}/{id} -> the contact. Data: stubs/data/codas.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Codas
    {
        public const string Host = "crm.codas.example";
        private static readonly string[] Types = { "Customer", "Prospect", "Lead" };

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "codas.json")));
            var token = (string)data["token"];
            var contacts = data["contacts"].AsArray().Select(c => c.AsObject()).ToList();
            var api = app.MapGroup("/api/galnotec").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
                ctx.HttpContext.Request.Headers["UserToken"] == token ? await next(ctx) : Results.Json(new JsonObject { ["Message"] = "Invalid user token" }, statusCode: 401));

            api.MapPost("/search", async (HttpRequest http, int limit) =>
            {
                var digits = Digits(await new StreamReader(http.Body).ReadToEndAsync()).TrimStart('0');
                var found = contacts.Where(c => digits.Length > 4 && c["PhoneNumbers"].AsArray().Any(p => Digits((string)p).EndsWith(digits))).Take(limit);
                return Results.Json(new JsonArray(found.Select(c => (JsonNode)new JsonObject { ["Id"] = c["Id"].DeepClone(), ["ContactType"] = c["ContactType"].DeepClone() }).ToArray()));
            });
            api.MapGet("/contact/{type}/{id}", (string type, string id) =>
                contacts.FirstOrDefault(c => (string)c["Id"] == id && Types[(int)c["ContactType"]] == type) is JsonObject c ? Results.Json(c) : Results.NotFound());
        }

        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());
    }
}
