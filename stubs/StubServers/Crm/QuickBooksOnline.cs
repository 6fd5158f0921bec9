// Stands in for QuickBooks Online (CrmAddin.QuickBooksOnline): Intuit's token endpoint at oauth.platform.intuit.com
// issues tokens for the app's client id and secret against a sign-in's code (the codes in the data), a known refresh
// token or one it issued; with such a bearer token the accounting API at quickbooks.api.intuit.com answers
// /v3/company/{id}/companyinfo/{id}, the query "SELECT * FROM Customer|Vendor STARTPOSITION n MAXRESULTS m" and POST
// customer/vendor (DisplayName unique, as the API demands). Companies, customers and vendors come from stubs/data/quickbooks.json.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class QuickBooksOnline
    {
        public const string Host = "quickbooks.api.intuit.com";
        public const string OAuthHost = "oauth.platform.intuit.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "quickbooks.json"))).AsObject();
            var accessTokens = new HashSet<string>();
            var refreshTokens = new HashSet<string>(data["refreshTokens"].AsArray().Select(t => (string)t));
            var codes = new HashSet<string>(data["codes"].AsArray().Select(t => (string)t));
            var gate = new object();
            var next = 1000;
            IResult Fault(int status, string message, string detail, string code) => Results.Json(new JsonObject { ["Fault"] = new JsonObject { ["Error"] = new JsonArray(new JsonObject { ["Message"] = message, ["Detail"] = detail, ["code"] = code }), ["type"] = "ValidationFault" } }, statusCode: status);

            app.MapPost("/oauth2/v1/tokens/bearer", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                if (form["client_id"] != (string)data["clientId"] || form["client_secret"] != (string)data["clientSecret"])
                    return Results.Json(new JsonObject { ["error"] = "invalid_client" }, statusCode: 401);
                lock (gate)
                {
                    if (form["grant_type"] == "authorization_code" ? !codes.Contains((string)form["code"]) : form["grant_type"] != "refresh_token" || !refreshTokens.Contains((string)form["refresh_token"]))
                        return Results.Json(new JsonObject { ["error"] = "invalid_grant" }, statusCode: 400);
                    var access = "qbo-at-" + Guid.NewGuid().ToString("N");
                    var refresh = "qbo-rt-" + Guid.NewGuid().ToString("N");
                    accessTokens.Add(access);
                    refreshTokens.Add(refresh);
                    return Results.Json(new JsonObject { ["token_type"] = "bearer", ["access_token"] = access, ["refresh_token"] = refresh, ["expires_in"] = 3600, ["x_refresh_token_expires_in"] = 8726400 });
                }
            }).RequireHost(OAuthHost);

            var api = app.MapGroup("/v3/company/{company}").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
            {
                var auth = ctx.HttpContext.Request.Headers.Authorization.ToString();
                bool ok;
                lock (gate)
                    ok = auth.StartsWith("Bearer ") && accessTokens.Contains(auth[7..]);
                if (!ok)
                    return Fault(401, "AuthenticationFailed", "Token expired", "3200");
                return data["companies"][(string)ctx.HttpContext.GetRouteValue("company")] == null ? Fault(403, "ApplicationAuthorizationFailed", "The company is not connected to this app", "003100") : await next(ctx);
            });

            api.MapGet("/companyinfo/{id}", (string company, string id) => id != company ? Fault(400, "Object Not Found", "Object Not Found : Something you're trying to use has been made inactive or is not found.", "610")
                : Results.Json(new JsonObject { ["CompanyInfo"] = data["companies"][company].DeepClone() }));
            api.MapGet("/query", (string query) =>
            {
                var m = Regex.Match(query ?? "", @"^SELECT \* FROM (Customer|Vendor) STARTPOSITION (\d+) MAXRESULTS (\d+)$", RegexOptions.IgnoreCase);
                if (!m.Success)
                    return Fault(400, "QueryParserError", "Encountered an error while parsing the query", "4000");
                lock (gate)
                {
                    var page = data[m.Groups[1].Value].AsArray().Skip(Math.Max(int.Parse(m.Groups[2].Value), 1) - 1).Take(int.Parse(m.Groups[3].Value)).Select(r => r.DeepClone()).ToArray();
                    var response = new JsonObject { ["startPosition"] = int.Parse(m.Groups[2].Value), ["maxResults"] = page.Length };
                    if (page.Length > 0)
                        response[m.Groups[1].Value] = new JsonArray(page);
                    return Results.Json(new JsonObject { ["QueryResponse"] = response });
                }
            });
            api.MapPost("/{entity:regex(^(customer|vendor)$)}", (string entity, JsonObject body) =>
            {
                var type = char.ToUpperInvariant(entity[0]) + entity[1..];
                var name = (string)body["DisplayName"];
                lock (gate)
                {
                    var list = data[type].AsArray();
                    if (string.IsNullOrWhiteSpace(name))
                        return Fault(400, "Required param missing, need to supply the required value for the API", "Required parameter DisplayName is missing in the request", "2020");
                    var same = list.FirstOrDefault(r => string.Equals((string)r["DisplayName"], name, StringComparison.OrdinalIgnoreCase));
                    if (same != null)
                        return Fault(400, "Duplicate Name Exists Error", "The name supplied already exists. : Id=" + same["Id"], "6240");
                    var record = body.DeepClone().AsObject();
                    record["Id"] = (++next).ToString();
                    list.Add(record);
                    return Results.Json(new JsonObject { [type] = record.DeepClone(), ["time"] = DateTime.UtcNow.ToString("o") });
                }
            });
        }
    }
}
