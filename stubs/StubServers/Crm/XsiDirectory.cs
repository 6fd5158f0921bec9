// Stands in for the phone-list directories of the BroadWorks XSI server (CrmAddin.XsiContacts, through Device.Xsi's XsiHttpClient), on
// Xsi.cs's server: XSI-Actions user/{user}/directories/personal (GET a page: start is 1-based, results the page size; POST adds
// the <Personal> entries, refused with a 400 ErrorInfo when the list already holds one of their names; DELETE personal/{name}
// removes one), and GET groupcommon and enterprisecommon (the phone lists of the user's group and enterprise). Users sign in with
// Basic auth (stubs/data/xsi.json); the lists come from stubs/data/xsidirectory.json.
using System.Text;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace StubServers.Crm
{
    public static class XsiDirectory
    {
        private static readonly XNamespace Ns = "http://schema.broadsoft.com/xsi";

        public static void Map(WebApplication app, string dataDir)
        {
            var users = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "xsi.json")))["users"].AsArray().Select(u => u.AsObject()).ToList();
            var lists = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "xsidirectory.json"))).AsObject();
            JsonObject User(string id) => users.FirstOrDefault(u => string.Equals((string)u["userId"], id, StringComparison.OrdinalIgnoreCase));
            JsonArray Personal(string user) => (lists["personal"].AsObject()[user.ToLowerInvariant()] ??= new JsonArray()).AsArray();
            IResult Page(string root, string element, JsonArray entries, HttpRequest rq)
            {
                var start = int.TryParse(rq.Query["start"], out var s) ? s : 1;
                var count = int.TryParse(rq.Query["results"], out var r) ? r : 50;
                var page = entries.Skip(start - 1).Take(count).ToList();
                var xml = new XElement(Ns + root, new XElement(Ns + "startIndex", start), new XElement(Ns + "numberOfRecords", page.Count),
                    new XElement(Ns + "totalAvailableRecords", entries.Count),
                    page.Select(e => new XElement(Ns + element, new XElement(Ns + "name", (string)e["name"]), new XElement(Ns + "number", (string)e["number"]))));
                return Results.Text(xml.ToString(), "application/xml");
            }

            var actions = app.MapGroup("/com.broadsoft.xsi-actions/v2.0/user/{user}/directories").RequireHost(Xsi.Host);
            actions.AddEndpointFilter(async (ctx, next) =>
            {
                var h = (string)ctx.HttpContext.Request.Headers.Authorization ?? "";
                var pair = h.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(h.Substring(6))).Split(':', 2) : new[] { "", "" };
                var me = User(pair[0]);
                return me == null || (string)me["password"] != pair[1] || !string.Equals((string)me["userId"], (string)ctx.HttpContext.Request.RouteValues["user"], StringComparison.OrdinalIgnoreCase)
                    ? Results.Unauthorized() : await next(ctx);
            });
            actions.MapGet("/personal", (string user, HttpRequest rq) => Page("Personal", "entry", Personal(user), rq));
            actions.MapGet("/groupcommon", (string user, HttpRequest rq) =>
                Page("GroupCommon", "commonPhoneEntry", (lists["groupCommon"][(string)User(user)["groupId"]] ?? new JsonArray()).AsArray(), rq));
            actions.MapGet("/enterprisecommon", (string user, HttpRequest rq) => Page("EnterpriseCommon", "commonPhoneEntry", lists["enterpriseCommon"].AsArray(), rq));
            actions.MapPost("/personal", async (string user, HttpRequest rq) =>
            {
                var body = XElement.Parse(await new StreamReader(rq.Body).ReadToEndAsync());
                var list = Personal(user);
                var entries = body.Elements(Ns + "entry").ToList();
                if (entries.Any(e => list.Any(x => (string)x["name"] == (string)e.Element(Ns + "name"))))
                    return Results.Text(new XElement(Ns + "ErrorInfo", new XElement(Ns + "summary", "An entry with this name already exists."),
                        new XElement(Ns + "summaryEnglish", "An entry with this name already exists."), new XElement(Ns + "errorCode", 4302)).ToString(), "application/xml", statusCode: 400);
                foreach (var e in entries)
                    list.Add(new JsonObject { ["name"] = (string)e.Element(Ns + "name"), ["number"] = (string)e.Element(Ns + "number") });
                return Results.Ok();
            });
            actions.MapDelete("/personal/{name}", (string user, string name) =>
            {
                var list = Personal(user);
                var e = list.FirstOrDefault(x => (string)x["name"] == name);
                if (e == null)
                    return Results.NotFound();
                list.Remove(e);
                return Results.Ok();
            });
        }
    }
}
