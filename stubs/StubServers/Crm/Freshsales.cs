// Stands in for the Freshsales REST API (https://<bundle alias>.freshsales.io/api/, header "Authorization: Token
// token=<API key>") that CrmAddin.Freshsales calls: GET selector/{name}; POST filtered_search/{contact|sales_account}
// ?page= (rules starts_with/contains_any/is_in, all must hold; 25 a page) -> {contacts|sales_accounts, meta}; GET
// {contacts|sales_accounts}/{id} -> {contact|sales_account}; POST {contacts|sales_accounts} stores a record (a contact's
// sales_accounts ids become its accounts) and POST phone_calls stores a call. Keys and records come from
// stubs/data/freshsales.json; a wrong key answers 401 with the API's message.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class Freshsales
    {
        public const string Host = "acme.freshsales.io";
        private const int PageSize = 25;

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "freshsales.json"))).AsObject();
            var sync = new object();
            app.MapGet("/api/selector/{name}", (HttpRequest request, string name) =>
                !Authorized(data, request) ? Refused() : Results.Json(new JsonObject { [name] = data["selectors"][name]?.DeepClone() ?? new JsonArray() })).RequireHost(Host);
            app.MapPost("/api/filtered_search/{resource}", async (HttpRequest request, string resource) =>
            {
                if (!Authorized(data, request))
                    return Refused();
                var rules = ((await JsonNode.ParseAsync(request.Body))?["filter_rule"] as JsonArray) ?? new JsonArray();
                var page = int.Parse(request.Query["page"].FirstOrDefault() ?? "1");
                lock (sync)
                {
                    var found = Store(data, resource + "s").Where(r => rules.All(rule => Matches(r, rule))).ToArray();
                    return Results.Json(new JsonObject
                    {
                        [resource + "s"] = new JsonArray(found.Skip((page - 1) * PageSize).Take(PageSize).Select(r => r.DeepClone()).ToArray()),
                        ["meta"] = new JsonObject { ["total_pages"] = Math.Max(1, (found.Length + PageSize - 1) / PageSize), ["total"] = found.Length }
                    });
                }
            }).RequireHost(Host);
            app.MapGet("/api/{collection}/{id}", (HttpRequest request, string collection, string id) =>
            {
                if (!Authorized(data, request))
                    return Refused();
                lock (sync)
                {
                    var record = Store(data, collection).FirstOrDefault(r => r["id"].ToString() == id);
                    return record == null ? Results.Json(new JsonObject { ["errors"] = new JsonObject { ["code"] = 404, ["message"] = new JsonArray("Record not found") } }, statusCode: 404)
                        : Results.Json(new JsonObject { [collection.TrimEnd('s')] = record.DeepClone() });
                }
            }).RequireHost(Host);
            app.MapPost("/api/{collection}", async (HttpRequest request, string collection) =>
            {
                if (!Authorized(data, request))
                    return Refused();
                var resource = collection.TrimEnd('s');
                var record = (await JsonNode.ParseAsync(request.Body))[resource].DeepClone().AsObject();
                lock (sync)
                {
                    record["id"] = data["next_id"].GetValue<long>();
                    data["next_id"] = record["id"].GetValue<long>() + 1;
                    record["updated_at"] = DateTime.UtcNow.ToString("o");
                    if (resource == "contact")
                    {
                        record["display_name"] = ((string)record["first_name"] + " " + (string)record["last_name"]).Trim();
                        foreach (var link in (record["sales_accounts"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                            link["name"] = (string)Store(data, "sales_accounts").FirstOrDefault(a => a["id"].ToString() == link["id"].ToString())?["name"];
                    }
                    Store(data, collection).Add(record);
                    return Results.Json(new JsonObject { [resource] = record.DeepClone() });
                }
            }).RequireHost(Host);
        }

        private static bool Authorized(JsonObject data, HttpRequest request) =>
            data["keys"].AsArray().Any(k => request.Headers.Authorization == "Token token=" + (string)k);

        private static IResult Refused() =>
            Results.Json(new JsonObject { ["login"] = "failed", ["message"] = "Incorrect or expired API key" }, statusCode: 401);

        private static JsonArray Store(JsonObject data, string collection) => (data["records"][collection] ??= new JsonArray()).AsArray();

        private static bool Matches(JsonNode record, JsonNode rule)
        {
            var text = record[(string)rule["attribute"]]?.ToString() ?? "";
            var wanted = rule["value"] is JsonArray a ? a.Select(v => v.ToString()).ToArray() : new[] { rule["value"]?.ToString() ?? "" };
            return (string)rule["operator"] switch
            {
                "starts_with" => wanted.Any(w => text.StartsWith(w, StringComparison.OrdinalIgnoreCase)),
                "is_in" => wanted.Any(w => text.Equals(w, StringComparison.OrdinalIgnoreCase)),
                // Numbers match on their digits, whatever their format.
                "contains_any" => wanted.Any(w => text.Contains(w, StringComparison.OrdinalIgnoreCase) || (Digits(w).Length > 0 && Digits(text).EndsWith(Digits(w).TrimStart('0')))),
                _ => false
            };
        }

        private static string Digits(string s) => Regex.Replace(s, @"\D", "");
    }
}
