// Stands in for the AlveNia API (CrmAddin.AlveNia) at the API URL its settings give (here http://127.0.0.1/alvenia/api):
// GET get_contacts (all, ?id= or a broad ?search= over name, email and numbers) as {data:[...]}, POST storeContact (form)
// and POST storeActivity (JSON), which add to the store from stubs/data/alvenia.json. A bearer token must match.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class AlveNia
    {
        public const string Host = "127.0.0.1";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "alvenia.json"))).AsObject();
            var contacts = data["contacts"].AsArray();
            var activities = new JsonArray();
            var gate = new object();
            var api = app.MapGroup("/alvenia/api").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
                ctx.HttpContext.Request.Headers.Authorization == "Bearer " + (string)data["apiToken"]
                    ? await next(ctx)
                    : Results.Json(new JsonObject { ["message"] = "Unauthenticated." }, statusCode: 401));

            api.MapGet("/get_contacts", (string id, string search) =>
            {
                lock (gate)
                    return Results.Json(new JsonObject { ["data"] = new JsonArray(contacts.Where(c => (id == null || (string)c["id"] == id) && (search == null || Matches(c, search))).Select(c => c.DeepClone()).ToArray()) });
            });
            api.MapPost("/storeContact", (HttpRequest request) =>
            {
                var form = request.ReadFormAsync().Result;
                lock (gate)
                {
                    if (contacts.Any(c => Digits((string)c["phonenumber"]) == Digits(form["telephone"])))
                        return Results.Json(new JsonObject { ["data"] = new JsonArray(), ["message"] = "A contact with this telephone number already exists." });
                    var id = (contacts.Max(c => int.Parse((string)c["id"])) + 1).ToString();
                    var contact = new JsonObject { ["id"] = id, ["full_name"] = (string)form["name"], ["phonenumber"] = (string)form["telephone"], ["email"] = (string)form["email"], ["notes"] = (string)form["notes"], ["type"] = (string)form["type"] };
                    contacts.Add(contact);
                    return Results.Json(new JsonObject { ["data"] = new JsonArray(WithUrl(contact, data)), ["message"] = "Contact stored." });
                }
            });
            api.MapPost("/storeActivity", (JsonObject body) =>
            {
                lock (gate)
                {
                    var activity = body.DeepClone().AsObject();
                    activity["id"] = (activities.Count + 1).ToString();
                    activities.Add(activity);
                    return Results.Json(new JsonObject { ["data"] = new JsonObject { ["id"] = activity["id"].DeepClone(), ["url"] = $"{data["appUrl"]}/activities/{activity["id"]}" } });
                }
            });

            foreach (var c in contacts)
                c["contact_url"] = $"{data["appUrl"]}/contacts/{c["id"]}";
        }

        private static JsonObject WithUrl(JsonObject c, JsonObject data)
        {
            c["contact_url"] = $"{data["appUrl"]}/contacts/{c["id"]}";
            return c.DeepClone().AsObject();
        }

        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());

        // The API searches broadly: a part of the name or email, or the digits of any number.
        private static bool Matches(JsonNode c, string search)
        {
            if (new[] { "full_name", "email" }.Any(p => ((string)c[p] ?? "").Contains(search, StringComparison.OrdinalIgnoreCase)))
                return true;
            var digits = Digits(search);
            return digits.Length > 0 && digits.Length == search.Trim().TrimStart('+').Length
                && new[] { "phonenumber", "phonenumber2", "phonenumber3" }.Any(p => Digits((string)c[p]).Contains(digits.TrimStart('0')));
        }
    }
}
