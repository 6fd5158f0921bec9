// Stands in for the update server (IXRIRIX.Common's BaseDefaultVersionCheckerService, used by IXRIRIX.Common.X's XVersionCheckerService / IXRIRIX.Common.Windows):
// GET UpgradeUrlString?ProductId&ProductCode&Major&Minor&Revision -> the product's newest release as version XML (its
// rules say which running revisions get it, and how); GET CrmInfoUrlString -> the CRM add-in list (JSON);
// GET /files/{name} -> an installer. Releases, the add-in list and the installers come from stubs/data/updates.json and
// stubs/data/updates/ (stubs/setup.sh builds the setup .exe there, signed).
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace StubServers
{
    public static class Updates
    {
        public const string Host = "upgrade.ixririx.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "updates.json")));
            var host = app.MapGroup("").RequireHost(Host);

            host.MapGet("/version.xml", (string productId) =>
            {
                var release = data["Products"].AsArray()
                    .Where(p => string.Equals((string)p["Name"], productId, StringComparison.OrdinalIgnoreCase))
                    .OrderByDescending(p => new Version((int)p["Major"], (int)p["Minor"], (int)p["Revision"])).FirstOrDefault();
                if (release == null)
                    return Results.NotFound();
                return Results.Text(new XElement("Version",
                    new[] { "Name", "Major", "Minor", "Revision", "UpdateUrl" }.Select(k => new XElement(k, release[k].ToString())),
                    new XElement("Rules", release["Rules"].AsArray().Select(r => new XElement("Rule",
                        new XAttribute("operator", (string)r["operator"]), new XAttribute("action", (string)r["action"]), (int)r["value"])))).ToString(), "application/xml");
            });

            host.MapGet("/crmaddins", () => Results.Text(new JsonObject { ["CrmAddin"] = data["CrmAddins"].DeepClone() }.ToJsonString(), "application/json"));

            host.MapGet("/files/{name}", (string name) =>
            {
                var file = Path.Combine(dataDir, "updates", Path.GetFileName(name));
                return File.Exists(file) ? Results.File(Path.GetFullPath(file), "application/octet-stream") : Results.NotFound();
            });
        }
    }
}
