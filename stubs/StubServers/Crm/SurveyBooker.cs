// Stands in for the Survey Booker call-software API (api.surveybooker.co.uk/api/callSoftware/) that
// CrmAddin.SurveyBooker calls with the header x-surveybooker-api-key and the account's host (here acme.surveybooker.co.uk)
// as the Host header: GET checkContact?search=&searchBy=phone|email|name -> {"data":[contacts]} or 404, POST createContact
// -> {"data":new contact}, POST postCallLog -> kept. Errors are {"error":{"message":...}}. Data: stubs/data/surveybooker.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class SurveyBooker
    {
        public const string Host = "acme.surveybooker.co.uk";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "surveybooker.json")));
            var contacts = data["contacts"].AsArray().Select(c => c.AsObject()).ToList();
            var calls = new JsonArray();
            var api = app.MapGroup("/api/callSoftware").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
                ctx.HttpContext.Request.Headers["x-surveybooker-api-key"] == (string)data["apiKey"] ? await next(ctx) : Error(401, "Invalid API key"));

            api.MapGet("/checkContact", (string search, string searchBy) =>
            {
                var words = (search ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
                List<JsonObject> found;
                lock (contacts)
                    found = contacts.Where(c => searchBy switch
                    {
                        "phone" => Digits((string)c["phone"]).EndsWith(Digits(search)),
                        "email" => string.Equals((string)c["email"], search, StringComparison.OrdinalIgnoreCase),
                        _ => words.Length > 0 && words.All(w => ((string)c["name"]).Contains(w, StringComparison.OrdinalIgnoreCase)),
                    }).ToList();
                return found.Count == 0 ? Error(404, "No contact found") : Results.Json(new JsonObject { ["data"] = new JsonArray(found.Select(c => c.DeepClone()).ToArray()) });
            });
            api.MapPost("/createContact", async (HttpRequest http) =>
            {
                var contact = await Body(http);
                lock (contacts)
                {
                    contact["type"] = "contact";
                    contact["id"] = contacts.Max(c => (long)c["id"]) + 1;
                    contact["name"] = $"{contact["firstName"]} {contact["lastName"]}";
                    contacts.Add(contact);
                }
                return Results.Json(new JsonObject { ["data"] = contact.DeepClone() });
            });
            api.MapPost("/postCallLog", async (HttpRequest http) =>
            {
                var call = await Body(http);
                lock (calls)
                    calls.Add(call);
                return Results.Json(new JsonObject { ["data"] = new JsonObject { ["saved"] = calls.Count } });
            });
            // The calls kept so far, for checking what the add-in sent.
            app.MapGet("/api/callSoftware/calls", () => { lock (calls) return Results.Json(calls); }).RequireHost(Host);
        }

        private static async Task<JsonObject> Body(HttpRequest http) => JsonNode.Parse(await new StreamReader(http.Body).ReadToEndAsync()).AsObject();

        private static IResult Error(int status, string message) =>
            Results.Json(new JsonObject { ["error"] = new JsonObject { ["message"] = message } }, statusCode: status);

        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());
    }
}
