// Stands in for a Catch (EvvoDex, CrmAddin.EvvoDex) CTI server at the server URL its settings give (here
// http://127.0.0.1/evvodex): GET /?id=&phone=&cti_line=&connection_status= notes each state change of a call;
// GET /evvodex/received?id= reads back what was noted for a call.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class EvvoDex
    {
        public const string Host = "127.0.0.1";

        public static void Map(WebApplication app, string dataDir)
        {
            var received = new JsonArray();
            var gate = new object();

            app.MapGet("/evvodex", (string id, string phone, string cti_line, string connection_status) =>
            {
                if (string.IsNullOrEmpty(id) || !new[] { "connecting_in", "connecting_out", "connected", "closed" }.Contains(connection_status))
                    return Results.BadRequest();
                lock (gate)
                    received.Add(new JsonObject { ["id"] = id, ["phone"] = phone, ["cti_line"] = cti_line, ["connection_status"] = connection_status });
                return Results.Ok();
            }).RequireHost(Host);
            app.MapGet("/evvodex/received", (string id) =>
            {
                lock (gate)
                    return Results.Json(new JsonArray(received.Where(r => id == null || (string)r["id"] == id).Select(r => r.DeepClone()).ToArray()));
            }).RequireHost(Host);
        }
    }
}
