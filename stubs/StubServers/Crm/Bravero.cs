// Stands in for the Bravero cloud API (https://cloud.bravero.com/{tenant}/api/v1/) that CrmAddin.Bravero calls with
// Basic auth: GET calling/{number} -> [contacts having that number as phone, mobile or company phone], POST searchcontact
// (form field txt) -> [contacts whose name, company or e-mail contain it], POST phonelog (call events, kept; GET phonelog
// lists them for checking). Data: stubs/data/bravero.json.
using System.Text;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Bravero
    {
        public const string Host = "cloud.bravero.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "bravero.json")));
            var users = data["users"].AsObject().ToDictionary(u => u.Key, u => (string)u.Value);
            var contacts = data["contacts"].AsArray().Select(c => c.AsObject()).ToList();
            var calls = new JsonArray();
            var api = app.MapGroup("/{tenant}/api/v1").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
            {
                var auth = ctx.HttpContext.Request.Headers.Authorization.ToString();
                var pair = auth.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6))).Split(':', 2) : new string[0];
                return pair.Length == 2 && users.TryGetValue(pair[0], out var password) && password == pair[1] ? await next(ctx)
                    : Results.Text("Invalid username or password", statusCode: 401);
            });

            api.MapGet("/calling/{number}", (string number) =>
                Found(contacts.Where(c => new[] { "Phone", "Mobile", "CompanyPhone" }.Any(p => Digits((string)c[p]) is var d && d.Length > 6 && d == Digits(number)))));
            api.MapPost("/searchcontact", async (HttpRequest http) =>
            {
                var txt = (string)(await http.ReadFormAsync())["txt"] ?? "";
                return Found(contacts.Where(c => txt.Trim().Length > 0 && new[] { "Name", "Company", "Email" }.Any(f => ((string)c[f]).Contains(txt.Trim(), StringComparison.OrdinalIgnoreCase))));
            });
            api.MapPost("/phonelog", async (HttpRequest http) =>
            {
                var call = JsonNode.Parse(await new StreamReader(http.Body).ReadToEndAsync()).AsObject();
                lock (calls)
                    calls.Add(call);
                return Results.Json(new JsonObject { ["saved"] = true });
            });
            api.MapGet("/phonelog", () => { lock (calls) return Results.Json(calls); });
        }

        private static IResult Found(IEnumerable<JsonObject> found) => Results.Json(new JsonArray(found.Select(c => c.DeepClone()).ToArray()));

        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());
    }
}
