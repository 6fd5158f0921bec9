// Stands in for a Torvevo CRM site's XML API (https://{site}/api/) that CrmAddin.Torvevo posts <data> documents to,
// each carrying the access key: APILead.php request=search (search word(s) in name, company, e-mail, town, or a number
// matching phone1/phone2; paged) or request=read (one lead), APILeadCreateUpdate.php (new lead), APIActivity.php
// request=create (kept; GET APIActivity.php lists them for checking). A wrong key gives code 1 and a message.
// Data: stubs/data/torvevo.json.
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace StubServers.Crm
{
    public static class Torvevo
    {
        public const string Host = "crm.torvevo.example";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "torvevo.json")));
            var leads = data["leads"].AsArray().Select(l => l.AsObject().ToDictionary(p => p.Key, p => (string)p.Value)).ToList();
            var activities = new List<XElement>();
            var key = (string)data["accessKey"];

            app.MapPost("/api/APILead.php", async (HttpRequest http) =>
            {
                var req = await Body(http);
                if ((string)req.Element("key") != key)
                    return Error();
                lock (leads)
                {
                    if ((string)req.Element("request") == "read")
                    {
                        var lead = leads.FirstOrDefault(l => l["id"] == (string)req.Element("id"));
                        return lead == null ? Xml(new XElement("data", new XElement("code", 2), new XElement("message", "Lead not found")))
                            : Xml(Lead("data", lead, new XElement("code", 0)));
                    }
                    var term = (string)req.Element("search") ?? "";
                    var words = term.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    var found = leads.Where(l => Digits(term).Length > 6
                        ? new[] { "phone1", "phone2" }.Any(p => Digits(l.GetValueOrDefault(p)).Length > 6 && National(l[p]) == National(term))
                        : words.All(w => new[] { "fullname", "company", "email", "towncity" }.Any(f => l.GetValueOrDefault(f, "").Contains(w, StringComparison.OrdinalIgnoreCase)))).ToList();
                    int page = (int)req.Element("page"), perPage = (int)req.Element("perpage");
                    return Xml(new XElement("data", new XElement("code", 0), new XElement("total", found.Count), new XElement("page", page),
                        new XElement("perpage", perPage), new XElement("records", found.Skip((page - 1) * perPage).Take(perPage).Select(l => Lead("record", l)))));
                }
            }).RequireHost(Host);
            app.MapPost("/api/APILeadCreateUpdate.php", async (HttpRequest http) =>
            {
                var lead = (await Body(http)).Element("lead");
                if ((string)lead?.Element("key") != key)
                    return Xml(new XElement("data", new XElement("status", 1), new XElement("item", new XElement("code", 1), new XElement("message", "Invalid access key"))));
                lock (leads)
                {
                    var record = lead.Elements().Where(e => e.Name != "key" && e.Name != "leadgroup").ToDictionary(e => e.Name.LocalName, e => e.Value);
                    record["id"] = (leads.Max(l => int.Parse(l["id"])) + 1).ToString();
                    record["status"] = "Open";
                    record["fullname"] = $"{record.GetValueOrDefault("firstname")} {record.GetValueOrDefault("lastname")}".Trim();
                    leads.Add(record);
                    return Xml(new XElement("data", new XElement("status", 0), new XElement("item", new XElement("code", 0), new XElement("id", record["id"]))));
                }
            }).RequireHost(Host);
            app.MapPost("/api/APIActivity.php", async (HttpRequest http) =>
            {
                var req = await Body(http);
                if ((string)req.Element("key") != key)
                    return Error();
                lock (activities)
                {
                    req.Element("key").Remove();
                    req.AddFirst(new XElement("id", 900 + activities.Count + 1));
                    activities.Add(req);
                    return Xml(new XElement("data", new XElement("code", 0), new XElement("record", "activity"), new XElement("id", req.Element("id").Value)));
                }
            }).RequireHost(Host);
            // The activities kept so far, for checking what the add-in sent.
            app.MapGet("/api/APIActivity.php", () => { lock (activities) return Xml(new XElement("activities", activities)); }).RequireHost(Host);
        }

        private static XElement Lead(string name, Dictionary<string, string> lead, params object[] more) =>
            new XElement(name, more, lead.Select(p => new XElement(p.Key, p.Value)));

        private static async Task<XElement> Body(HttpRequest http) => XElement.Parse(await new StreamReader(http.Body).ReadToEndAsync());

        private static IResult Error() => Xml(new XElement("data", new XElement("code", 1), new XElement("message", "Invalid access key")));

        private static IResult Xml(XElement xml) => Results.Text(xml.ToString(), "text/xml");

        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());

        // A UK number without its trunk 0 or country code 44, so 0161... and +44161... compare equal.
        private static string National(string s) => Digits(s) is var d && d.StartsWith("44") ? d.Substring(2) : Digits(s).TrimStart('0');
    }
}
