// Stands in for the Rev.io REST API (restapi.rev.io/v1) that CrmAddin.RevIO calls, with Basic sign-in:
// GET /v1/Contacts?search.<field>=<value> (search) or ?search.page_size=&search.page= (paged list) -> {"records":[...]},
// GET /v1/Contacts/{id} -> one contact, POST /v1/Notes -> a note kept with its customer ({"id":...}).
// Users and contacts come from stubs/data/revio.json; a wrong user name or password gets 401.
using System.Text;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class RevIO
    {
        public const string Host = "restapi.rev.io";

        private static readonly string[] PhoneFields = { "mobile", "phone", "fax" };

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "revio.json")));
            var users = data["users"].AsObject().ToDictionary(u => u.Key, u => (string)u.Value);
            var contacts = data["contacts"].AsArray().Select(c => c.AsObject()).ToList();
            var notes = new JsonArray();
            var api = app.MapGroup("/v1").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
                SignedIn(users, ctx.HttpContext.Request.Headers.Authorization.ToString()) ? await next(ctx) : Results.Unauthorized());

            api.MapGet("/Contacts", (HttpRequest http) =>
            {
                IEnumerable<JsonObject> found = contacts;
                var q = http.Query;
                if (int.TryParse(q["search.page_size"], out var size) && int.TryParse(q["search.page"], out var page))
                    found = contacts.Skip((page - 1) * size).Take(size);
                foreach (var p in q.Where(p => p.Key.StartsWith("search.") && !p.Key.StartsWith("search.page")))
                {
                    var field = p.Key.Substring(7);
                    var value = p.Value.ToString();
                    found = found.Where(c => PhoneFields.Contains(field)
                        ? SameNumber(Digits((string)c[field]), Digits(value))
                        : ((string)c[field] ?? "").Contains(value, StringComparison.OrdinalIgnoreCase));
                }
                return Json(new JsonObject { ["records"] = new JsonArray(found.Select(c => c.DeepClone()).ToArray()) });
            });
            api.MapGet("/Contacts/{id}", (string id) =>
            {
                var c = contacts.FirstOrDefault(f => (string)f["contact_id"] == id);
                return c == null ? Results.NotFound() : Json(c);
            });
            api.MapPost("/Notes", async (HttpRequest http) =>
            {
                var note = JsonNode.Parse(await new StreamReader(http.Body).ReadToEndAsync()).AsObject();
                if (!contacts.Any(c => (string)c["customer_id"] == (string)note["customer_id"]))
                    return Results.BadRequest();
                lock (notes)
                {
                    note["id"] = (notes.Count + 1).ToString();
                    notes.Add(note);
                }
                return Json(note);
            });
        }

        private static IResult Json(JsonNode node) => Results.Content(node.ToJsonString(), "application/json");

        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());

        // Numbers written with or without a country code match when their last nine digits are the same.
        private static bool SameNumber(string stored, string digits)
        {
            var n = Math.Min(9, Math.Min(stored.Length, digits.Length));
            return n >= 6 && stored.EndsWith(digits.Substring(digits.Length - n), StringComparison.Ordinal);
        }

        private static bool SignedIn(Dictionary<string, string> users, string authorization)
        {
            if (!authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                return false;
            var pair = Encoding.Latin1.GetString(Convert.FromBase64String(authorization.Substring(6).Trim())).Split(':', 2);
            return pair.Length == 2 && users.TryGetValue(pair[0], out var password) && password == pair[1];
        }
    }
}
