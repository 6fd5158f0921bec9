// Stands in for Zoho's sign-in (GET accounts.zoho.com/oauth/serverinfo -> the data centres' account servers; on the EU
// one, accounts.zoho.eu, where the test account lives: GET /oauth/v2/auth -> redirect with a code, POST /oauth/v2/token
// for authorization_code and refresh_token grants, issuing tokens for the client that asked) and the
// Zoho CRM v2 API (www.zohoapis.eu, Bearer token) that CrmAddin.ZohoCrm calls: crm/v2/org, crm/v2/settings/fields
// ?module=, crm/v2/{Module}[/{id}] (pages sorted by id), crm/v2/{Module}/search?phone=|email=|word=|criteria=
// ((Field:starts_with|equals:value) joined by and/or; 204 when nothing matches), POST crm/v2/{Module} and crm/v2/Calls
// (a logged call also lists under its record's Activities_History), crm/v2/{Module}/{id}/{relation}. Clients, refresh
// tokens and records come from stubs/data/zohocrm.json; inserts are added to it.
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class ZohoCrm
    {
        public const string ServerInfoHost = "accounts.zoho.com";
        public const string AccountsHost = "accounts.zoho.eu";
        public const string ApiHost = "www.zohoapis.eu";
        // Access tokens issued so far; the Bigin, Recruit and Desk stand-ins accept them too.
        internal static readonly HashSet<string> Tokens = new HashSet<string>();

        // Whether an Authorization header carries an issued token: the other Zoho stand-ins ask while this one adds.
        internal static bool Issued(string auth)
        {
            lock (Tokens)
                return Tokens.Contains(auth.Substring(auth.IndexOf(' ') + 1));
        }

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "zohocrm.json"))).AsObject();
            var codes = new Dictionary<string, string>();
            var sync = Tokens;

            app.MapGet("/oauth/serverinfo", () => Results.Json(new JsonObject
            {
                ["result"] = "success",
                ["locations"] = new JsonObject { ["us"] = "https://accounts.zoho.com", ["eu"] = "https://" + AccountsHost, ["in"] = "https://accounts.zoho.in", ["au"] = "https://accounts.zoho.com.au" }
            })).RequireHost(ServerInfoHost);
            app.MapGet("/oauth/v2/auth", (string client_id, string redirect_uri, string state) =>
            {
                if (data["clients"][client_id] == null)
                    return Results.Redirect(redirect_uri + "?error=invalid_client&state=" + Uri.EscapeDataString(state ?? ""));
                var code = Guid.NewGuid().ToString("N");
                lock (sync)
                    codes[code] = client_id;
                return Results.Redirect($"{redirect_uri}?state={Uri.EscapeDataString(state ?? "")}&code={code}&location=eu&accounts-server={Uri.EscapeDataString("https://" + AccountsHost)}");
            }).RequireHost(AccountsHost);
            app.MapPost("/oauth/v2/token", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                string client = form["client_id"];
                if ((string)data["clients"][client]?["secret"] != form["client_secret"])
                    return Results.Json(new JsonObject { ["error"] = "invalid_client" });
                lock (sync)
                {
                    var ok = form["grant_type"] == "authorization_code" ? codes.Remove(form["code"].ToString())
                        : form["grant_type"] == "refresh_token" && data["clients"][client]["refreshTokens"].AsArray().Any(t => (string)t == form["refresh_token"]);
                    if (!ok)
                        return Results.Json(new JsonObject { ["error"] = "invalid_code" });
                    var access = Guid.NewGuid().ToString("N");
                    Tokens.Add(access);
                    var answer = new JsonObject { ["access_token"] = access, ["api_domain"] = "https://" + ApiHost, ["token_type"] = "Bearer", ["expires_in"] = 3600 };
                    if (form["grant_type"] == "authorization_code")
                    {
                        var refresh = Guid.NewGuid().ToString("N");
                        data["clients"][client]["refreshTokens"].AsArray().Add(refresh);
                        answer["refresh_token"] = refresh;
                    }
                    return Results.Json(answer);
                }
            }).RequireHost(AccountsHost);

            var api = app.MapGroup("/crm/v2").RequireHost(ApiHost).AddEndpointFilter(async (ctx, next) =>
            {
                var auth = ctx.HttpContext.Request.Headers.Authorization.ToString();
                return Issued(auth) ? await next(ctx) : Results.Json(new JsonObject { ["code"] = "INVALID_TOKEN", ["status"] = "error", ["message"] = "invalid oauth token" }, statusCode: 401);
            });
            var modules = data["modules"].AsObject();

            api.MapGet("/org", () => Results.Json(new JsonObject { ["org"] = new JsonArray(new JsonObject { ["zgid"] = (string)data["zgid"], ["company_name"] = "Acme" }) }));
            api.MapGet("/settings/fields", (string module) => Results.Json(new JsonObject { ["fields"] = data["fields"][module]?.DeepClone() ?? new JsonArray() }));
            api.MapGet("/{module}/search", (string module, string phone, string email, string word, string criteria, int? page, int? per_page) =>
            {
                lock (sync)
                {
                    var found = (modules[module]?.AsArray() ?? new JsonArray()).Where(r =>
                        phone != null ? r.AsObject().Any(p => p.Value?.GetValueKind() == JsonValueKind.String && Digits((string)p.Value).Length >= 6 && Digits((string)p.Value).EndsWith(Digits(phone)))
                        : email != null ? r.AsObject().Any(p => p.Key.Contains("Email") && string.Equals((string)p.Value, email, StringComparison.OrdinalIgnoreCase))
                        : word != null ? r.AsObject().Any(p => p.Value?.GetValueKind() == JsonValueKind.String && ((string)p.Value).Contains(word, StringComparison.OrdinalIgnoreCase))
                        : criteria != null && Criteria(r, criteria));
                    return Page(found, page, per_page);
                }
            });
            api.MapGet("/{module}", (string module, int? page, int? per_page) =>
            {
                lock (sync)
                    return Page(modules[module]?.AsArray() ?? new JsonArray(), page, per_page);
            });
            api.MapGet("/{module}/{id}", (string module, string id) =>
            {
                lock (sync)
                    return Page((modules[module]?.AsArray() ?? new JsonArray()).Where(r => (string)r["id"] == id), 1, 1);
            });
            // Each requested field comes back, null where the record has no value.
            api.MapGet("/{module}/{id}/{relation}", (string module, string id, string relation, string fields) =>
            {
                lock (sync)
                {
                    var list = data["related"][id]?[relation]?.AsArray();
                    if (list == null || list.Count == 0)
                        return Results.NoContent();
                    var rows = list.Select(r =>
                    {
                        var row = r.DeepClone().AsObject();
                        foreach (var f in (fields ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Where(f => !row.ContainsKey(f)))
                            row[f] = null;
                        return (JsonNode)row;
                    });
                    return Results.Json(new JsonObject { ["data"] = new JsonArray(rows.ToArray()) });
                }
            });
            api.MapPost("/{module}", async (string module, HttpRequest request) =>
            {
                var body = (await JsonNode.ParseAsync(request.Body)).AsObject();
                var answer = new JsonArray();
                lock (sync)
                {
                    foreach (var item in body["data"].AsArray())
                    {
                        var record = item.DeepClone().AsObject();
                        var id = (5725767000000100000 + data["nextId"].GetValue<long>()).ToString();
                        data["nextId"] = data["nextId"].GetValue<long>() + 1;
                        record["id"] = id;
                        if (record["Full_Name"] == null && (record["First_Name"] != null || record["Last_Name"] != null))
                            record["Full_Name"] = ((string)record["First_Name"] + " " + (string)record["Last_Name"]).Trim();
                        if (module == "Calls")
                        {
                            var parent = (string)(record["Who_Id"]?["id"] ?? record["What_Id"]?["id"]);
                            var related = (data["related"][parent] ??= new JsonObject()).AsObject();
                            ((related["Activities_History"] ??= new JsonArray()).AsArray()).Add(new JsonObject
                            {
                                ["id"] = id, ["Subject"] = record["Subject"]?.DeepClone(), ["Activity_Type"] = "Calls", ["Description"] = record["Description"]?.DeepClone(),
                                ["Closed_Time"] = record["Call_Start_Time"]?.DeepClone(), ["Status"] = "Completed"
                            });
                        }
                        ((modules[module] ??= new JsonArray()).AsArray()).Add(record);
                        answer.Add(new JsonObject { ["code"] = "SUCCESS", ["status"] = "success", ["message"] = "record added", ["details"] = new JsonObject { ["id"] = id } });
                    }
                }
                return Results.Json(new JsonObject { ["data"] = answer }, statusCode: 201);
            });
        }

        private static IResult Page(IEnumerable<JsonNode> records, int? page, int? perPage)
        {
            var all = records.OrderBy(r => (string)r["id"]).ToArray();
            var size = perPage ?? 200;
            var rows = all.Skip(((page ?? 1) - 1) * size).Take(size).ToArray();
            if (rows.Length == 0)
                return Results.NoContent();
            return Results.Json(new JsonObject
            {
                ["data"] = new JsonArray(rows.Select(r => r.DeepClone()).ToArray()),
                ["info"] = new JsonObject { ["per_page"] = size, ["count"] = rows.Length, ["page"] = page ?? 1, ["more_records"] = ((page ?? 1) * size) < all.Length }
            });
        }

        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());

        // (Field:op:value) terms joined by and/or, nested in parentheses.
        private static bool Criteria(JsonNode record, string criteria)
        {
            var i = 0;
            return Expr(record, criteria, ref i);
        }

        private static bool Expr(JsonNode record, string s, ref int i)
        {
            var result = Term(record, s, ref i);
            while (i < s.Length && s[i] != ')')
            {
                var or = string.Compare(s, i, "or", 0, 2, StringComparison.OrdinalIgnoreCase) == 0;
                i += or ? 2 : 3;
                var next = Term(record, s, ref i);
                result = or ? result || next : result && next;
            }
            return result;
        }

        private static bool Term(JsonNode record, string s, ref int i)
        {
            i++; // (
            bool result;
            if (s[i] == '(')
                result = Expr(record, s, ref i);
            else
            {
                var end = i;
                while (s[end] != ')' || s[end - 1] == '\\')
                    end++;
                var parts = s.Substring(i, end - i).Split(':', 3);
                var wanted = Regex.Replace(parts[2], @"\\(.)", "$1");
                var node = record[parts[0]];
                var value = node is JsonObject o ? (string)o["name"] : node?.GetValueKind() == JsonValueKind.String ? (string)node : node?.ToJsonString();
                result = value != null && (parts[1] == "equals" ? string.Equals(value, wanted, StringComparison.OrdinalIgnoreCase)
                    : value.Split(' ').Any(w => w.StartsWith(wanted, StringComparison.OrdinalIgnoreCase)) || value.StartsWith(wanted, StringComparison.OrdinalIgnoreCase));
                i = end;
            }
            i++; // )
            return result;
        }
    }
}
