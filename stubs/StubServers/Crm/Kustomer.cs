// Stands in for the Kustomer REST API v1 (CrmAddin.Kustomer) at api.kustomerapp.com and api.prod2.kustomerapp.com:
// GET customers/{id}, POST customers/search (and/or criteria on phone, e-mail, name, company, address, urls, updated_at;
// sort, includeDeleted, page links), POST customers, POST customers/{id}/conversations, POST conversations/{id}/notes.
// Every call needs "Authorization: Bearer <apiKey>"; customers come from stubs/data/kustomer.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Kustomer
    {
        public const string Host = "api.kustomerapp.com";
        private const int PageSize = 50;

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "kustomer.json"))).AsObject();
            var customers = data["customers"].AsArray();
            var conversations = new JsonArray();
            IResult Error(int status, string code, string title) =>
                Results.Json(new JsonObject { ["errors"] = new JsonArray(new JsonObject { ["status"] = status, ["code"] = code, ["title"] = title }) }, statusCode: status);

            var api = app.MapGroup("/v1").RequireHost(Host, "api.prod2.kustomerapp.com").AddEndpointFilter(async (ctx, next) =>
                ctx.HttpContext.Request.Headers.Authorization == "Bearer " + (string)data["apiKey"]
                    ? await next(ctx) : Error(401, "unauthorized", "Unauthorized"));

            api.MapGet("/customers/{id}", (string id) =>
            {
                var c = customers.FirstOrDefault(x => (string)x["id"] == id);
                return c == null ? Error(404, "not_found", "Not Found") : Results.Json(new JsonObject { ["data"] = c.DeepClone() });
            });

            api.MapPost("/customers/search", (JsonObject body, int? page) =>
            {
                var p = page ?? 1;
                var found = customers.Where(c => Matches(body, c["attributes"]) && ((bool?)body["includeDeleted"] == true || (bool?)c["attributes"]["deleted"] != true));
                if (body["sort"] != null)
                    found = found.OrderBy(c => DateTimeOffset.Parse((string)c["attributes"]["updatedAt"]));
                var all = found.ToList();
                var next = all.Count > p * PageSize ? $"/v1/customers/search?page={p + 1}" : null;
                return Results.Json(new JsonObject
                {
                    ["data"] = new JsonArray(all.Skip((p - 1) * PageSize).Take(PageSize).Select(c => c.DeepClone()).ToArray()),
                    ["links"] = new JsonObject { ["next"] = next },
                    ["meta"] = new JsonObject { ["pageSize"] = PageSize, ["page"] = p, ["total"] = all.Count },
                });
            });

            api.MapPost("/customers", (JsonObject body) =>
            {
                if (string.IsNullOrWhiteSpace((string)body["name"]))
                    return Error(400, "validation_error", "Request validation error");
                var now = DateTimeOffset.UtcNow.ToString("o");
                var c = new JsonObject
                {
                    ["type"] = "customer",
                    ["id"] = "cus" + Guid.NewGuid().ToString("N")[..12],
                    ["attributes"] = new JsonObject
                    {
                        ["name"] = (string)body["name"], ["displayName"] = (string)body["name"], ["companyName"] = (string)body["company"],
                        ["emails"] = body["emails"]?.DeepClone() ?? new JsonArray(), ["phones"] = body["phones"]?.DeepClone() ?? new JsonArray(),
                        ["urls"] = body["urls"]?.DeepClone() ?? new JsonArray(), ["locations"] = body["locations"]?.DeepClone() ?? new JsonArray(),
                        ["createdAt"] = now, ["updatedAt"] = now,
                    },
                };
                customers.Add(c);
                return Results.Json(new JsonObject { ["data"] = c.DeepClone() }, statusCode: 201);
            });

            api.MapPost("/customers/{id}/conversations", (string id, JsonObject body) =>
            {
                if (!customers.Any(x => (string)x["id"] == id))
                    return Error(404, "not_found", "Not Found");
                var conv = new JsonObject { ["type"] = "conversation", ["id"] = "con" + (conversations.Count + 1), ["customer"] = id, ["attributes"] = body.DeepClone(), ["notes"] = new JsonArray() };
                conversations.Add(conv);
                return Results.Json(new JsonObject { ["data"] = new JsonObject { ["type"] = "conversation", ["id"] = (string)conv["id"], ["attributes"] = body.DeepClone() } }, statusCode: 201);
            });

            api.MapPost("/conversations/{id}/notes", (string id, JsonObject body) =>
            {
                var conv = conversations.FirstOrDefault(x => (string)x["id"] == id);
                if (conv == null)
                    return Error(404, "not_found", "Not Found");
                conv["notes"].AsArray().Add(body.DeepClone());
                return Results.Json(new JsonObject { ["data"] = new JsonObject { ["type"] = "note", ["id"] = id + "n" + conv["notes"].AsArray().Count } }, statusCode: 201);
            });

            api.MapGet("/conversations/{id}", (string id) =>
            {
                var conv = conversations.FirstOrDefault(x => (string)x["id"] == id);
                return conv == null ? Error(404, "not_found", "Not Found") : Results.Json(new JsonObject { ["data"] = conv.DeepClone() });
            });
        }

        // A criteria object: "and"/"or" arrays of criteria, or { attribute: { comparator: value } }.
        private static bool Matches(JsonObject criteria, JsonNode a)
        {
            foreach (var (key, value) in criteria)
            {
                if (key == "and" && !value.AsArray().All(c => Matches(c.AsObject(), a))) return false;
                if (key == "or" && !value.AsArray().Any(c => Matches(c.AsObject(), a))) return false;
                var values = Values(key, a);
                if (values == null || value is not JsonObject cmp) continue;
                foreach (var (op, v) in cmp)
                {
                    var ok = op switch
                    {
                        "equals" when key == "customer_phone" => values.Any(x => Digits(x) == Digits((string)v)),
                        "equals" => values.Any(x => string.Equals(x, (string)v, StringComparison.OrdinalIgnoreCase)),
                        "contains" => values.Any(x => x.Contains((string)v, StringComparison.OrdinalIgnoreCase)),
                        "gt" => values.Any(x => DateTimeOffset.Parse(x) > DateTimeOffset.Parse(v.ToString(), null, System.Globalization.DateTimeStyles.AssumeUniversal)),
                        _ => false,
                    };
                    if (!ok) return false;
                }
            }
            return true;
        }

        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());

        private static IEnumerable<string> Values(string attribute, JsonNode a)
        {
            IEnumerable<string> Of(string list, string prop) => (a[list]?.AsArray() ?? new JsonArray()).Select(x => (string)x[prop]).Where(x => x != null);
            return attribute switch
            {
                "customer_phone" => Of("phones", "phone"),
                "customer_email" => Of("emails", "email"),
                "customer_urls" => Of("urls", "url"),
                "customer_name" => new[] { (string)a["name"] ?? "" },
                "company_name" => new[] { (string)a["companyName"] ?? "" },
                "customer_updated_at" => new[] { (string)a["updatedAt"] },
                "customer_address" => new[] { string.Join(" ", (a["locations"]?.AsArray() ?? new JsonArray())
                    .SelectMany(l => new[] { "address", "address2", "cityName", "regionName", "zipCode", "countryName" }.Select(f => (string)l[f]).Where(x => x != null))) },
                _ => null,
            };
        }
    }
}
