// Stands in for a RecruitNow Cockpit (HoneyComb) server (CrmAddin.RecruitNowCockpit) at the URL its settings give (here
// http://127.0.0.1/rnc-acme), REST API v2 under /rest/api/v2 with the X-Api-Key header: GET users|departments|Candidates|
// Companies|CompanyContacts?limit=&start=&filter= (paged id/name results), GET {type}/{id}, GET contactmoments/categories?type=,
// POST Companies|Candidates and Companies/{id}/companycontacts (create; a taken email address is refused as Cockpit does) and
// POST {record}/contactmoments (a contact moment needs a time, remarks and a category). Store: stubs/data/recruitnowcockpit.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class RecruitNowCockpit
    {
        public const string Host = "127.0.0.1";
        private const string Types = "^(users|departments|Candidates|Companies|CompanyContacts)$";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "recruitnowcockpit.json"))).AsObject();
            var gate = new object();
            var counter = 9000;
            var api = app.MapGroup("/rnc-acme/rest/api/v2").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
                ctx.HttpContext.Request.Headers["X-Api-Key"] == (string)data["apiKey"]
                    ? await next(ctx)
                    : Results.Json(new JsonObject { ["title"] = "The API key is not valid" }, statusCode: 401));

            JsonArray Store(string type) => data[data.ContainsKey(type) ? type : data.Select(kv => kv.Key).First(k => k.Equals(type, StringComparison.OrdinalIgnoreCase))].AsArray();

            api.MapGet("/contactmoments/categories", (string type) =>
                Results.Json(new JsonObject { ["results"] = data["categories"][type]?.DeepClone() ?? new JsonArray() }));

            api.MapGet("/{type:regex(" + Types + ")}", (string type, int? limit, int? start, string filter) =>
            {
                List<JsonNode> all;
                lock (gate)
                    all = Store(type).Where(r => Matches(r, filter)).ToList();
                var page = all.Skip(start ?? 0).Take(limit ?? 1000).Select(r => (JsonNode)new JsonObject { ["id"] = (string)r["id"], ["name"] = Name(r) }).ToArray();
                return Results.Json(new JsonObject { ["resultCount"] = page.Length, ["skippedResults"] = start ?? 0, ["totalResults"] = all.Count, ["results"] = new JsonArray(page) });
            });

            api.MapGet("/{type:regex(" + Types + ")}/{id}", (string type, string id) =>
            {
                lock (gate)
                {
                    var r = Store(type).FirstOrDefault(x => (string)x["id"] == id);
                    return r == null ? Results.Json(new JsonObject { ["title"] = "Not found" }, statusCode: 404) : Results.Json(r.DeepClone());
                }
            });

            IResult Create(string type, JsonObject body, JsonObject company)
            {
                lock (gate)
                {
                    var email = (string)body["emailAddress"];
                    if (email != null && Store(type).Any(r => string.Equals((string)r["emailAddress"], email, StringComparison.OrdinalIgnoreCase)))
                        return Results.Json(new JsonObject { ["title"] = "One or more validation errors occurred.", ["errors"] = new JsonObject { ["$.emailAddress"] = new JsonArray("ValueNotUnique") } }, statusCode: 400);
                    body["id"] = (counter++).ToString();
                    if (company != null)
                        body["companyRelatedContacts"] = new JsonArray(new JsonObject { ["company"] = new JsonObject { ["id"] = (string)company["id"], ["name"] = (string)company["name"] } });
                    Store(type).Add(body.DeepClone());
                    return Results.Json(body);
                }
            }

            api.MapPost("/{type:regex(^(Companies|Candidates)$)}", (string type, JsonObject body) => Create(type, body, null));
            api.MapPost("/Companies/{companyId}/companycontacts", (string companyId, JsonObject body) =>
            {
                JsonNode company;
                lock (gate)
                    company = Store("Companies").FirstOrDefault(c => (string)c["id"] == companyId);
                return company == null ? Results.Json(new JsonObject { ["title"] = "Company not found" }, statusCode: 404) : Create("CompanyContacts", body, company.AsObject());
            });

            // The record is {type}/{id}, or Companies/{companyId}/CompanyContacts/{id} for a company's contact.
            api.MapPost("/{**record}", (string record, JsonObject body) =>
            {
                var parts = record.Split('/');
                if (parts.Length < 3 || parts[^1] != "contactmoments")
                    return Results.NotFound();
                var type = parts[^3];
                lock (gate)
                {
                    var target = Store(type).FirstOrDefault(r => (string)r["id"] == parts[^2]);
                    if (target == null)
                        return Results.Json(new JsonObject { ["title"] = "Record not found" }, statusCode: 404);
                    if (body["timeOfContact"] == null || string.IsNullOrEmpty((string)body["remarks"]) || string.IsNullOrEmpty((string)body["category"]?["id"]))
                        return Results.Json(new JsonObject { ["title"] = "A contact moment needs a time, remarks and a category" }, statusCode: 400);
                    body["id"] = "cm-" + counter++;
                    (target["contactMoments"] ??= new JsonArray()).AsArray().Add(body.DeepClone());
                    return Results.Json(body);
                }
            });
        }

        private static string Name(JsonNode r) => (string)r["name"] ?? ((string)r["firstName"] + " " + (string)r["lastName"]).Trim();

        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());

        // Cockpit's quick filter: a part of the name (a quoted phrase ending in * as a prefix), an email address, or a number.
        private static bool Matches(JsonNode r, string filter)
        {
            if (string.IsNullOrWhiteSpace(filter))
                return true;
            var f = filter.Trim('"').TrimEnd('*');
            if (Name(r).Contains(f, StringComparison.OrdinalIgnoreCase) || string.Equals((string)r["emailAddress"], f, StringComparison.OrdinalIgnoreCase))
                return true;
            var digits = Digits(f);
            return digits.Length >= 6 && f.All(ch => char.IsDigit(ch) || " +-().".Contains(ch))
                && new[] { r["phoneNumber"]?["number"], r["mobilePhoneNumber"]?["number"] }.Any(n => n != null && Digits((string)n).EndsWith(digits[^9..]));
        }
    }
}
