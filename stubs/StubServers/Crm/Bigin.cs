// Stands in for the Bigin v1 API (www.zohoapis.eu/bigin/v1, the EU data centre of Zoho's sign-in stand-in in ZohoCrm.cs,
// whose access tokens it accepts) that CrmAddin.Bigin calls: users?type=CurrentUser, settings/fields?module=,
// {Module}/search?phone= (numbers ending in those digits)|email=|word= (every word in some field; 204 when nothing
// matches), {Module} pages, {Module}/{id}, {Module}/{id}/{RelatedList}, POST {Module} (a call also lists under its
// contact's Calls). Records come from stubs/data/bigin.json; inserts are added to it.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Bigin
    {
        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "bigin.json"))).AsObject();
            var modules = data["modules"].AsObject();
            var api = app.MapGroup("/bigin/v1").RequireHost(ZohoCrm.ApiHost).AddEndpointFilter(async (ctx, next) =>
            {
                var auth = ctx.HttpContext.Request.Headers.Authorization.ToString();
                return ZohoCrm.Issued(auth) ? await next(ctx)
                    : Results.Json(new JsonObject { ["code"] = "INVALID_TOKEN", ["status"] = "error", ["message"] = "invalid oauth token", ["details"] = new JsonObject() }, statusCode: 401);
            });
            JsonArray Of(string module) => (modules[module] ??= new JsonArray()).AsArray();
            IResult Page(IEnumerable<JsonNode> rows, int? page, int? perPage)
            {
                var all = rows.ToArray();
                var size = perPage ?? 200;
                var shown = all.Skip(((page ?? 1) - 1) * size).Take(size).Select(r => r.DeepClone()).ToArray();
                return shown.Length == 0 ? Results.NoContent() : Results.Json(new JsonObject
                {
                    ["data"] = new JsonArray(shown),
                    ["info"] = new JsonObject { ["page"] = page ?? 1, ["per_page"] = size, ["count"] = shown.Length, ["more_records"] = (page ?? 1) * size < all.Length }
                });
            }

            api.MapGet("/users", () => Results.Json(new JsonObject { ["users"] = new JsonArray(data["user"].DeepClone()) }));
            api.MapGet("/settings/fields", (string module) => Results.Json(new JsonObject { ["fields"] = data["fields"][module]?.DeepClone() ?? new JsonArray() }));
            api.MapGet("/{module}/search", (string module, string phone, string email, string word, int? page, int? per_page) => Page(Of(module).Where(r =>
                phone != null ? Strings(r).Any(v => Digits(v).Length >= 6 && Digits(v).EndsWith(Digits(phone)))
                : email != null ? string.Equals((string)r["Email"], email, StringComparison.OrdinalIgnoreCase)
                : word.Split(' ', StringSplitOptions.RemoveEmptyEntries).All(w => Strings(r).Any(v => v.Contains(w, StringComparison.OrdinalIgnoreCase)))), page, per_page));
            api.MapGet("/{module}", (string module, int? page, int? per_page) => Page(Of(module), page, per_page));
            api.MapGet("/{module}/{id}", (string module, string id) => Page(Of(module).Where(r => (string)r["id"] == id), 1, 1));
            api.MapGet("/{module}/{id}/{list}", (string module, string id, string list, int? page, int? per_page) => Page(data["related"][id]?[list]?.AsArray() ?? new JsonArray(), page, per_page));
            api.MapPost("/{module}", async (string module, HttpRequest request) =>
            {
                var answer = new JsonArray();
                foreach (var item in (await JsonNode.ParseAsync(request.Body))["data"].AsArray())
                {
                    var record = item.DeepClone().AsObject();
                    if (module == "Contacts" && string.IsNullOrEmpty((string)record["Last_Name"]))
                    {
                        answer.Add(new JsonObject { ["code"] = "MANDATORY_NOT_FOUND", ["status"] = "error", ["message"] = "required field not found", ["details"] = new JsonObject { ["api_name"] = "Last_Name" } });
                        continue;
                    }
                    var id = (4150868000009000L + data["nextId"].GetValue<long>()).ToString();
                    data["nextId"] = data["nextId"].GetValue<long>() + 1;
                    record["id"] = id;
                    record["Modified_Time"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss+00:00");
                    // A company given by name is linked to the account of that name.
                    if (record["Account_Name"]?.GetValueKind() == JsonValueKind.String)
                    {
                        var name = (string)record["Account_Name"];
                        record["Account_Name"] = new JsonObject { ["name"] = name, ["id"] = (string)Of("Accounts").FirstOrDefault(a => (string)a["Account_Name"] == name)?["id"] };
                    }
                    if (module == "Calls" && record["Who_Id"]?["id"] != null)
                        (((data["related"][(string)record["Who_Id"]["id"]] ??= new JsonObject())["Calls"] ??= new JsonArray()).AsArray()).Add(record.DeepClone());
                    Of(module).Add(record);
                    answer.Add(new JsonObject { ["code"] = "SUCCESS", ["status"] = "success", ["message"] = "record added", ["details"] = new JsonObject { ["id"] = id } });
                }
                return Results.Json(new JsonObject { ["data"] = answer }, statusCode: 201);
            });
        }

        private static IEnumerable<string> Strings(JsonNode record) => record.AsObject().Where(p => p.Value?.GetValueKind() == JsonValueKind.String).Select(p => (string)p.Value)
            .Concat(record.AsObject().Where(p => p.Value?.GetValueKind() == JsonValueKind.Object && p.Value["name"] != null).Select(p => (string)p.Value["name"]));

        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());
    }
}
