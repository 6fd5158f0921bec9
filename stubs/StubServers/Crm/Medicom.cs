// Stands in for the Medicom / Pharmacom call-notification service (CrmAddin.Medicom) at the endpoint URL its settings
// give (here http://127.0.0.1/medicom) and for the address the program's branding names for its client certificate:
// GET /medicom/cert.pfx hands out the certificate (stubs/data/medicom.pfx, password in medicom.json), POST /medicom/incoming
// notes a connected call for the configured API key, GET /medicom/received?ucId= reads back what was noted for a call.
// POST /medicom/hold makes the service slow: a call is still noted when it comes, but answered only after POST /medicom/release.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Medicom
    {
        public const string Host = "127.0.0.1";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "medicom.json"))).AsObject();
            var certificate = File.ReadAllBytes(Path.Combine(dataDir, (string)data["certificateFile"]));
            var received = new JsonArray();
            var gate = new object();
            var answering = new ManualResetEventSlim(true);

            app.MapGet("/medicom/cert.pfx", () => Results.Bytes(certificate, "application/x-pkcs12")).RequireHost(Host);
            app.MapPost("/medicom/incoming", (JsonObject call) =>
            {
                if ((string)call["ApiKey"] != (string)data["apiKey"])
                    return Results.Json(new JsonObject { ["error"] = "Invalid API key" }, statusCode: 401);
                if (string.IsNullOrEmpty((string)call["UcId"]) || string.IsNullOrEmpty((string)call["CallerNumber"]))
                    return Results.Json(new JsonObject { ["error"] = "UcId and CallerNumber are required" }, statusCode: 400);
                lock (gate)
                    received.Add(call.DeepClone());
                answering.Wait(TimeSpan.FromSeconds(30));
                return Results.Json(new JsonObject { ["result"] = "ok" });
            }).RequireHost(Host);
            app.MapPost("/medicom/hold", () => { answering.Reset(); return Results.Ok(); }).RequireHost(Host);
            app.MapPost("/medicom/release", () => { answering.Set(); return Results.Ok(); }).RequireHost(Host);
            app.MapGet("/medicom/received", (string ucId) =>
            {
                lock (gate)
                    return Results.Json(new JsonArray(received.Where(r => ucId == null || (string)r["UcId"] == ucId).Select(r => r.DeepClone()).ToArray()));
            }).RequireHost(Host);
        }
    }
}
