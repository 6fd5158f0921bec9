// Stands in for Airship (CrmAddin.Airship) at api.airship.co.uk/v1: with a known account's Bearer token, GET units,
// GET contacts (paged along a page token, or filtered by mobile_number, email and name), GET contacts/{id} and POST
// contacts (into one of the account's units, with its group). A token sees only its own account's contacts. The
// accounts, units and contacts come from stubs/data/airship.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Airship
    {
        public const string Host = "api.airship.co.uk";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "airship.json"))).AsObject();
            var contacts = data["contacts"].AsArray();
            var gate = new object();
            var next = 7000;
            IResult Error(int status, string message) => Results.Json(new JsonObject { ["error"] = message }, statusCode: status);
            string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());
            // The national number's last ten digits, so that +44 7700 900123 and 07700 900123 agree.
            string Number(string s) { var d = Digits(s); return d.Length > 10 ? d[^10..] : d; }
            JsonObject Account(HttpContext ctx)
            {
                var auth = ctx.Request.Headers.Authorization.ToString();
                return auth.StartsWith("Bearer ") ? data["accounts"].AsArray().OfType<JsonObject>().FirstOrDefault(a => (string)a["token"] == auth[7..]) : null;
            }

            var api = app.MapGroup("/v1").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
                Account(ctx.HttpContext) == null ? Error(401, "Invalid token") : await next(ctx));

            api.MapGet("/units", (HttpContext ctx) => Results.Json(new JsonObject { ["units"] = Account(ctx)["units"].DeepClone() }));
            api.MapGet("/contacts", (HttpContext ctx, string mobile_number, string email, string name, string page_token, int? limit) =>
            {
                var account = (string)Account(ctx)["id"];
                var size = Math.Clamp(limit ?? 50, 1, 100);
                var from = int.TryParse(page_token, out var p) ? p : 0;
                lock (gate)
                {
                    var found = contacts.Where(c => (string)c["account_id"] == account
                        && (string.IsNullOrEmpty(mobile_number) || Number((string)c["mobile_number"]) == Number(mobile_number))
                        && (string.IsNullOrEmpty(email) || string.Equals((string)c["email"], email, StringComparison.OrdinalIgnoreCase))
                        && (string.IsNullOrEmpty(name) || name.Split(' ', StringSplitOptions.RemoveEmptyEntries).All(n => $"{c["first_name"]} {c["last_name"]}".Contains(n, StringComparison.OrdinalIgnoreCase))))
                        .ToList();
                    return Results.Json(new JsonObject
                    {
                        ["contacts"] = new JsonArray(found.Skip(from).Take(size).Select(c => c.DeepClone()).ToArray()),
                        ["next_page_token"] = from + size < found.Count ? (from + size).ToString() : null,
                    });
                }
            });
            api.MapGet("/contacts/{id}", (HttpContext ctx, string id) =>
            {
                lock (gate)
                {
                    var c = contacts.FirstOrDefault(x => (string)x["id"] == id && (string)x["account_id"] == (string)Account(ctx)["id"]);
                    return c == null ? Error(404, "Contact not found") : Results.Json(c.DeepClone());
                }
            });
            api.MapPost("/contacts", (HttpContext ctx, JsonObject body) =>
            {
                var account = Account(ctx);
                if ((string)body["account_id"] != (string)account["id"])
                    return Error(403, "The token has no access to this account");
                var unit = (string)body["units"]?[0]?["unit_id"];
                if (!account["units"].AsArray().Any(u => (string)u["id"] == unit))
                    return Error(422, "Unknown unit");
                if (string.IsNullOrEmpty((string)body["email"]) && string.IsNullOrEmpty((string)body["mobile_number"]))
                    return Error(422, "A contact needs an email or a mobile number");
                lock (gate)
                {
                    var c = body.DeepClone().AsObject();
                    c["id"] = (++next).ToString();
                    contacts.Add(c);
                    return Results.Json(c.DeepClone(), statusCode: 201);
                }
            });
        }
    }
}
