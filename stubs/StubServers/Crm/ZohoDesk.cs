// Stands in for the Zoho Desk v1 API (desk.zoho.eu, the EU data centre of Zoho's sign-in stand-in in ZohoCrm.cs, whose
// access tokens it accepts) that CrmAddin.ZohoDesk calls: myinfo, organizationFields?module=, contacts/search and
// accounts/search (id, email, phone/mobile "*digits" = ends with, fullName "a*,b*" = a name starts with, accountName
// "a*", _all = any field contains), {module} lists newest change first (from, limit), {module}/{id}/{relation}, POST
// contacts|accounts|calls (a logged call also lists under its contact's "calls" relation).
// Records come from stubs/data/zohodesk.json; inserts are added to it.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class ZohoDesk
    {
        public const string Host = "desk.zoho.eu";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "zohodesk.json"))).AsObject();
            var modules = data["modules"].AsObject();
            var api = app.MapGroup("/api/v1").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
            {
                var auth = ctx.HttpContext.Request.Headers.Authorization.ToString();
                return ZohoCrm.Issued(auth) ? await next(ctx)
                    : Results.Json(new JsonObject { ["errorCode"] = "INVALID_OAUTH", ["message"] = "The OAuth Token you provided is invalid." }, statusCode: 401);
            });

            api.MapGet("/myinfo", () => Results.Json(data["agent"].DeepClone()));
            api.MapGet("/organizationFields", (string module) => Results.Json(new JsonObject { ["data"] = data["fields"][module]?.DeepClone() ?? new JsonArray() }));
            api.MapGet("/{module}/search", (string module, HttpRequest request) =>
            {
                var q = request.Query;
                var found = Records(modules, module).Where(r =>
                    (!q.ContainsKey("id") || (string)r["id"] == q["id"])
                    && (!q.ContainsKey("email") || string.Equals((string)r["email"], q["email"], StringComparison.OrdinalIgnoreCase))
                    && (!q.ContainsKey("phone") || Digits((string)r["phone"]).EndsWith(Digits(q["phone"])))
                    && (!q.ContainsKey("mobile") || Digits((string)r["mobile"]).EndsWith(Digits(q["mobile"])))
                    && (!q.ContainsKey("fullName") || q["fullName"].ToString().Split(',').Any(n => new[] { (string)r["firstName"], (string)r["lastName"] }
                        .Any(v => v != null && v.StartsWith(n.TrimEnd('*'), StringComparison.OrdinalIgnoreCase))))
                    && (!q.ContainsKey("accountName") || ((string)r["accountName"] ?? "").StartsWith(q["accountName"].ToString().TrimEnd('*'), StringComparison.OrdinalIgnoreCase))
                    && (!q.ContainsKey("_all") || Strings(r).Any(v => v.Contains(q["_all"], StringComparison.OrdinalIgnoreCase) || Digits(q["_all"]).Length > 5 && Digits(v).EndsWith(Digits(q["_all"])))))
                    .Select(r => WithAccount(modules, r)).ToArray();
                var from = int.Parse(q["from"].FirstOrDefault() ?? "0");
                var rows = found.Skip(from).Take(int.Parse(q["limit"].FirstOrDefault() ?? "10")).ToArray();
                return rows.Length == 0 ? Results.NoContent() : Results.Json(new JsonObject { ["count"] = found.Length, ["data"] = new JsonArray(rows) });
            });
            api.MapGet("/{module}", (string module, int? from, int? limit) => Results.Json(new JsonObject
            {
                ["data"] = new JsonArray(Records(modules, module).OrderByDescending(r => (string)r["modifiedTime"]).Skip(from ?? 0).Take(limit ?? 10).Select(r => WithAccount(modules, r)).ToArray())
            }));
            api.MapGet("/{module}/{id}/{relation}", (string module, string id, string relation, int? from, int? limit) => Results.Json(new JsonObject
            {
                ["data"] = new JsonArray((data["related"][id]?[relation]?.AsArray() ?? new JsonArray()).Skip(from ?? 0).Take(limit ?? 10).Select(r => r.DeepClone()).ToArray())
            }));
            api.MapPost("/{module}", async (string module, HttpRequest request) =>
            {
                var record = (await JsonNode.ParseAsync(request.Body)).AsObject();
                var required = module == "contacts" ? "lastName" : module == "accounts" ? "accountName" : "subject";
                if (string.IsNullOrEmpty((string)record[required]))
                    return Results.Json(new JsonObject { ["errorCode"] = "INVALID_DATA", ["message"] = $"An invalid value was given for {required}." }, statusCode: 422);
                var id = (9700000000000L + data["nextId"].GetValue<long>()).ToString();
                data["nextId"] = data["nextId"].GetValue<long>() + 1;
                record["id"] = id;
                record["modifiedTime"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
                record["webUrl"] = $"https://{Host}/support/acme/ShowHomePage.do#{char.ToUpper(module[0]) + module.Substring(1)}/dv/{id}";
                if (module == "calls")
                    (((data["related"][record["contactId"].ToString()] ??= new JsonObject())["calls"] ??= new JsonArray()).AsArray()).Add(record.DeepClone());
                ((modules[module] ??= new JsonArray()).AsArray()).Add(record.DeepClone());
                return Results.Json(WithAccount(modules, record));
            });
        }

        private static IEnumerable<JsonNode> Records(JsonObject modules, string module) => modules[module]?.AsArray() ?? new JsonArray();

        // Contacts come with their account (include=accounts).
        private static JsonNode WithAccount(JsonObject modules, JsonNode record)
        {
            var copy = record.DeepClone();
            var account = Records(modules, "accounts").FirstOrDefault(a => (string)a["id"] == (string)record["accountId"]);
            if (account != null)
                copy["account"] = new JsonObject { ["id"] = account["id"].DeepClone(), ["accountName"] = account["accountName"].DeepClone() };
            return copy;
        }

        private static IEnumerable<string> Strings(JsonNode record) => record.AsObject().Where(p => p.Value?.GetValueKind() == JsonValueKind.String).Select(p => (string)p.Value);

        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());
    }
}
