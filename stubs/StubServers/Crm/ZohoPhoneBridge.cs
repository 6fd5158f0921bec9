// Stands in for Zoho PhoneBridge (CrmAddin.ZohoPhoneBridge) in Zoho's "in" data centre: the refresh-token grant at
// accounts.zoho.in/oauth/v2/token (issues an access token), and at www.zohoapis.in/phonebridge/v3 the POST integrate,
// clicktodial, callcontrol (the add-in's callback addresses, kept per token's client), callnotify and clicktodialerror
// (kept as that client's call log), and DELETE clicktodial / callcontrol. A Bearer token it issued must come with each
// call; clients and refresh tokens come from stubs/data/zohophonebridge.json. (accounts.zoho.com/oauth/serverinfo, which
// names the data centres, is Crm/ZohoCrm.cs's.)
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class ZohoPhoneBridge
    {
        public const string Host = "accounts.zoho.in";
        public const string ApiHost = "www.zohoapis.in";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "zohophonebridge.json"))).AsObject();
            var tokens = new Dictionary<string, string>();

            app.MapPost("/oauth/v2/token", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                var client = data["clients"][form["client_id"].ToString()];
                if (client == null || (string)client["secret"] != form["client_secret"])
                    return Results.Json(new JsonObject { ["error"] = "invalid_client" });
                if (form["grant_type"] != "refresh_token" || !client["refreshTokens"].AsArray().Any(t => (string)t == form["refresh_token"]))
                    return Results.Json(new JsonObject { ["error"] = "invalid_code" });
                var access = Guid.NewGuid().ToString("N");
                tokens[access] = form["client_id"];
                return Results.Json(new JsonObject { ["access_token"] = access, ["api_domain"] = "https://" + ApiHost, ["token_type"] = "Bearer", ["expires_in"] = 3600 });
            }).RequireHost(Host);

            var api = app.MapGroup("/phonebridge/v3").RequireHost(ApiHost).AddEndpointFilter(async (ctx, next) =>
                tokens.ContainsKey(((string)ctx.HttpContext.Request.Headers.Authorization ?? "").Replace("Bearer ", ""))
                    ? await next(ctx)
                    : Results.Json(new JsonObject { ["code"] = "INVALID_TOKEN", ["message"] = "invalid oauth token" }, statusCode: 401));

            JsonObject Client(HttpRequest r) => data["clients"][tokens[((string)r.Headers.Authorization).Replace("Bearer ", "")]].AsObject();

            api.MapPost("/{action}", async (string action, HttpRequest request) =>
            {
                var client = Client(request);
                var form = request.HasFormContentType ? await request.ReadFormAsync() : null;
                var values = new JsonObject();
                foreach (var kv in (IEnumerable<KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues>>)form ?? Array.Empty<KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues>>())
                    values[kv.Key] = kv.Value.ToString();
                switch (action)
                {
                    case "integrate":
                        client["integrated"] = true;
                        break;
                    case "clicktodial":
                    case "callcontrol":
                        client[action] = values;
                        break;
                    case "callnotify":
                    case "clicktodialerror":
                        values["action"] = action;
                        client["log"].AsArray().Add(values);
                        break;
                    default:
                        return Results.Json(new JsonObject { ["code"] = "INVALID_URL_PATTERN", ["message"] = "Please check if the URL trying to access is a correct one" }, statusCode: 404);
                }
                return Results.Json(new JsonObject { ["code"] = "SUCCESS", ["message"] = action + " done" });
            });

            api.MapDelete("/{action}", (string action, HttpRequest request) =>
            {
                Client(request).Remove(action);
                return Results.Json(new JsonObject { ["code"] = "SUCCESS", ["message"] = action + " removed" });
            });
        }
    }
}
