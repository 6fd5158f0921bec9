// Stands in for the ServiceTitan API (CrmAddin.ServiceTitan): auth.servicetitan.io/connect/token issues bearer tokens
// for the registered client (client credentials); api.servicetitan.io, with such a token and the app key (ST-App-Key),
// serves one tenant: crm/v2 customers and locations (search by ids/name/street/phone, their contacts, export, create,
// notes), settings/v2 exports (technicians, employees, business-units) and inventory/v2 vendors (list, get, create).
// Lists are { page, pageSize, hasMore, data }; exports return records modified after "from" with continueFrom.
// Errors are { title, errors }. The store comes from stubs/data/servicetitan.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class ServiceTitan
    {
        public const string AuthHost = "auth.servicetitan.io";
        public const string Host = "api.servicetitan.io";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "servicetitan.json"))).AsObject();
            var tenant = (string)data["tenantId"];
            var store = data["records"].AsObject();
            var contacts = data["contacts"].AsArray();
            var notes = data["notes"].AsArray();
            var tokens = new HashSet<string>();
            var gate = new object();
            long next = 90000;
            IResult Error(int status, string title) => Results.Json(new JsonObject { ["title"] = title, ["status"] = status, ["errors"] = new JsonObject() }, statusCode: status);
            static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());
            static DateTime When(JsonNode n) => DateTime.Parse((string)n["modifiedOn"]).ToUniversalTime();
            JsonArray Records(string resource) => (store[resource] ??= new JsonArray()).AsArray();
            IResult List(IEnumerable<JsonNode> items, int page, int pageSize)
            {
                var all = items.ToList();
                page = Math.Max(page, 1);
                pageSize = Math.Max(pageSize, 1);
                return Results.Json(new JsonObject
                {
                    ["page"] = page, ["pageSize"] = pageSize, ["hasMore"] = page * pageSize < all.Count,
                    ["data"] = new JsonArray(all.Skip((page - 1) * pageSize).Take(pageSize).Select(i => i.DeepClone()).ToArray())
                });
            }

            app.MapPost("/connect/token", (HttpRequest http) =>
            {
                var f = http.Form;
                if (f["grant_type"] != "client_credentials" || f["client_id"] != (string)data["clientId"] || f["client_secret"] != (string)data["clientSecret"])
                    return Results.Json(new JsonObject { ["error"] = "invalid_client" }, statusCode: 400);
                var token = "st-" + Guid.NewGuid().ToString("N");
                lock (gate)
                    tokens.Add(token);
                return Results.Json(new JsonObject { ["access_token"] = token, ["token_type"] = "Bearer", ["expires_in"] = 900 });
            }).RequireHost(AuthHost).DisableAntiforgery();

            var api = app.MapGroup("/{apiName}/v2/tenant/{tenantId}").RequireHost(Host).AddEndpointFilter(async (ctx, n) =>
            {
                var request = ctx.HttpContext.Request;
                var auth = request.Headers.Authorization.ToString();
                bool ok;
                lock (gate)
                    ok = auth.StartsWith("Bearer ") && tokens.Contains(auth[7..]);
                if (!ok || request.Headers["ST-App-Key"] != (string)data["appKey"])
                    return Error(401, "Unauthorized");
                return (string)request.RouteValues["tenantId"] == tenant ? await n(ctx) : Error(404, "Tenant not found");
            });

            api.MapGet("/export/{resource}", (string resource, string from) =>
            {
                lock (gate)
                {
                    var since = DateTime.Parse(from ?? "1970-01-01").ToUniversalTime();
                    var changed = Records(resource).Where(r => When(r) > since).OrderBy(When).ToList();
                    var continueFrom = changed.Count > 0 ? When(changed[^1]).ToString("o") : since.ToString("o");
                    return Results.Json(new JsonObject { ["hasMore"] = false, ["continueFrom"] = continueFrom, ["data"] = new JsonArray(changed.Select(r => r.DeepClone()).ToArray()) });
                }
            });

            api.MapGet("/{resource}/contacts", (string resource, HttpRequest request, int page, int pageSize) =>
            {
                var key = resource[..^1] + "Ids";
                var ids = request.Query[key].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries).ToHashSet();
                lock (gate)
                    return List(contacts.Where(c => ids.Contains(c[resource[..^1] + "Id"]?.ToString() ?? "")), page, pageSize);
            });

            api.MapGet("/vendors", (string modifiedOnOrAfter, int page, int pageSize) =>
            {
                lock (gate)
                {
                    var since = DateTime.Parse(modifiedOnOrAfter ?? "1970-01-01").ToUniversalTime();
                    return List(Records("vendors").Where(v => When(v) >= since), page, pageSize);
                }
            });

            api.MapGet("/{resource}/{id:long}", (string resource, long id) =>
            {
                lock (gate)
                {
                    var r = Records(resource).FirstOrDefault(x => (long)x["id"] == id);
                    return r == null ? Error(404, $"{resource} {id} not found") : Results.Json(r.DeepClone());
                }
            });

            api.MapGet("/{resource}", (string resource, string ids, string name, string street, string phone, int page, int pageSize) =>
            {
                lock (gate)
                {
                    IEnumerable<JsonNode> hits = Records(resource).Where(r => (bool?)r["active"] != false);
                    if (!string.IsNullOrEmpty(ids))
                        hits = hits.Where(r => ids.Split(',').Contains(r["id"].ToString()));
                    if (!string.IsNullOrEmpty(name))
                        hits = hits.Where(r => ((string)r["name"] ?? "").Contains(name, StringComparison.OrdinalIgnoreCase));
                    if (!string.IsNullOrEmpty(street))
                        hits = hits.Where(r => ((string)r["address"]?["street"] ?? "").Contains(street, StringComparison.OrdinalIgnoreCase));
                    if (!string.IsNullOrEmpty(phone) && Digits(phone).Length >= 7)
                    {
                        var tail = Digits(phone)[^Math.Min(10, Digits(phone).Length)..];
                        var owner = resource[..^1] + "Id";
                        hits = hits.Where(r => contacts.Any(c => c[owner]?.ToString() == r["id"].ToString() && Digits((string)c["value"]).EndsWith(tail)));
                    }
                    return List(hits, page, pageSize);
                }
            });

            api.MapPost("/{resource}", (string resource, JsonObject body) =>
            {
                lock (gate)
                {
                    if (string.IsNullOrWhiteSpace((string)body["name"]))
                        return Error(400, "One or more validation errors occurred.");
                    var r = body.DeepClone().AsObject();
                    var id = ++next;
                    r["id"] = id;
                    r["active"] = true;
                    var now = DateTime.UtcNow.ToString("o");
                    r["createdOn"] = now;
                    r["modifiedOn"] = now;
                    if (r["contacts"] is JsonArray cs)
                    {
                        foreach (var c in cs.Select(c => c.DeepClone().AsObject()))
                        {
                            c["id"] = ++next;
                            c[resource[..^1] + "Id"] = id;
                            contacts.Add(c);
                        }
                        r.Remove("contacts");
                    }
                    r.Remove("locations");
                    r.Remove("request");
                    Records(resource).Add(r);
                    return Results.Json(r.DeepClone());
                }
            });

            api.MapPost("/{resource}/{id:long}/notes", (string resource, long id, JsonObject body) =>
            {
                lock (gate)
                {
                    if (!Records(resource).Any(r => (long)r["id"] == id))
                        return Error(404, $"{resource} {id} not found");
                    var note = new JsonObject { ["owner"] = $"{resource}/{id}", ["text"] = (string)body["text"], ["createdOn"] = DateTime.UtcNow.ToString("o") };
                    notes.Add(note);
                    return Results.Json(note.DeepClone());
                }
            });

            // Not called by the add-in: lets a test read the notes of a record.
            api.MapGet("/{resource}/{id:long}/notes", (string resource, long id) =>
            {
                lock (gate)
                    return List(notes.Where(n => (string)n["owner"] == $"{resource}/{id}"), 1, 1000);
            });
        }
    }
}
