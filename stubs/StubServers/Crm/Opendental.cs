// Stands in for the Open Dental API v1 (CrmAddin.Opendental) at api.opendental.com: GET /api/v1/patients?Phone=|
// FName=|LName=|Address=|City=|State=|Email= (filters the patients), GET /api/v1/patients/{num}, GET
// /api/v1/patients/Simple and /api/v1/{commlogs,appointments,allergies}?PatNum=&DateTStamp=&Offset=&Limit= (pages of
// records stamped since), GET /api/v1/clinics, POST /api/v1/patients and /api/v1/commlogs (added to the store). The
// "ODFHIR {developer key}/{customer key}" header must match. The store comes from stubs/data/opendental.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Opendental
    {
        public const string Host = "api.opendental.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "opendental.json"))).AsObject();
            var gate = new object();
            var api = app.MapGroup("/api/v1").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
                ctx.HttpContext.Request.Headers["Authorization"] == (string)data["authorization"]
                    ? await next(ctx)
                    : Results.Text("Invalid Authorization header.", statusCode: 401));

            api.MapGet("/patients", (HttpRequest http) =>
            {
                var q = http.Query;
                var digits = Digits(q["Phone"]);
                lock (gate)
                    return Results.Json(new JsonArray(data["patients"].AsArray().Where(p =>
                        (digits == "" || new[] { "HmPhone", "WkPhone", "WirelessPhone" }.Select(k => Digits((string)p[k])).Any(d => d != "" && (d.EndsWith(digits) || digits.EndsWith(d))))
                        && new[] { "FName", "LName", "Address", "City", "State", "Email" }.All(k => string.IsNullOrEmpty(q[k]) || ((string)p[k] ?? "").StartsWith(q[k], StringComparison.OrdinalIgnoreCase)))
                        .Select(p => p.DeepClone()).ToArray()));
            });

            api.MapGet("/patients/{num:int}", (int num) =>
            {
                lock (gate)
                    return data["patients"].AsArray().FirstOrDefault(p => (int)p["PatNum"] == num) is JsonNode p ? Results.Json(p) : Results.NotFound();
            });

            api.MapGet("/clinics", () => Results.Json(data["clinics"]));

            // patients/Simple and the related lists: records stamped since DateTStamp, one page.
            api.MapGet("/{entity}/{*rest}", (string entity, string rest, HttpRequest http) =>
            {
                var list = entity == "patients" && rest == "Simple" ? "patients" : rest == null ? entity : null;
                if (list == null || data[list] == null)
                    return Results.NotFound();
                var q = http.Query;
                var since = DateTime.TryParse(q["DateTStamp"], out var s) ? s : DateTime.MinValue;
                lock (gate)
                    return Results.Json(new JsonArray(data[list].AsArray()
                        .Where(r => (string.IsNullOrEmpty(q["PatNum"]) || r["PatNum"].ToString() == q["PatNum"]) && DateTime.Parse((string)r["DateTStamp"]) > since)
                        .Skip(int.TryParse(q["Offset"], out var o) ? o : 0).Take(int.TryParse(q["Limit"], out var l) ? l : 100).Select(r => r.DeepClone()).ToArray()));
            });

            api.MapPost("/{entity}", (string entity, JsonObject body) =>
            {
                var key = entity == "patients" ? "PatNum" : entity == "commlogs" ? "CommlogNum" : null;
                if (key == null)
                    return Results.NotFound();
                lock (gate)
                {
                    var list = data[entity].AsArray();
                    var record = body.DeepClone().AsObject();
                    record[key] = list.Max(r => (int)r[key]) + 1;
                    if (record["PatNum"] is JsonValue pat && pat.TryGetValue<string>(out var ps))
                        record["PatNum"] = int.Parse(ps);
                    record["DateTStamp"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
                    list.Add(record);
                    return Results.Json(record.DeepClone(), statusCode: 201);
                }
            });
        }

        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());
    }
}
