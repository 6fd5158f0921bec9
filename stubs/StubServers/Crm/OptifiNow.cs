// Stands in for the OptifiNow web service (api.optifinow.com/{account}/webservice/) that CrmAddin.OptifiNow calls,
// signed in with "Authorization: APIAuth user:password" (one pair for look-ups, one for completed calls):
// POST callerlookup.php {"Caller":digits} -> the lead with that number ({"Status":"Success",...}) or {"Status":"Failure"},
// POST completedcall.php {call data} -> kept with its lead, {"Status":"Success"}. Data: stubs/data/optifinow.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class OptifiNow
    {
        public const string Host = "api.optifinow.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "optifinow.json")));
            var users = data["users"].AsObject().ToDictionary(u => u.Key, u => (string)u.Value);
            var leads = data["leads"].AsArray().Select(c => c.AsObject()).ToList();
            var calls = new JsonArray();
            var api = app.MapGroup("/{account}/webservice").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
            {
                var auth = ctx.HttpContext.Request.Headers.Authorization.ToString();
                var pair = auth.StartsWith("APIAuth ") ? auth.Substring(8).Split(':', 2) : new string[0];
                return pair.Length == 2 && users.TryGetValue(pair[0], out var password) && password == pair[1] ? await next(ctx) : Results.Unauthorized();
            });

            api.MapPost("/callerlookup.php", async (string account, HttpRequest http) =>
            {
                var digits = Digits((string)(await Body(http))["Caller"]);
                var lead = leads.FirstOrDefault(l => (string)l["account"] == account
                    && new[] { "Lead Home Phone", "Lead Cell Phone" }.Any(p => SameNumber(Digits((string)l[p]), digits)));
                if (lead == null)
                    return Json(new JsonObject { ["Status"] = "Failure", ["Message"] = "No lead found" });
                var found = lead.DeepClone().AsObject();
                found["Status"] = "Success";
                return Json(found);
            });
            api.MapPost("/completedcall.php", async (string account, HttpRequest http) =>
            {
                var call = await Body(http);
                if (!leads.Any(l => (string)l["account"] == account && (string)l["ContactID"] == (string)call["Caller"]))
                    return Json(new JsonObject { ["Status"] = "Failure", ["Message"] = "Unknown lead" });
                lock (calls)
                    calls.Add(call);
                return Json(new JsonObject { ["Status"] = "Success", ["Message"] = "Call " + calls.Count + " saved" });
            });
            // The calls kept so far, for checking what the add-in sent.
            app.MapGet("/{account}/webservice/calls", (string account) => Json(calls)).RequireHost(Host);
        }

        private static async Task<JsonObject> Body(HttpRequest http) => JsonNode.Parse(await new StreamReader(http.Body).ReadToEndAsync()).AsObject();

        private static IResult Json(JsonNode node) => Results.Content(node.ToJsonString(), "application/json");

        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());

        // Numbers written with or without a country code match when their last nine digits are the same.
        private static bool SameNumber(string stored, string digits)
        {
            var n = Math.Min(9, Math.Min(stored.Length, digits.Length));
            return n >= 6 && stored.EndsWith(digits.Substring(digits.Length - n), StringComparison.Ordinal);
        }
    }
}
