// Stands in for a 4PSA VoipNow 5.2.5 server (Device.FenreRix) on http://voipnow.example: the unified API
// (/uapi: own presence, phone calls list/make/end, call records), the SOAP user agent (/soap2/user_agent.php
// GetUserDetails) and the supplementary extensions service of the branding (/api/GetExtensions). Requests carry a user's
// access token (Bearer, or the SOAP userCredentials header); users and their first call records come from
// stubs/data/voipnow.json. POST /network/calls {"to","from"} stands for a call from the network reaching a user's
// extension, POST /network/answer {"id"} for the far end answering; GET /network/calls lists the calls.
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace StubServers.Crm
{
    public static class VoipNow
    {
        public const string Host = "voipnow.example";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "voipnow.json"))).AsObject();
            var users = data["users"].AsArray().Select(u => u.AsObject()).ToList();
            var cdrs = data["cdrs"].AsObject();
            var calls = new List<JsonObject>();

            JsonObject ByToken(string token) => users.FirstOrDefault(u => (string)u["token"] == token);
            JsonObject Bearer(HttpRequest rq) => ((string)rq.Headers.Authorization)?.StartsWith("Bearer ") == true ? ByToken(((string)rq.Headers.Authorization).Substring(7)) : null;
            var refused = Results.Json(new JsonObject { ["error"] = new JsonObject { ["code"] = "401", ["message"] = "Unauthorized" } }, statusCode: 401);
            // A call as the API lists it: status 2 setup, 3 connected, 4 alerting; flow 1 outgoing, 2 incoming.
            JsonObject View(JsonObject c) => new JsonObject
            {
                ["id"] = (string)c["id"], ["extension"] = (string)c["extension"], ["status"] = (string)c["status"], ["callerId"] = (string)c["callerId"],
                ["source"] = (string)c["source"], ["destination"] = new JsonArray((string)c["destination"]), ["flow"] = (string)c["flow"]
            };
            JsonObject Entry(JsonObject c) => new JsonObject { ["id"] = (string)c["id"], ["extension"] = (string)c["extension"], ["published"] = (string)c["published"], ["phoneCallView"] = new JsonArray(View(c)) };
            JsonObject NewCall(string extension, string source, string destination, string flow, string status) => new JsonObject
            {
                ["id"] = "call-" + Guid.NewGuid().ToString("N").Substring(0, 10), ["extension"] = extension, ["status"] = status, ["callerId"] = source,
                ["source"] = source, ["destination"] = destination, ["flow"] = flow, ["published"] = DateTime.UtcNow.ToString("o")
            };

            var api = app.MapGroup("/uapi").RequireHost(Host);
            api.AddEndpointFilter(async (ctx, next) => Bearer(ctx.HttpContext.Request) == null ? refused : await next(ctx));
            api.MapGet("/extensions/@me/@self/presence", (HttpRequest rq) =>
            {
                var u = Bearer(rq);
                return Results.Json(new JsonObject { ["entry"] = new JsonArray(new JsonObject { ["extension"] = (string)u["extension"], ["status"] = 1 }), ["totalResults"] = 1 });
            });
            api.MapGet("/phoneCalls/@me/@self", (HttpRequest rq) =>
            {
                var ext = (string)Bearer(rq)["extension"];
                var mine = calls.Where(c => (string)c["extension"] == ext).Select(c => (JsonNode)Entry(c)).ToArray();
                return Results.Json(new JsonObject { ["entry"] = new JsonArray(mine), ["totalResults"] = mine.Length });
            });
            api.MapPost("/phoneCalls/@me/simple", (HttpRequest rq, JsonObject body) =>
            {
                var u = Bearer(rq);
                var view = body["phoneCallView"][0];
                var c = NewCall((string)u["extension"], (string)view["source"][0], (string)view["destination"][0], "1", "2");
                calls.Add(c);
                return Results.Json(new JsonArray(new JsonObject { ["id"] = (string)c["id"], ["extension"] = (string)c["extension"] }));
            });
            // An ended call goes into the user's call records.
            api.MapDelete("/phoneCalls/@me/{device}/{id}", (HttpRequest rq, string device, string id) =>
            {
                var ext = (string)Bearer(rq)["extension"];
                var c = calls.FirstOrDefault(x => (string)x["id"] == id && (string)x["extension"] == ext && ext == device);
                if (c == null) return Results.NotFound();
                calls.Remove(c);
                var list = cdrs[ext] as JsonObject ?? (JsonObject)(cdrs[ext] = new JsonObject());
                list[id] = Entry(c);
                return Results.Json(new JsonObject { ["id"] = id, ["extension"] = ext });
            });
            api.MapGet("/cdr/@me", (HttpRequest rq, int? count) =>
            {
                var list = cdrs[(string)Bearer(rq)["extension"]] as JsonObject ?? new JsonObject();
                var entry = new JsonObject();
                foreach (var kv in list.Take(count ?? 100)) entry[kv.Key] = kv.Value.DeepClone();
                return Results.Json(new JsonObject { ["entry"] = entry, ["totalResults"] = entry.Count });
            });

            XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
            XNamespace um = "http://4psa.com/UserMessages.xsd/5.2.5";
            app.MapPost("/soap2/user_agent.php", async (HttpRequest rq) =>
            {
                var env = XDocument.Parse(await new StreamReader(rq.Body).ReadToEndAsync());
                var u = ByToken(env.Descendants().FirstOrDefault(e => e.Name.LocalName == "accessToken")?.Value);
                if (u == null)
                    return Results.Text(new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "SOAP-ENV", soap), new XElement(soap + "Body", new XElement(soap + "Fault",
                        new XElement("faultcode", "SOAP-ENV:Client"), new XElement("faultstring", "Unauthorized")))).ToString(), "text/xml", statusCode: 500);
                var res = new XElement(um + "GetUserDetailsResponse", new XElement(um + "ID", (string)u["id"]), new XElement(um + "name", (string)u["name"]),
                    new XElement(um + "firstName", (string)u["firstName"]), new XElement(um + "lastName", (string)u["lastName"]), new XElement(um + "email", (string)u["email"]),
                    new XElement(um + "phone", (string)u["phone"]), new XElement(um + "country", (string)u["country"]));
                return Results.Text(new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "SOAP-ENV", soap), new XElement(soap + "Body", res)).ToString(), "text/xml");
            }).RequireHost(Host);

            // The supplementary service reads the extensions of the token's organisation.
            app.MapPost("/api/GetExtensions", (JsonObject body) =>
            {
                var u = ByToken((string)body["client_token"]);
                if (u == null) return refused;
                var ext = users.Where(x => (string)x["organization"] == (string)u["organization"]).Select(x => (JsonNode)new JsonObject
                {
                    ["identifier"] = (string)x["id"], ["name"] = (string)x["name"], ["firstName"] = (string)x["firstName"], ["lastName"] = (string)x["lastName"],
                    ["email"] = (string)x["email"], ["extendedNumber"] = (string)x["organization"] + "*" + (string)x["extension"]
                }).ToArray();
                return Results.Json(new JsonObject { ["GetExtensionsResponse"] = new JsonObject { ["extension"] = new JsonArray(ext) } });
            }).RequireHost(Host);

            var network = app.MapGroup("/network").RequireHost(Host);
            network.MapPost("/calls", (JsonObject body) =>
            {
                var c = NewCall((string)body["to"], (string)body["from"], (string)body["to"], "2", "4");
                calls.Add(c);
                return Results.Json(new JsonObject { ["id"] = (string)c["id"] });
            });
            network.MapPost("/answer", (JsonObject body) =>
            {
                var c = calls.FirstOrDefault(x => (string)x["id"] == (string)body["id"]);
                if (c == null) return Results.NotFound();
                c["status"] = "3";
                return Results.Ok();
            });
            network.MapGet("/calls", () => Results.Json(new JsonArray(calls.Select(c => c.DeepClone()).ToArray())));
        }
    }
}
