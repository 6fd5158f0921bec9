// Stands in for the Zoho Recruit v2 API (recruit.zoho.eu, the EU data centre that the sign-in stand-in's api_domain names)
// that CrmAddin.ZohoRecruit calls, with the access tokens that the Zoho sign-in stand-in (ZohoCrm.cs) issues: org,
// settings/fields?module=, {Module}[/{id}] (pages sorted by id), {Module}/search?phone=|email=|word=|criteria= ((Field:
// contains:value) terms; 204 when nothing matches), POST {Module} and Calls (a logged call also lists under its record's
// To_Dos), {Module}/{id}/{relation} (a record's photo: 204, none stored). Records come from stubs/data/zohorecruit.json.
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class ZohoRecruit
    {
        public const string Host = "recruit.zoho.eu";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "zohorecruit.json"))).AsObject();
            var modules = data["modules"].AsObject();
            var api = app.MapGroup("/recruit/v2").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
            {
                var auth = ctx.HttpContext.Request.Headers.Authorization.ToString();
                return ZohoCrm.Issued(auth) ? await next(ctx)
                    : Results.Json(new JsonObject { ["code"] = "INVALID_TOKEN", ["status"] = "error", ["message"] = "invalid oauth token" }, statusCode: 401);
            });

            api.MapGet("/org", () => Results.Json(new JsonObject { ["org"] = new JsonArray(new JsonObject { ["zgid"] = (string)data["zgid"], ["company_name"] = "Acme Staffing" }) }));
            api.MapGet("/settings/fields", (string module) => Results.Json(new JsonObject { ["fields"] = data["fields"][module]?.DeepClone() ?? new JsonArray() }));
            api.MapGet("/{module}/search", (string module, string phone, string email, string word, string criteria, int? page, int? per_page) =>
            {
                var terms = Regex.Matches(criteria ?? "", @"\((\w+):contains:((?:\\.|[^)\\])*)\)").Select(m => (m.Groups[1].Value, Regex.Replace(m.Groups[2].Value, @"\\(.)", "$1"))).ToArray();
                var found = Records(modules, module).Where(r =>
                    phone != null ? Strings(r).Any(v => Digits(v).Length >= 6 && Digits(v).EndsWith(Digits(phone)))
                    : email != null ? string.Equals((string)r["Email"], email, StringComparison.OrdinalIgnoreCase)
                    : word != null ? Strings(r).Any(v => v.Contains(word, StringComparison.OrdinalIgnoreCase))
                    : terms.Any(t => r[t.Item1]?.GetValueKind() == JsonValueKind.String && ((string)r[t.Item1]).Contains(t.Item2, StringComparison.OrdinalIgnoreCase)));
                return Page(found, page, per_page);
            });
            api.MapGet("/{module}", (string module, int? page, int? per_page) => Page(Records(modules, module), page, per_page));
            api.MapGet("/{module}/{id}", (string module, string id) => Page(Records(modules, module).Where(r => (string)r["id"] == id), 1, 1));
            api.MapGet("/{module}/{id}/{relation}", (string module, string id, string relation, int? per_page) =>
            {
                var list = data["related"][id]?[relation]?.AsArray();
                return list == null || list.Count == 0 ? Results.NoContent()
                    : Results.Json(new JsonObject { ["data"] = new JsonArray(list.Take(per_page ?? 200).Select(r => r.DeepClone()).ToArray()) });
            });
            api.MapPost("/{module}", async (string module, HttpRequest request) =>
            {
                var body = (await JsonNode.ParseAsync(request.Body)).AsObject();
                var answer = new JsonArray();
                foreach (var item in body["data"].AsArray())
                {
                    var record = item.DeepClone().AsObject();
                    if (module != "Calls" && module != "Clients" && string.IsNullOrEmpty((string)record["Last_Name"]))
                    {
                        answer.Add(new JsonObject { ["code"] = "MANDATORY_NOT_FOUND", ["status"] = "error", ["message"] = "required field not found" });
                        continue;
                    }
                    var id = (7000000100000L + data["nextId"].GetValue<long>()).ToString();
                    data["nextId"] = data["nextId"].GetValue<long>() + 1;
                    record["id"] = id;
                    if (record["Last_Name"] != null)
                        record["Full_Name"] = ((string)record["First_Name"] + " " + (string)record["Last_Name"]).Trim();
                    if (module == "Calls")
                    {
                        var parent = (record["Who_Id"] ?? record["What_Id"])?.ToString();
                        var related = (data["related"][parent] ??= new JsonObject()).AsObject();
                        ((related["To_Dos"] ??= new JsonArray()).AsArray()).Add(new JsonObject
                        {
                            ["id"] = id, ["Subject"] = record["Subject"]?.DeepClone(), ["Activity_Type"] = "Calls", ["Description"] = record["Description"]?.DeepClone(),
                            ["Call_Start_Time"] = record["Call_Start_Time"]?.DeepClone(), ["Date"] = record["Call_Start_Time"]?.DeepClone()
                        });
                    }
                    ((modules[module] ??= new JsonArray()).AsArray()).Add(record);
                    answer.Add(new JsonObject { ["code"] = "SUCCESS", ["status"] = "success", ["message"] = "record added", ["details"] = new JsonObject { ["id"] = id } });
                }
                return Results.Json(new JsonObject { ["data"] = answer }, statusCode: 201);
            });
        }

        private static IEnumerable<JsonNode> Records(JsonObject modules, string module) => modules[module]?.AsArray() ?? new JsonArray();

        private static IEnumerable<string> Strings(JsonNode record) => record.AsObject().Where(p => p.Value?.GetValueKind() == JsonValueKind.String).Select(p => (string)p.Value);

        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());

        private static IResult Page(IEnumerable<JsonNode> records, int? page, int? perPage)
        {
            var all = records.OrderBy(r => (string)r["id"]).ToArray();
            var size = perPage ?? 200;
            var rows = all.Skip(((page ?? 1) - 1) * size).Take(size).ToArray();
            if (rows.Length == 0)
                return Results.NoContent();
            return Results.Json(new JsonObject
            {
                ["data"] = new JsonArray(rows.Select(r => r.DeepClone()).ToArray()),
                ["info"] = new JsonObject { ["per_page"] = size, ["count"] = rows.Length, ["page"] = page ?? 1, ["more_records"] = ((page ?? 1) * size) < all.Length }
            });
        }
    }
}
