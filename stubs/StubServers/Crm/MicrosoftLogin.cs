// Stands in for the Microsoft identity platform's token endpoint (login.microsoftonline.com/{tenant}/oauth2/v2.0/token) for
// the client-credentials grant that Device.Graph asks for to publish "In a call": it issues an app-only Graph token
// (scope https://graph.microsoft.com/.default) to an app registered in that tenant. Apps come from stubs/data/microsoftlogin.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class MicrosoftLogin
    {
        public const string Host = "login.microsoftonline.com";
        // App-only tokens issued so far; the Graph stand-in (Teams.cs) accepts them.
        internal static readonly HashSet<string> AppTokens = new HashSet<string>();

        public static void Map(WebApplication app, string dataDir)
        {
            var apps = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "microsoftlogin.json")))["apps"].AsArray();
            IResult Error(int status, string error, string description) =>
                Results.Json(new JsonObject { ["error"] = error, ["error_description"] = description }, statusCode: status);

            app.MapPost("/{tenant}/oauth2/v2.0/token", (HttpRequest rq, string tenant) =>
            {
                var f = rq.Form;
                if (f["grant_type"] != "client_credentials")
                    return Error(400, "unsupported_grant_type", "AADSTS70003: The app requested an unsupported grant type.");
                if (!apps.Any(a => (string)a["tenant"] == tenant && (string)a["clientId"] == f["client_id"] && (string)a["clientSecret"] == f["client_secret"]))
                    return Error(401, "invalid_client", "AADSTS7000215: Invalid client secret provided.");
                if (f["scope"] != "https://graph.microsoft.com/.default")
                    return Error(400, "invalid_scope", "AADSTS1002012: The provided value for scope is not valid.");
                var token = "app-" + Guid.NewGuid().ToString("N");
                AppTokens.Add(token);
                return Results.Json(new JsonObject { ["token_type"] = "Bearer", ["expires_in"] = 3599, ["access_token"] = token });
            }).RequireHost(Host).DisableAntiforgery();
        }

        internal static bool Issued(string authorization) =>
            authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) && AppTokens.Contains(authorization.Substring(7));
    }
}
