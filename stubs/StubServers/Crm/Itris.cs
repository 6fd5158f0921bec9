// Stands in for the itris recruitment REST API v2 (CrmAddin.Itris) at acme.itris.co.uk/api/v2 (Basic sign-in):
// GET {kind}/lastmodified?page=&from= (company, applicant, contact), GET person/duplicates (applicants and contacts by
// first/last name, telephone, e-mail; "*" = any), GET {kind}/{id}, GET {kind}/{id}/attachments, GET attachment/{id},
// POST {kind} (new id as text), POST {kind}/{id}/address|communication|comment, GET comment/categories and
// applicant/communication/method/types. Records come from stubs/data/itris.json.
using System.Text;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Itris
    {
        public const string Host = "acme.itris.co.uk";
        private const int PageSize = 100;

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "itris.json"))).AsObject();
            var next = 7000;
            var basic = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes($"{data["username"]}:{data["password"]}"));
            string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());
            JsonArray Kind(string kind) => data[kind] as JsonArray;
            JsonObject Find(string kind, string id) => Kind(kind)?.FirstOrDefault(r => r["id"]?.ToString() == id)?.AsObject();
            IResult NotFound() => Results.Json(new JsonObject { ["message"] = "Not found" }, statusCode: 404);
            bool Any(string v) => string.IsNullOrEmpty(v) || v == "*";
            IEnumerable<string> Comms(JsonNode r, int method) => (r["communications"]?.AsArray() ?? new JsonArray()).Where(c => (int)c["communicationMethod"] == method).Select(c => (string)c["value"]);

            var api = app.MapGroup("/api/v2").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
                ctx.HttpContext.Request.Headers.Authorization == basic ? await next(ctx) : Results.Json(new JsonObject { ["message"] = "Invalid username or password" }, statusCode: 401));

            api.MapGet("/comment/categories", () => Results.Json(data["commentCategories"].DeepClone()));
            api.MapGet("/applicant/communication/method/types", () => Results.Json(data["communicationTypes"].DeepClone()));
            api.MapGet("/attachment/{id}", (string id) =>
            {
                var a = Kind("applicant").Concat(Kind("contact")).SelectMany(r => r["attachments"]?.AsArray() ?? new JsonArray()).FirstOrDefault(x => x["id"]?.ToString() == id);
                return a == null ? NotFound() : Results.Json((string)a["data"]);
            });

            api.MapGet("/person/duplicates", (string firstName, string lastName, string telephone, string emailAddress) =>
            {
                if (Any(firstName) && Any(lastName) && Any(telephone) && Any(emailAddress))
                    return Results.Json(new JsonObject { ["applicants"] = new JsonArray(), ["contacts"] = new JsonArray() });
                var digits = Digits(telephone).TrimStart('0');
                bool Match(JsonNode r) =>
                    (Any(firstName) || string.Equals((string)r["firstName"], firstName, StringComparison.OrdinalIgnoreCase))
                    && (Any(lastName) || string.Equals((string)r["lastName"], lastName, StringComparison.OrdinalIgnoreCase))
                    && (Any(telephone) || (digits.Length > 5 && Comms(r, 2).Any(v => Digits(v).EndsWith(digits))))
                    && (Any(emailAddress) || Comms(r, 1).Any(v => string.Equals(v, emailAddress, StringComparison.OrdinalIgnoreCase)));
                JsonArray Of(string kind) => new JsonArray(Kind(kind).Where(Match).Select(r => Summary(r)).ToArray());
                return Results.Json(new JsonObject { ["applicants"] = Of("applicant"), ["contacts"] = Of("contact") });
            });

            api.MapGet("/{kind}/lastmodified", (string kind, int? page, string from) =>
            {
                if (Kind(kind) is not JsonArray all) return NotFound();
                var since = string.IsNullOrEmpty(from) ? DateTimeOffset.MinValue : DateTimeOffset.Parse(from);
                var found = all.Where(r => DateTimeOffset.Parse((string)r["lastModifiedDateTime"]) >= since).ToList();
                var p = Math.Max(1, page ?? 1);
                return Results.Json(new JsonObject { ["result"] = new JsonArray(found.Skip((p - 1) * PageSize).Take(PageSize).Select(r => Summary(r)).ToArray()), ["total"] = found.Count });
            });

            api.MapGet("/{kind}/{id}", (string kind, string id) => Find(kind, id) is JsonObject r ? Results.Json(Summary(r)) : NotFound());

            api.MapGet("/{kind}/{id}/attachments", (string kind, string id) =>
                Find(kind, id) is JsonObject r
                    ? Results.Json(new JsonArray((r["attachments"]?.AsArray() ?? new JsonArray()).Select(a => (JsonNode)new JsonObject { ["id"] = a["id"]?.DeepClone(), ["categoryName"] = (string)a["categoryName"] }).ToArray()))
                    : NotFound());

            api.MapPost("/{kind}", (string kind, JsonObject body) =>
            {
                if (Kind(kind) is not JsonArray all) return NotFound();
                if (string.IsNullOrWhiteSpace((string)body[kind == "company" ? "name" : "firstName"]))
                    return Results.Json(new JsonObject { ["message"] = "A name is required" }, statusCode: 400);
                var r = body.DeepClone().AsObject();
                var now = DateTimeOffset.UtcNow.ToString("o");
                r["id"] = ++next;
                r["communications"] = new JsonArray();
                r["addresses"] = new JsonArray();
                r["createdDateTime"] = now;
                r["lastModifiedDateTime"] = now;
                all.Add(r);
                return Results.Text(r["id"].ToString());
            });

            api.MapPost("/{kind}/{id}/{part}", (string kind, string id, string part, JsonObject body) =>
            {
                if (Find(kind, id) is not JsonObject r) return NotFound();
                JsonObject added;
                switch (part)
                {
                    case "address":
                        added = new JsonObject { ["locationName"] = "Main", ["address"] = (string)body["street"], ["postalCode"] = (string)body["postCode"] };
                        break;
                    case "communication":
                        var type = data["communicationTypes"].AsArray().FirstOrDefault(t => (string)t["id"] == (string)body["communicationTypeId"]);
                        if (type == null) return Results.Json(new JsonObject { ["message"] = "Unknown communication type" }, statusCode: 400);
                        added = new JsonObject { ["communicationMethod"] = (int)type["communicationMethod"], ["communicationMethodTypeName"] = (string)type["name"], ["value"] = (string)body["details"] };
                        break;
                    case "comment":
                        if (!data["commentCategories"].AsArray().Any(c => (string)c["id"] == (string)body["categoryId"]))
                            return Results.Json(new JsonObject { ["message"] = "Unknown comment category" }, statusCode: 400);
                        added = new JsonObject { ["id"] = ++next, ["categoryId"] = (string)body["categoryId"], ["comment"] = (string)body["comment"] };
                        break;
                    default:
                        return NotFound();
                }
                var list = part == "address" ? "addresses" : part == "communication" ? "communications" : "comments";
                (r[list] ??= new JsonArray()).AsArray().Add(added);
                r["lastModifiedDateTime"] = DateTimeOffset.UtcNow.ToString("o");
                return Results.Text(part == "comment" ? added["id"].ToString() : id);
            });

            api.MapGet("/{kind}/{id}/comments", (string kind, string id) =>
                Find(kind, id) is JsonObject r ? Results.Json((r["comments"] ?? new JsonArray()).DeepClone()) : NotFound());
        }

        // A record as the API gives it (attachments and comments have their own routes).
        private static JsonObject Summary(JsonNode r)
        {
            var o = r.DeepClone().AsObject();
            o.Remove("attachments");
            o.Remove("comments");
            return o;
        }
    }
}
