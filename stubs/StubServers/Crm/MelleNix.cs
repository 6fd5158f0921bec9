// Stands in for the MelleNix telephony webhooks (CrmAddin.MelleNix) at api.example/webhooks/telephony: POST search
// (candidates and contacts whose phone numbers match, per asked type, limit/offset), GET retrieve/{type}/{id} and POST
// register-call (an incoming call on a record whose number matches; 404 otherwise). Every call needs the api-token header.
// Candidates and contacts come from stubs/data/mellenix.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class MelleNix
    {
        public const string Host = "api.example";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "mellenix.json"))).AsObject();
            var calls = new JsonArray();
            var gate = new object();
            string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());
            bool HasNumber(JsonNode r, string number) => Digits(number).Length > 0 && r["phone_numbers"].AsArray().Any(p => Digits((string)p) == Digits(number));

            var api = app.MapGroup("/webhooks/telephony").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
                ctx.HttpContext.Request.Headers["api-token"] == (string)data["apiToken"]
                    ? await next(ctx) : Results.Json(new JsonObject { ["message"] = "Unauthenticated." }, statusCode: 401));

            api.MapPost("/search", (JsonObject body) =>
            {
                var result = new JsonObject();
                int limit = (int?)body["limit"] ?? 10, offset = (int?)body["offset"] ?? 0;
                lock (gate)
                    foreach (var type in body["contactTypes"].AsArray().Select(t => (string)t).Where(t => data[t] != null))
                        result[type] = new JsonArray(data[type].AsArray().Where(r => HasNumber(r, (string)body["PhoneNumber"])).Skip(offset).Take(limit).Select(r => r.DeepClone()).ToArray());
                return Results.Json(result);
            });
            api.MapGet("/retrieve/{type}/{id}", (string type, string id) =>
            {
                lock (gate)
                {
                    var r = data[type]?.AsArray().FirstOrDefault(x => (string)x["id"] == id);
                    return r == null ? Results.Json(new JsonObject { ["message"] = "Not found" }, statusCode: 404) : Results.Json(r.DeepClone());
                }
            });
            api.MapPost("/register-call", (JsonObject body) =>
            {
                lock (gate)
                {
                    var record = body["record"];
                    var r = data[(string)record["type"]]?.AsArray().FirstOrDefault(x => (string)x["id"] == (string)record["id"]);
                    if (r == null || (string)body["direction"] != "incoming" || !HasNumber(r, (string)record["phone_number"]))
                        return Results.Json(new JsonObject { ["message"] = "No record matches this phone number" }, statusCode: 404);
                    var call = body.DeepClone().AsObject();
                    call["id"] = "call" + (calls.Count + 1);
                    calls.Add(call);
                    return Results.Json(new JsonObject { ["id"] = call["id"]?.DeepClone() });
                }
            });
        }
    }
}
