// Stands in for the simPRO REST API v1.0 of a build (https://acme.simprosuite.com/api/v1.0/, Bearer access token) that
// CrmAddin.SimPro calls: companies/, and under companies/{id}/ the record lists (contacts, contractors,
// customers/companies, customers/individuals, employees, sites, staff, vendors) filtered by field (?Field=%value% or
// ?Nested.Field=..., all must match, any with search=any) and paged by page/pageSize, one record by its ID, POST of a new
// record, and POST of a note on a record ({endpoint}/{id}/notes/). Store: stubs/data/simpro.json; new records and notes
// are added to it.
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class SimPro
    {
        public const string Host = "acme.simprosuite.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "simpro.json"))).AsObject();
            // Notes are kept apart from the records they are on, as the API does (a record does not list them).
            var notes = new JsonArray();
            var api = app.MapGroup("/api/v1.0").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
                ctx.HttpContext.Request.Headers.Authorization == "Bearer " + (string)data["accessToken"] ? await next(ctx)
                    : Results.Json(new JsonObject { ["errors"] = new JsonArray(new JsonObject { ["message"] = "Invalid access token" }) }, statusCode: 401));

            api.MapGet("/companies/", () => Results.Json(data["companies"].DeepClone()));
            // {endpoint}[/{id}] where the endpoint may have two segments (customers/companies).
            (JsonArray list, string id, string rest) Resolve(string company, string path)
            {
                var records = data["records"][company]?.AsObject();
                var parts = path.Trim('/').Split('/');
                for (var n = Math.Min(2, parts.Length); n > 0; n--)
                    if (records?[string.Join("/", parts.Take(n))] is JsonArray list)
                        return (list, parts.Length > n ? parts[n] : null, string.Join("/", parts.Skip(n + 1)));
                return (null, null, null);
            }

            api.MapGet("/companies/{company}/{**path}", (string company, string path, HttpRequest request) =>
            {
                var (list, id, _) = Resolve(company, path);
                if (list == null)
                    return Results.Json(new JsonObject { ["errors"] = new JsonArray(new JsonObject { ["message"] = "Not found" }) }, statusCode: 404);
                if (id != null)
                    return list.FirstOrDefault(r => r["ID"].ToString() == id) is JsonNode one ? Results.Json(one.DeepClone()) : Results.NotFound();
                var q = request.Query;
                var filters = q.Keys.Where(k => k is not ("columns" or "page" or "pageSize" or "search")).Select(k => (k, new Regex("^" + Regex.Escape(q[k].ToString()).Replace("%", ".*") + "$", RegexOptions.IgnoreCase))).ToArray();
                var any = q["search"] == "any";
                var found = list.Where(r => filters.Length == 0 || (any ? filters.Any(f => Match(r, f.Item1, f.Item2)) : filters.All(f => Match(r, f.Item1, f.Item2)))).ToArray();
                var size = int.TryParse(q["pageSize"], out var s) && s > 0 ? s : 30;
                var page = int.TryParse(q["page"], out var p) ? Math.Max(p, 1) : 1;
                return Results.Json(new JsonArray(found.Skip((page - 1) * size).Take(size).Select(r => r.DeepClone()).ToArray()));
            });
            api.MapPost("/companies/{company}/{**path}", async (string company, string path, HttpRequest request) =>
            {
                var (list, id, rest) = Resolve(company, path);
                if (list == null || id != null && rest != "notes")
                    return Results.Json(new JsonObject { ["errors"] = new JsonArray(new JsonObject { ["message"] = "Not found" }) }, statusCode: 404);
                var record = (await JsonNode.ParseAsync(request.Body)).AsObject();
                var newId = (int)data["nextId"];
                data["nextId"] = newId + 1;
                record["ID"] = newId;
                if (id != null)
                {
                    var owner = list.FirstOrDefault(r => r["ID"].ToString() == id);
                    if (owner == null)
                        return Results.NotFound();
                    notes.Add(new JsonObject { ["Owner"] = path.Trim('/'), ["Note"] = record.DeepClone() });
                }
                else
                    list.Add(record);
                return Results.Json(record.DeepClone(), statusCode: 201);
            });
        }

        private static bool Match(JsonNode record, string path, Regex wanted)
        {
            JsonNode node = record;
            foreach (var part in path.Split('.'))
                node = node?[part];
            return node != null && node.GetValueKind() != JsonValueKind.Null && wanted.IsMatch(node.GetValueKind() == JsonValueKind.String ? (string)node : node.ToJsonString());
        }
    }
}
