// Stands in for the VinSolutions public API (CrmAddin.VinSolutions): the client-credentials token at
// authentication.vinsolutions.com/connect/token, and on api.vinsolutions.com / sandbox.api.vinsolutions.com the gateway
// routes GET organization/dealers, GET tenant/user?dealerId=, GET contact?dealerId=&userId=&phone=|email=|fullName=
// (filters the dealer's contacts), GET contact/{id}, POST contact (adds it) and POST callDetail (kept when its dealer
// and customer exist). A token it issued and the product's api_key must come with each call; data from
// stubs/data/vinsolutions.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class VinSolutions
    {
        public const string Host = "authentication.vinsolutions.com";
        public static readonly string[] ApiHosts = { "api.vinsolutions.com", "sandbox.api.vinsolutions.com" };

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "vinsolutions.json"))).AsObject();
            var tokens = new HashSet<string>();

            app.MapPost("/connect/token", (HttpRequest http) =>
            {
                var form = http.ReadFormAsync().Result;
                if (form["grant_type"] != "client_credentials" || !data["clients"].AsArray().Any(c => (string)c["id"] == form["client_id"] && (string)c["secret"] == form["client_secret"]))
                    return Results.Json(new JsonObject { ["error"] = "invalid_client" }, statusCode: 400);
                var token = "vin-" + Guid.NewGuid().ToString("N");
                tokens.Add(token);
                return Results.Json(new JsonObject { ["access_token"] = token, ["token_type"] = "Bearer", ["expires_in"] = 3600, ["scope"] = "PublicAPI" });
            }).RequireHost(Host);

            var api = app.MapGroup("/gateway/v1").RequireHost(ApiHosts).AddEndpointFilter(async (ctx, next) =>
            {
                var h = ctx.HttpContext.Request.Headers;
                if (!tokens.Contains(((string)h.Authorization ?? "").Replace("Bearer ", "")))
                    return Results.Json(new JsonObject { ["Message"] = "Authorization has been denied for this request." }, statusCode: 401);
                return data["apiKeys"].AsArray().Any(k => (string)k == h["api_key"]) ? await next(ctx) : Results.Json(new JsonObject { ["Message"] = "Invalid api_key." }, statusCode: 403);
            });

            api.MapGet("/organization/dealers", () => Results.Json(data["dealers"].DeepClone()));

            api.MapGet("/tenant/user", (string dealerId) =>
                Results.Json(new JsonArray(data["users"].AsArray().Where(u => (string)u["DealerId"] == dealerId).Select(u => u.DeepClone()).ToArray())));

            api.MapGet("/contact", (HttpRequest http) =>
            {
                var q = http.Query;
                var phone = Digits(q["phone"]);
                var contacts = Contacts(data, q["dealerId"]).Where(c =>
                    (phone == "" || Info(c, "Phones").Select(p => Digits((string)p["Number"])).Any(d => d != "" && (d.EndsWith(phone) || phone.EndsWith(d))))
                    && (string.IsNullOrEmpty(q["email"]) || Info(c, "Emails").Any(e => string.Equals((string)e["EmailAddress"], q["email"], StringComparison.OrdinalIgnoreCase)))
                    && (string.IsNullOrEmpty(q["fullName"]) || q["fullName"].ToString().Split(' ').All(n => new[] { "FirstName", "LastName" }.Any(k => ((string)c["ContactInformation"][k] ?? "").StartsWith(n, StringComparison.OrdinalIgnoreCase)))));
                return Results.Json(new JsonArray(contacts.Select(c => c.DeepClone()).ToArray()));
            });

            api.MapGet("/contact/{id:int}", (int id, string dealerId) =>
                Contacts(data, dealerId).FirstOrDefault(c => (int)c["ContactId"] == id) is JsonNode c ? Results.Json(c.DeepClone()) : Results.NotFound());

            api.MapPost("/contact", (JsonObject body) =>
            {
                if (data["dealers"].AsArray().All(d => (string)d["DealerId"] != (string)body["DealerId"]))
                    return Results.Json(new JsonObject { ["Message"] = "Unknown dealer." }, statusCode: 400);
                body["ContactId"] = data["contacts"].AsArray().Max(c => (int)c["ContactId"]) + 1;
                data["contacts"].AsArray().Add(body.DeepClone());
                return Results.Json(body, statusCode: 201);
            });

            api.MapPost("/callDetail", (JsonObject body) =>
            {
                var customer = (string)body["Links"]?["CRMCustomerID"];
                if (!Contacts(data, (string)body["DealerId"]).Any(c => c["ContactId"].ToString() == customer))
                    return Results.Json(new JsonObject { ["Message"] = "Unknown dealer or customer." }, statusCode: 400);
                data["callDetails"].AsArray().Add(body.DeepClone());
                return Results.Json(new JsonObject { ["CallDetailId"] = data["callDetails"].AsArray().Count }, statusCode: 201);
            });
        }

        private static IEnumerable<JsonNode> Contacts(JsonObject data, string dealerId) =>
            data["contacts"].AsArray().Where(c => (string)c["DealerId"] == dealerId).ToArray();

        private static IEnumerable<JsonNode> Info(JsonNode contact, string list) =>
            (contact["ContactInformation"][list] as JsonArray ?? new JsonArray()).ToArray();

        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());
    }
}
