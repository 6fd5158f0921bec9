// Stands in for ModMed EMA (CrmAddin.ModMed), staging system at stage.ema.ema.md, firm "acme": POST
// /firm/acme/ema/ws/oauth2/grant (password grant with the x-api-key header) issues a bearer token; with it and the key,
// FHIR v2 GET Patient?_count=&page=&_lastUpdated=ge.. (paged bundle), Patient?phone=|given=|family=|address-postalcode=|email=,
// Patient/{id} and Appointment?patient=&_lastUpdated=ge.. The store comes from stubs/data/modmed.json.
using System.Globalization;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class ModMed
    {
        public const string Host = "stage.ema.ema.md";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "modmed.json"))).AsObject();
            var tokens = new HashSet<string>();
            var gate = new object();
            var firm = "/firm/" + (string)data["firm"] + "/ema";

            app.MapPost(firm + "/ws/oauth2/grant", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                if (request.Headers["x-api-key"] != (string)data["apiKey"])
                    return Results.Json(new JsonObject { ["error"] = "invalid_client", ["error_description"] = "Invalid API key" }, statusCode: 401);
                if (form["grant_type"] != "password" || form["username"] != (string)data["username"] || form["password"] != (string)data["password"])
                    return Results.Json(new JsonObject { ["error"] = "invalid_grant", ["error_description"] = "Bad credentials" }, statusCode: 401);
                var token = "modmed-" + Guid.NewGuid().ToString("N");
                lock (gate)
                    tokens.Add(token);
                return Results.Json(new JsonObject { ["access_token"] = token, ["token_type"] = "Bearer", ["expires_in"] = 3600 });
            }).RequireHost(Host);

            var fhir = app.MapGroup(firm + "/fhir/v2").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
            {
                var req = ctx.HttpContext.Request;
                var auth = req.Headers.Authorization.ToString();
                bool ok;
                lock (gate)
                    ok = req.Headers["x-api-key"] == (string)data["apiKey"] && auth.StartsWith("Bearer ") && tokens.Contains(auth[7..]);
                return ok ? await next(ctx) : Results.Json(new JsonObject { ["resourceType"] = "OperationOutcome", ["issue"] = new JsonArray(new JsonObject { ["severity"] = "error", ["code"] = "login" }) }, statusCode: 401);
            });
            var patients = data["patients"].AsArray();
            // Appointments are dated relative to today (meta.updatedDaysAgo), as the add-in asks for the last twelve months.
            foreach (var a in data["appointments"].AsArray())
                a["meta"]["lastUpdated"] = DateTime.UtcNow.AddDays(-(int)a["meta"]["updatedDaysAgo"]).ToString("yyyy-MM-ddTHH:mm:ssZ");

            fhir.MapGet("/Patient", (HttpRequest r) =>
            {
                var q = r.Query;
                IEnumerable<JsonNode> found = patients.Where(p => Since(p, q["_lastUpdated"]));
                if (q.ContainsKey("phone"))
                    found = found.Where(p => Telecom(p, "phone").Any(v => Digits(v).EndsWith(Digits(q["phone"])[^Math.Min(9, Digits(q["phone"]).Length)..])));
                if (q.ContainsKey("email"))
                    found = found.Where(p => Telecom(p, "email").Any(v => string.Equals(v, q["email"], StringComparison.OrdinalIgnoreCase)));
                if (q.ContainsKey("given"))
                    found = found.Where(p => p["name"][0]["given"].AsArray().Any(g => ((string)g).StartsWith(q["given"], StringComparison.OrdinalIgnoreCase)));
                if (q.ContainsKey("family"))
                    found = found.Where(p => ((string)p["name"][0]["family"]).StartsWith(q["family"], StringComparison.OrdinalIgnoreCase));
                if (q.ContainsKey("address-postalcode"))
                    found = found.Where(p => (p["address"]?.AsArray() ?? new JsonArray()).Any(a => ((string)a["postalCode"] ?? "").StartsWith(q["address-postalcode"], StringComparison.OrdinalIgnoreCase)));
                var count = int.TryParse(q["_count"], out var c) ? c : 50;
                var page = int.TryParse(q["page"], out var pg) ? pg : 1;
                return Bundle(found.ToList(), page, count);
            });
            fhir.MapGet("/Patient/{id}", (string id) =>
            {
                var p = patients.FirstOrDefault(x => (string)x["id"] == id);
                return p == null ? Results.Json(new JsonObject { ["resourceType"] = "OperationOutcome" }, statusCode: 404) : Results.Json(p.DeepClone());
            });
            fhir.MapGet("/Appointment", (string patient, string _lastUpdated) =>
                Bundle(data["appointments"].AsArray().Where(a => (string)a["patientId"] == patient && Since(a, _lastUpdated)).ToList(), 1, 1000));
        }

        private static IResult Bundle(List<JsonNode> all, int page, int count) => Results.Json(new JsonObject
        {
            ["resourceType"] = "Bundle", ["type"] = "searchset", ["total"] = all.Count,
            ["entry"] = new JsonArray(all.Skip((page - 1) * count).Take(count).Select(r => (JsonNode)new JsonObject { ["resource"] = r.DeepClone() }).ToArray()),
        });

        private static bool Since(JsonNode r, string lastUpdated) =>
            string.IsNullOrEmpty(lastUpdated) || !lastUpdated.StartsWith("ge")
            || DateTime.Parse((string)r["meta"]["lastUpdated"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal) >= DateTime.Parse(lastUpdated[2..], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);

        private static IEnumerable<string> Telecom(JsonNode p, string system) =>
            (p["telecom"]?.AsArray() ?? new JsonArray()).Where(t => (string)t["system"] == system).Select(t => (string)t["value"]);

        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());
    }
}
