// Stands in for the ScholarPack API (services.scholarpack.co.uk) that CrmAddin.ScholarPack reads: POST /oauth2/token/
// issues a bearer token against a refresh token it knows (the add-in's stored sign-in); GET /api/v1/{staff|students|
// students/student_id|students/contacts}?per_page=&page= lists that store as {"data":[...]}, the student id list and the
// contacts (with their students' uuids) made from stubs/data/scholarpack.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class ScholarPack
    {
        public const string Host = "services.scholarpack.co.uk";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "scholarpack.json"))).AsObject();
            var refreshTokens = data["refreshTokens"].AsArray().Select(t => (string)t).ToHashSet();
            var accessTokens = new HashSet<string>();
            var gate = new object();
            var students = data["students"].AsArray();
            var lists = new Dictionary<string, JsonArray>
            {
                ["staff"] = data["staff"].AsArray(),
                ["students"] = students,
                ["students/student_id"] = new JsonArray(students.Select(s => (JsonNode)new JsonObject { ["student_uuid"] = (string)s["student_uuid"], ["student_id"] = (string)s["student_id"] }).ToArray()),
                ["students/contacts"] = data["contacts"].AsArray(),
            };

            app.MapPost("/oauth2/token/", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                lock (gate)
                {
                    if (form["grant_type"] != "refresh_token" || !refreshTokens.Remove(form["refresh_token"]))
                        return Results.Json(new JsonObject { ["error"] = "invalid_grant" }, statusCode: 400);
                    var access = "sp-at-" + Guid.NewGuid().ToString("N");
                    var refresh = "sp-rt-" + Guid.NewGuid().ToString("N");
                    accessTokens.Add(access);
                    refreshTokens.Add(refresh);
                    return Results.Json(new JsonObject { ["token_type"] = "Bearer", ["expires_in"] = 3600, ["access_token"] = access, ["refresh_token"] = refresh });
                }
            }).RequireHost(Host);

            app.MapGet("/api/v1/{**resource}", (string resource, HttpRequest request, int? per_page, int? page) =>
            {
                var auth = request.Headers.Authorization.ToString();
                lock (gate)
                {
                    if (!auth.StartsWith("Bearer ") || !accessTokens.Contains(auth[7..]))
                        return Results.Json(new JsonObject { ["detail"] = "Invalid token" }, statusCode: 401);
                }
                if (!lists.TryGetValue(resource.TrimEnd('/'), out var list))
                    return Results.NotFound();
                var size = per_page ?? 100;
                var rows = list.Skip(((page ?? 1) - 1) * size).Take(size).Select(r => r.DeepClone()).ToArray();
                return Results.Json(new JsonObject { ["data"] = new JsonArray(rows) });
            }).RequireHost(Host);
        }
    }
}
