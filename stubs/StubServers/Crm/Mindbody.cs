// Stands in for the Mindbody public API v6 (CrmAddin.Mindbody) at api.mindbodyonline.com: POST
// /public/v6/usertoken/issue gives a staff token for the site's username and password; with the Api-Key and SiteId
// headers and that token: GET client/requiredclientfields, GET client/clients?request.searchText=|request.clientIds=
// &request.offset=&request.limit= (paged), POST client/addclient and POST client/addcontactlog. Store: stubs/data/mindbody.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Mindbody
    {
        public const string Host = "api.mindbodyonline.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "mindbody.json"))).AsObject();
            var clients = data["clients"].AsArray();
            var tokens = new HashSet<string>();
            var gate = new object();
            var counter = 90000;

            bool Site(HttpRequest r) => r.Headers["Api-Key"] == (string)data["apiKey"] && r.Headers["SiteId"] == (string)data["siteId"];
            IResult Error(string code, string message, int status) =>
                Results.Json(new JsonObject { ["Error"] = new JsonObject { ["Message"] = message, ["Code"] = code } }, statusCode: status);

            app.MapPost("/public/v6/usertoken/issue", (HttpRequest r, JsonObject body) =>
            {
                if (!Site(r))
                    return Error("DeniedAccess", "Invalid API key or site id.", 401);
                if ((string)body["Username"] != (string)data["username"] || (string)body["Password"] != (string)data["password"])
                    return Error("InvalidUserCredentials", "The username or password is not valid.", 401);
                var token = "mb-" + Guid.NewGuid().ToString("N");
                lock (gate)
                    tokens.Add(token);
                return Results.Json(new JsonObject { ["TokenType"] = "Bearer", ["AccessToken"] = token });
            }).RequireHost(Host);

            var api = app.MapGroup("/public/v6/client").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
            {
                var r = ctx.HttpContext.Request;
                bool ok;
                lock (gate)
                    ok = Site(r) && tokens.Contains(r.Headers.Authorization.ToString().Replace("Bearer ", ""));
                return ok ? await next(ctx) : Error("DeniedAccess", "Authentication failed.", 401);
            });

            api.MapGet("/requiredclientfields", () => Results.Json(new JsonObject { ["RequiredClientFields"] = data["requiredClientFields"].DeepClone() }));
            api.MapGet("/clients", (HttpRequest r) =>
            {
                var text = (string)r.Query["request.searchText"];
                var ids = r.Query["request.clientIds"].Select(i => i).ToHashSet();
                var offset = int.TryParse(r.Query["request.offset"], out var o) ? o : 0;
                var limit = int.TryParse(r.Query["request.limit"], out var l) ? l : 100;
                List<JsonNode> found;
                lock (gate)
                    found = clients.Where(c => (ids.Count == 0 || ids.Contains((string)c["Id"])) && (string.IsNullOrEmpty(text) || Matches(c, text))).ToList();
                var page = found.Skip(offset).Take(limit).Select(c => c.DeepClone()).ToArray();
                return Results.Json(new JsonObject
                {
                    ["PaginationResponse"] = new JsonObject { ["RequestedLimit"] = limit, ["RequestedOffset"] = offset, ["PageSize"] = page.Length, ["TotalResults"] = found.Count },
                    ["Clients"] = new JsonArray(page),
                });
            });
            api.MapPost("/addclient", (JsonObject client) =>
            {
                var missing = data["requiredClientFields"].AsArray().Select(f => (string)f).Concat(new[] { "FirstName", "LastName" })
                    .Where(f => string.IsNullOrWhiteSpace((string)client[f])).ToList();
                if (missing.Count > 0)
                    return Error("MissingRequiredFields", "The following required fields are missing: " + string.Join(", ", missing), 400);
                lock (gate)
                {
                    client["Id"] = (counter++).ToString();
                    client["IsCompany"] = false;
                    client["Status"] = "Non-Member";
                    clients.Add(client.DeepClone());
                }
                return Results.Json(new JsonObject { ["Client"] = client });
            });
            api.MapPost("/addcontactlog", (JsonObject log) =>
            {
                lock (gate)
                {
                    var client = clients.FirstOrDefault(c => (string)c["Id"] == (string)log["ClientId"]);
                    if (client == null)
                        return Error("ClientNotFound", "Client not found.", 400);
                    if (string.IsNullOrWhiteSpace((string)log["Text"]))
                        return Error("InvalidParameter", "Text is required.", 400);
                    log["Id"] = (counter++).ToString();
                    (client["ContactLogs"] ??= new JsonArray()).AsArray().Add(log.DeepClone());
                    return Results.Json(log);
                }
            });
        }

        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());

        // Mindbody's client search: the start of a first or last name, an email address, or a phone number.
        private static bool Matches(JsonNode c, string text)
        {
            var words = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.All(w => new[] { "FirstName", "LastName" }.Any(f => ((string)c[f] ?? "").StartsWith(w, StringComparison.OrdinalIgnoreCase))))
                return true;
            if (string.Equals((string)c["Email"], text, StringComparison.OrdinalIgnoreCase))
                return true;
            var digits = Digits(text);
            return digits.Length >= 6 && digits.Length == text.Length
                && new[] { "MobilePhone", "HomePhone", "WorkPhone" }.Any(f => Digits((string)c[f]).Length >= 6 && (Digits((string)c[f]).EndsWith(digits) || digits.EndsWith(Digits((string)c[f]))));
        }
    }
}
