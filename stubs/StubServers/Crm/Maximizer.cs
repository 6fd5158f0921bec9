// Stands in for an on-premise Maximizer CRM server (CrmAddin.MaximizerCrm) at maximizer.acme.example: POST
// /MaximizerWebAuthentication/OAuth2/Token issues tokens for the app's client id and secret against a known refresh token
// or one it issued; POST /MaximizerWebData/Data.svc/json/{method} answers GetSystemInfo, TokenValid, SchemaRead,
// AbEntryRead (its SearchQuery of $AND/$OR/$EQ/$LIKE/$PHRASE evaluated on the store), AbEntryCreate and NoteCreate
// for a request whose Token is such an access token. Address book entries come from stubs/data/maximizer.json.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class Maximizer
    {
        public const string Host = "maximizer.acme.example";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "maximizer.json"))).AsObject();
            var accessTokens = new HashSet<string>();
            var refreshTokens = new HashSet<string>(data["refreshTokens"].AsArray().Select(t => (string)t));
            var entries = data["entries"].AsArray();
            var notes = new JsonArray();
            var gate = new object();
            var next = 1000;
            // The web data service answers every call as an octet stream, errors with a non-zero Code.
            IResult Reply(JsonObject body) => Results.Text(body.ToJsonString(), "application/octet-stream");
            IResult Fail(int code, string message) => Reply(new JsonObject { ["Code"] = -1, ["Msg"] = new JsonArray(new JsonObject { ["Message"] = message, ["ErrorCode"] = code }) });

            app.MapPost("/MaximizerWebAuthentication/OAuth2/Token", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                if (form["client_id"] != (string)data["clientId"] || form["client_secret"] != (string)data["clientSecret"])
                    return Results.Json(new JsonObject { ["error"] = "invalid_client" }, statusCode: 401);
                lock (gate)
                {
                    if (form["grant_type"] != "refresh_token" || !refreshTokens.Contains((string)form["refresh_token"]))
                        return Results.Json(new JsonObject { ["error"] = "invalid_grant" }, statusCode: 400);
                    var access = "mx-at-" + Guid.NewGuid().ToString("N");
                    var refresh = "mx-rt-" + Guid.NewGuid().ToString("N");
                    accessTokens.Add(access);
                    refreshTokens.Add(refresh);
                    return Results.Json(new JsonObject { ["token_type"] = "bearer", ["access_token"] = access, ["refresh_token"] = refresh, ["expires_in"] = 3600 });
                }
            }).RequireHost(Host);

            app.MapPost("/MaximizerWebData/Data.svc/json/{method}", async (string method, HttpRequest request) =>
            {
                var body = JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync()).AsObject();
                lock (gate)
                {
                    if (!accessTokens.Contains((string)body["Token"] ?? ""))
                        return Fail(-20003, "Invalid Token");
                    switch (method)
                    {
                        case "GetSystemInfo":
                            return Reply(new JsonObject { ["Code"] = 0, ["Data"] = new JsonObject { ["VersionMajor"] = 2, ["VersionMinor"] = 8 } });
                        case "TokenValid":
                            return Reply(new JsonObject { ["Code"] = 0, ["Data"] = new JsonObject { ["Valid"] = true } });
                        case "SchemaRead":
                            return Reply(new JsonObject { ["Code"] = 0, ["Schema"] = new JsonObject { ["Data"] = data["schema"].DeepClone() } });
                        case "AbEntryRead":
                            var query = body["AbEntry"]?["Criteria"]?["SearchQuery"];
                            return Reply(new JsonObject { ["Code"] = 0, ["AbEntry"] = new JsonObject { ["Data"] = new JsonArray(entries.Where(e => query != null && Matches(e, query)).Select(e => e.DeepClone()).ToArray()) } });
                        case "AbEntryCreate":
                            var entry = body["AbEntry"]?["Data"]?.DeepClone().AsObject();
                            if (entry == null || ((string)entry["Type"] == "Company" ? string.IsNullOrEmpty((string)entry["CompanyName"]) : string.IsNullOrEmpty((string)entry["LastName"])))
                                return Fail(-30001, "A name is required");
                            var parent = entries.FirstOrDefault(e => entry["ParentKey"] != null && JsonNode.DeepEquals(e["Key"], entry["ParentKey"]));
                            if ((string)entry["Type"] == "Contact" && parent == null)
                                return Fail(-30002, "A contact needs a parent company");
                            entry["Key"] = new JsonObject { ["ID"] = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(entry["Type"] + "\t" + ++next)), ["Number"] = 0 };
                            entry["FullName"] = string.Join(" ", new[] { (string)entry["FirstName"], (string)entry["MiddleName"], (string)entry["LastName"] }.Where(n => !string.IsNullOrEmpty(n)));
                            if (parent != null)
                                entry["CompanyName"] = (string)parent["CompanyName"];
                            entries.Add(entry);
                            return Reply(new JsonObject { ["Code"] = 0, ["AbEntry"] = new JsonObject { ["Data"] = entry.DeepClone() } });
                        case "NoteCreate":
                            var note = body["Note"]?["Data"]?.DeepClone().AsObject();
                            var owner = note?["EntityKey"]?.DeepClone().AsObject();
                            owner?.Remove("EntityType");
                            if (owner == null || !entries.Any(e => JsonNode.DeepEquals(e["Key"], owner)))
                                return Fail(-30003, "The note's entry does not exist");
                            note["Key"] = new JsonObject { ["Value"] = "Note\t" + ++next };
                            notes.Add(note);
                            return Reply(new JsonObject { ["Code"] = 0, ["Note"] = new JsonObject { ["Data"] = new JsonObject { ["Key"] = note["Key"].DeepClone() } } });
                        default:
                            return Fail(-1, "Unknown method " + method);
                    }
                }
            }).RequireHost(Host);
        }

        // One SearchQuery node: {"$AND":[...]}, {"$OR":[...]}, {"$EQ":{field:value}}, {"$LIKE":{field:pattern}}, {"$PHRASE":pattern}
        // or {field:{"$LIKE":pattern}} / {field:{sub:{"$LIKE":pattern}}} on an object field; patterns use % as SQL LIKE does.
        private static bool Matches(JsonNode entry, JsonNode node)
        {
            var (name, value) = node.AsObject().Single();
            switch (name)
            {
                case "$AND": return value.AsArray().All(n => Matches(entry, n));
                case "$OR": return value.AsArray().Any(n => Matches(entry, n));
                case "$EQ": return value.AsObject().All(p => JsonNode.DeepEquals(entry[p.Key], p.Value));
                case "$LIKE": return value.AsObject().All(p => Like(entry[p.Key], (string)p.Value));
                case "$PHRASE": return new[] { "FullName", "CompanyName", "FirstName", "LastName" }.Any(f => Like(entry[f], (string)value));
            }
            if (value is JsonObject o && o["$LIKE"] != null)
                return Like(entry[name], (string)o["$LIKE"]);
            return entry[name] is JsonObject inner && Matches(inner, value);
        }

        private static bool Like(JsonNode field, string pattern)
        {
            var text = field is JsonObject phone ? (string)phone["Number"] : field?.ToString();
            if (text == null)
                return false;
            if (field is JsonObject)
                text = new string(text.Where(char.IsDigit).ToArray());
            return Regex.IsMatch(text, "^" + string.Join(".*", pattern.Split('%').Select(Regex.Escape)) + "$", RegexOptions.IgnoreCase);
        }
    }
}
