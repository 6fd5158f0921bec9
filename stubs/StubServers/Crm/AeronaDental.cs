// Stands in for the Aerona Dental practice API that CrmAddin.AeronaDental calls at the API URL its settings give
// (here http://127.0.0.1/aerona): POST login (username, password, company PIN) answering an AERONA-AUTH-TOKEN header
// whose first dot-separated part is base64 JSON {"expires": unix ms}; with that header, the practice list, patient
// search (phone as a LIKE pattern "%0%1%...%", email, forename, surname, address) and patient details.
// Patients and logins come from stubs/data/aeronadental.json.
using System.Collections.Concurrent;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class AeronaDental
    {
        public const string Host = "127.0.0.1";
        private const string TokenHeader = "AERONA-AUTH-TOKEN";

        public static void Map(WebApplication app, string dataDir)
        {
            var store = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "aeronadental.json"))).AsObject();
            var patients = store["patients"].AsArray();
            var tokens = new ConcurrentDictionary<string, bool>();
            var root = app.MapGroup("/aerona").RequireHost(Host);

            root.MapPost("/login", (JsonObject body, HttpResponse response) =>
            {
                var user = store["users"].AsArray().FirstOrDefault(u => (string)u["username"] == (string)body["username"]
                    && (string)u["password"] == (string)body["password"] && (string)u["companyPin"] == (string)body["companyPin"]);
                if (user == null)
                    return Results.Json(new { message = "Invalid login details" }, statusCode: 400);
                var expires = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeMilliseconds();
                var token = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{{\"expires\":{expires}}}")) + "." + Guid.NewGuid().ToString("N");
                tokens[token] = true;
                response.Headers[TokenHeader] = token;
                return Results.Json(new { status = "OK" });
            });

            var api = root.MapGroup("/v1").AddEndpointFilter(async (ctx, next) =>
                tokens.ContainsKey(ctx.HttpContext.Request.Headers[TokenHeader].ToString())
                    ? await next(ctx)
                    : Results.Json(new { message = "Unauthorized" }, statusCode: 401));

            api.MapGet("/key-value-list/practice", () => Results.Text(store["practices"].ToJsonString(), "application/json"));

            api.MapGet("/patients/search", (string phoneNumber, string emailAddress, string forename, string surname, string address1) =>
            {
                var phone = phoneNumber == null ? null : new Regex("^" + string.Join(".*", phoneNumber.Split('%').Select(Regex.Escape)) + "$");
                bool Has(JsonNode p, string field, string value) => ((string)p[field] ?? "").Contains(value, StringComparison.OrdinalIgnoreCase);
                var found = patients.Where(p =>
                    (phone == null || new[] { "mobileNumber", "homeNumber", "workNumber" }.Any(f => phone.IsMatch(new string(((string)p[f] ?? "").Where(char.IsDigit).ToArray()))))
                    && (emailAddress == null || Has(p, "emailAddress", emailAddress))
                    && (forename == null || ((string)p["forename"] ?? "").StartsWith(forename, StringComparison.OrdinalIgnoreCase))
                    && (surname == null || ((string)p["surname"] ?? "").StartsWith(surname, StringComparison.OrdinalIgnoreCase))
                    && (address1 == null || new[] { "address1", "address2", "address3", "address4", "code" }.Any(f => Has(p, f, address1))));
                return Results.Json(new JsonArray(found.Select(p => (JsonNode)new JsonObject { ["patientId"] = p["patientId"].DeepClone(), ["forename"] = p["forename"].DeepClone(), ["surname"] = p["surname"].DeepClone() }).ToArray()));
            });

            api.MapGet("/patients/{id:long}", (long id) =>
                patients.FirstOrDefault(p => (long)p["patientId"] == id) is JsonNode p
                    ? Results.Text(p.ToJsonString(), "application/json")
                    : Results.Json(new { message = "Patient not found" }, statusCode: 404));
        }
    }
}
