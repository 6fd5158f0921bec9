// Stands in for the update server (238 BaseDefaultVersionCheckerService, used by 124 XVersionCheckerService / 240):
// GET UpgradeUrlString?ProductId&ProductCode&Major&Minor&Revision -> version XML. No release is published here,
// so it answers with the caller's own version and no rules, which the code evaluates as "no update".
using System.Xml.Linq;

namespace StubServers
{
    public static class Updates
    {
        public const string Host = "upgrade.ixririx.com";

        public static void Map(WebApplication app)
        {
            app.MapGroup("").RequireHost(Host).MapGet("/version.xml", (string productId, decimal major, byte minor, ushort revision) =>
                Results.Text(new XElement("Version",
                    new XElement("Name", productId),
                    new XElement("Major", major),
                    new XElement("Minor", minor),
                    new XElement("Revision", revision),
                    new XElement("Rules")).ToString(), "application/xml"));
        }
    }
}
