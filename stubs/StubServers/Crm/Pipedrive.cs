// Stands in for the Pipedrive API v1 (CrmAddin.Pipedrive) at https://api.pipedrive.com/v1/, keyed by ?api_token=:
// users/me, persons/search (by phone, e-mail or name), persons/{id}, persons (paged by start/limit), POST persons,
// organizations/search and POST organizations, POST activities, and a person's activities, deals, files, leads and notes.
// Answers are { success, data[, additional_data] } or { success: false, error }. The store comes from stubs/data/pipedrive.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Pipedrive
    {
        public const string Host = "api.pipedrive.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "pipedrive.json"))).AsObject();
            var persons = data["persons"].AsArray();
            var orgs = data["organizations"].AsArray();
            var gate = new object();
            var next = 9000;
            IResult Ok(JsonNode d, JsonNode more = null) => Results.Json(new JsonObject { ["success"] = true, ["data"] = d, ["additional_data"] = more });
            IResult Error(int status, string error) => Results.Json(new JsonObject { ["success"] = false, ["error"] = error, ["errorCode"] = status }, statusCode: status);
            static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray()).TrimStart('0');
            JsonArray Of(string list, string personId) => new JsonArray(data[list].AsArray().Where(x => x["person_id"]?.ToString() == personId).Select(x => x.DeepClone()).ToArray());

            var api = app.MapGroup("/v1").RequireHost(Host).AddEndpointFilter(async (ctx, n) =>
                ctx.HttpContext.Request.Query["api_token"] == (string)data["apiToken"] ? await n(ctx) : Error(401, "unauthorized access"));

            api.MapGet("/users/me", () => Ok(data["user"].DeepClone()));

            api.MapGet("/persons/search", (string term, string fields, int? limit) =>
            {
                if ((term ?? "").Length < 2)
                    return Error(400, "Search term must be at least 2 characters long");
                bool Match(JsonNode p) => fields switch
                {
                    "phone" => p["phone"].AsArray().Any(ph => Digits((string)ph["value"]).EndsWith(Digits(term)) && Digits(term).Length > 4),
                    "email" => p["email"].AsArray().Any(e => ((string)e["value"] ?? "").Contains(term, StringComparison.OrdinalIgnoreCase)),
                    _ => term.Split(' ', StringSplitOptions.RemoveEmptyEntries).All(w => ((string)p["name"] ?? "").Contains(w, StringComparison.OrdinalIgnoreCase)),
                };
                lock (gate)
                    return Ok(new JsonObject { ["items"] = new JsonArray(persons.Where(Match).Take(limit ?? 100).Select(p => (JsonNode)new JsonObject { ["result_score"] = 1, ["item"] = new JsonObject { ["id"] = (int)p["id"], ["type"] = "person", ["name"] = (string)p["name"] } }).ToArray()) });
            });

            api.MapGet("/persons/{id:int}", (int id) =>
            {
                lock (gate)
                {
                    var p = persons.FirstOrDefault(x => (int)x["id"] == id);
                    return p == null ? Error(404, "Person not found") : Ok(p.DeepClone());
                }
            });

            api.MapGet("/persons", (int? start, int? limit) =>
            {
                lock (gate)
                {
                    int s = start ?? 0, l = Math.Max(limit ?? 100, 1);
                    var more = s + l < persons.Count;
                    var pagination = new JsonObject { ["start"] = s, ["limit"] = l, ["more_items_in_collection"] = more };
                    if (more)
                        pagination["next_start"] = s + l;
                    return Ok(new JsonArray(persons.Skip(s).Take(l).Select(p => p.DeepClone()).ToArray()), new JsonObject { ["pagination"] = pagination });
                }
            });

            api.MapPost("/persons", (JsonObject body) =>
            {
                if (string.IsNullOrWhiteSpace((string)body["name"]))
                    return Error(400, "Name must be given.");
                lock (gate)
                {
                    var p = body.DeepClone().AsObject();
                    p["id"] = ++next;
                    p["phone"] ??= new JsonArray();
                    p["email"] ??= new JsonArray();
                    if (p["org_id"] != null)
                    {
                        var org = orgs.FirstOrDefault(o => (int)o["id"] == (int)p["org_id"]);
                        if (org == null)
                            return Error(400, "Organization not found.");
                        p["org_id"] = new JsonObject { ["value"] = (int)org["id"], ["name"] = (string)org["name"] };
                        p["org_name"] = (string)org["name"];
                    }
                    persons.Add(p);
                    return Ok(p.DeepClone());
                }
            });

            api.MapGet("/organizations/search", (string term, bool? exact_match, int? limit) =>
            {
                lock (gate)
                {
                    var hits = orgs.Where(o => exact_match == true ? string.Equals((string)o["name"], term, StringComparison.OrdinalIgnoreCase)
                        : ((string)o["name"]).Contains(term ?? "", StringComparison.OrdinalIgnoreCase));
                    return Ok(new JsonObject { ["items"] = new JsonArray(hits.Take(limit ?? 100).Select(o => (JsonNode)new JsonObject { ["result_score"] = 1, ["item"] = o.DeepClone() }).ToArray()) });
                }
            });

            api.MapPost("/organizations", (JsonObject body) =>
            {
                lock (gate)
                {
                    var o = new JsonObject { ["id"] = ++next, ["name"] = (string)body["name"] };
                    orgs.Add(o);
                    return Ok(o.DeepClone());
                }
            });

            api.MapPost("/activities", (JsonObject body) =>
            {
                lock (gate)
                {
                    if (!persons.Any(p => (int)p["id"] == (int?)body["person_id"]))
                        return Error(400, "Person not found.");
                    var a = body.DeepClone().AsObject();
                    a["id"] = ++next;
                    a["add_time"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
                    data["activities"].AsArray().Add(a);
                    return Ok(a.DeepClone());
                }
            });

            foreach (var list in new[] { "activities", "deals", "files" })
                api.MapGet("/persons/{id:int}/" + list, (int id) => { lock (gate) return Ok(Of(list, id.ToString())); });
            foreach (var list in new[] { "leads", "notes" })
                api.MapGet("/" + list, (string person_id) => { lock (gate) return Ok(Of(list, person_id)); });
        }
    }
}
