// Stands in for the Rezi (Dezrez) estate-agency API (CrmAddin.Rezi): auth.dezrez.com issues bearer tokens for the
// registered client (client credentials); api.dezrez.com/api/, with such a token and a Rezi-Api-Version header, serves
// people/{id}, globalsearch/people and globalsearch/groups (term in names, e-mails, numbers or address; paged, as
// { Collection, CurrentCount, TotalCount }), group/addgroup, group/{id}/addgroupmember, list/groupinterests and
// people/group/{id}. People are kept with Addresses and ContactItems; search answers carry Address, Telephones and
// Emails. The store comes from stubs/data/rezi.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Rezi
    {
        public const string AuthHost = "auth.dezrez.com";
        public const string Host = "api.dezrez.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "rezi.json"))).AsObject();
            var people = data["people"].AsArray();
            var groups = data["groups"].AsArray();
            var tokens = new HashSet<string>();
            var gate = new object();
            long next = 70000;
            static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray()).TrimStart('0');
            static IEnumerable<JsonNode> Items(JsonNode p, params string[] types) => p["ContactItems"].AsArray().Where(c => types.Contains((string)c["Type"]["SystemName"]));
            // The search answer's shape of a person.
            static JsonNode Found(JsonNode p) => new JsonObject
            {
                ["Id"] = (long)p["Id"], ["FirstName"] = (string)p["FirstName"], ["LastName"] = (string)p["LastName"], ["Note"] = (string)p["Note"],
                ["Address"] = p["Addresses"].AsArray().FirstOrDefault()?.DeepClone(),
                ["Telephones"] = new JsonArray(Items(p, "Mobile", "Telephone", "WorkPhone").Select(c => c.DeepClone()).ToArray()),
                ["Emails"] = new JsonArray(Items(p, "Email").Select(c => (JsonNode)new JsonObject { ["Value"] = (string)c["Value"] }).ToArray()),
            };
            IResult Page(IEnumerable<JsonNode> all, int size, int number)
            {
                var list = all.ToList();
                var page = list.Skip((Math.Max(number, 1) - 1) * Math.Max(size, 1)).Take(Math.Max(size, 1)).ToArray();
                return Results.Json(new JsonObject { ["Collection"] = new JsonArray(page), ["CurrentCount"] = page.Length, ["TotalCount"] = list.Count });
            }
            JsonObject Person(JsonNode posted)
            {
                var p = posted.DeepClone().AsObject();
                p["Id"] = ++next;
                var address = p["Address"];
                p.Remove("Address");
                p["Addresses"] = address == null ? new JsonArray() : new JsonArray(address.DeepClone());
                p["ContactItems"] ??= new JsonArray();
                people.Add(p);
                return p;
            }
            JsonObject GroupAnswer(JsonNode g) => new JsonObject
            {
                ["Id"] = (long)g["Id"], ["Name"] = (string)g["Name"],
                ["Members"] = new JsonArray(g["PersonIds"].AsArray().Select(id => (JsonNode)new JsonObject { ["Person"] = people.First(p => (long)p["Id"] == (long)id).DeepClone() }).ToArray())
            };

            app.MapPost("/Dezrez.Core.Api/oauth/token/", (HttpRequest http) =>
            {
                var f = http.Form;
                if (f["grant_type"] != "client_credentials" || f["client_id"] != (string)data["clientId"] || f["client_secret"] != (string)data["clientSecret"])
                    return Results.Json(new JsonObject { ["error"] = "invalid_client" }, statusCode: 400);
                var token = "rezi-" + Guid.NewGuid().ToString("N");
                lock (gate)
                    tokens.Add(token);
                return Results.Json(new JsonObject { ["access_token"] = token, ["token_type"] = "bearer", ["expires_in"] = 3600 });
            }).RequireHost(AuthHost).DisableAntiforgery();

            var api = app.MapGroup("/api").RequireHost(Host).AddEndpointFilter(async (ctx, n) =>
            {
                var request = ctx.HttpContext.Request;
                var auth = request.Headers.Authorization.ToString();
                bool ok;
                lock (gate)
                    ok = auth.StartsWith("Bearer ") && tokens.Contains(auth[7..]);
                if (!ok)
                    return Results.Json(new JsonObject { ["Message"] = "Authorization has been denied for this request.", ["ErrorType"] = "Unauthorized" }, statusCode: 401);
                return string.IsNullOrEmpty(request.Headers["Rezi-Api-Version"])
                    ? Results.Json(new JsonObject { ["Message"] = "The Rezi-Api-Version header is required.", ["ErrorType"] = "BadRequest" }, statusCode: 400)
                    : await n(ctx);
            });

            api.MapGet("/people/{id:long}", (long id) =>
            {
                lock (gate)
                {
                    var p = people.FirstOrDefault(x => (long)x["Id"] == id);
                    return p == null ? Results.Json(new JsonObject { ["Message"] = $"Person {id} not found", ["ErrorType"] = "NotFound" }, statusCode: 404) : Results.Json(Found(p));
                }
            });

            api.MapGet("/globalsearch/people", (string Term, int PageSize, int PageNumber) =>
            {
                var term = (Term ?? "").Trim();
                var digits = Digits(term);
                bool Match(JsonNode p) => digits.Length > 5 && !term.Any(char.IsLetter)
                    ? Items(p, "Mobile", "Telephone", "WorkPhone").Any(c => Digits((string)c["Value"]).EndsWith(digits))
                    : term.Split(' ', StringSplitOptions.RemoveEmptyEntries).All(w =>
                        new[] { (string)p["FirstName"], (string)p["LastName"] }.Concat(Items(p, "Email").Select(c => (string)c["Value"]))
                            .Concat(p["Addresses"].AsArray().SelectMany(a => a.AsObject().Select(kv => kv.Value?.ToString())))
                            .Any(v => v?.Contains(w, StringComparison.OrdinalIgnoreCase) == true));
                lock (gate)
                    return Page(people.Where(p => term.Length > 0 && Match(p)).Select(Found), PageSize, PageNumber);
            });

            api.MapGet("/globalsearch/groups", (string Term, int PageSize, int PageNumber) =>
            {
                lock (gate)
                    return Page(groups.Where(g => ((string)g["Name"]).Contains(Term ?? "", StringComparison.OrdinalIgnoreCase)).Select(g => (JsonNode)new JsonObject { ["Id"] = (long)g["Id"], ["Name"] = (string)g["Name"] }), PageSize, PageNumber);
            });

            api.MapPost("/group/addgroup", (JsonObject body) =>
            {
                lock (gate)
                {
                    var members = body["Members"]?.AsArray();
                    if (string.IsNullOrWhiteSpace((string)body["Name"]) || members == null || members.Count == 0)
                        return Results.Json(new JsonObject { ["Message"] = "A group needs a name and a member.", ["ErrorType"] = "Validation" }, statusCode: 400);
                    var g = new JsonObject { ["Id"] = ++next, ["Name"] = (string)body["Name"], ["PersonIds"] = new JsonArray(members.Select(m => (JsonNode)(long)Person(m["Person"])["Id"]).ToArray()) };
                    groups.Add(g);
                    return Results.Json(GroupAnswer(g));
                }
            });

            api.MapPut("/group/{id:long}/addgroupmember", (long id, JsonObject body) =>
            {
                lock (gate)
                {
                    var g = groups.FirstOrDefault(x => (long)x["Id"] == id);
                    if (g == null)
                        return Results.Json(new JsonObject { ["Message"] = $"Group {id} not found", ["ErrorType"] = "NotFound" }, statusCode: 404);
                    g["PersonIds"].AsArray().Add((long)Person(body["Person"])["Id"]);
                    return Results.Json(GroupAnswer(g));
                }
            });

            api.MapPost("/list/groupinterests", (int pageSize, int pageNumber) =>
            {
                lock (gate)
                    return Page(groups.Where(g => (bool?)g["Interested"] == true).Select(g => (JsonNode)new JsonObject { ["GroupId"] = (long)g["Id"] }), pageSize, pageNumber);
            });

            api.MapGet("/people/group/{id:long}", (long id) =>
            {
                lock (gate)
                {
                    var g = groups.FirstOrDefault(x => (long)x["Id"] == id);
                    return Results.Json(new JsonObject { ["Collection"] = new JsonArray((g?["PersonIds"].AsArray() ?? new JsonArray()).Select(pid => people.First(p => (long)p["Id"] == (long)pid).DeepClone()).ToArray()) });
                }
            });
        }
    }
}
