// Stands in for a Digitaal Kantoor office's phone-system web service (CrmAddin.DigitaalKantoor's DigitaalKantoorAddin):
// GET https://{subdomain}.digitaalkantoor.net/acceptatie/webservice/external/relaties/telefooncentrale/telefooncentrale.php?cli={digits}&status=invite
// -> the relation with that number (displayname, companyname, url), or for an unknown number the number itself with an
// "add relation" url (SITE=SITE%3D...). Relations come from stubs/data/digitaalkantoor.json (subdomain "demo").
using System.Text.Json;

namespace StubServers.Crm
{
    public static class DigitaalKantoor
    {
        public const string Host = "demo.digitaalkantoor.net";

        public static void Map(WebApplication app, string dataDir)
        {
            var relations = JsonSerializer.Deserialize<Dictionary<string, string>[]>(File.ReadAllText(Path.Combine(dataDir, "digitaalkantoor.json")));

            app.MapGroup("").RequireHost(Host).MapGet("/acceptatie/webservice/external/relaties/telefooncentrale/telefooncentrale.php", (string cli, string status) =>
            {
                var digits = new string((cli ?? "").Where(char.IsDigit).ToArray());
                if (digits.Length == 0 || status != "invite")
                    return Results.BadRequest();
                // The same number written nationally or internationally: the last nine digits decide.
                string Tail(string tel) { var d = new string(tel.Where(char.IsDigit).ToArray()); return d.Length > 9 ? d.Substring(d.Length - 9) : d; }
                var relation = relations.FirstOrDefault(r => Tail(r["tel"]) == Tail(digits));
                if (relation == null)
                    return Results.Json(new { displayname = cli, companyname = "", url = $"https://{Host}/relaties/nieuw?SITE=SITE%3Dnieuw&tel={digits}" });
                return Results.Json(new { displayname = relation["displayname"], companyname = relation["companyname"], url = $"https://{Host}/relaties/{relation["id"]}" });
            });
        }
    }
}
