// Stands in for the SmartOffice XML API (POST {ApiUrl}/v1/send, https://corp2.smartoffice.net/SmartOfficeWeb) that
// CrmAddin.SmartOffice calls: a <request> whose <header> carries office, user and password (checked, with the
// sitename/username headers, against stubs/data/smartoffice.xml), then either <search pagesize= searchid=><object>
// <{Type}/></object><condition>expr (prop, op contains/ends/starts/eq/gt, <v>) joined by and/or, read left to right
// </condition></search> -> <response><search more= searchid=><{Type} id=>...</search>, where a <Phone> object returns
// matching phones with their <Contact>; or <insert><{Type}>...</insert> -> <response><insert><{Type} id=/></insert>.
// Records come from stubs/data/smartoffice.xml; inserts are added to them.
using System.Xml.Linq;

namespace StubServers.Crm
{
    public static class SmartOffice
    {
        public const string Host = "corp2.smartoffice.net";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = XDocument.Load(Path.Combine(dataDir, "smartoffice.xml")).Root;
            var pages = new Dictionary<string, List<XElement>>();
            var sync = new object();
            app.MapPost("/SmartOfficeWeb/v1/send", async (HttpRequest request) =>
            {
                var xml = XDocument.Parse(await new StreamReader(request.Body).ReadToEndAsync()).Root;
                var header = xml.Element("header");
                var login = data.Elements("login").FirstOrDefault(l => (string)l.Attribute("office") == (string)header?.Element("office")
                    && (string)l.Attribute("user") == (string)header?.Element("user") && (string)l.Attribute("password") == (string)header?.Element("password")
                    && (string)l.Attribute("sitename") == request.Headers["sitename"] && (string)l.Attribute("username") == request.Headers["username"]);
                var response = new XElement("response");
                lock (sync)
                {
                    if (login == null)
                        response.Add(new XElement("error", "Invalid credentials"));
                    else if (xml.Element("search") is XElement search)
                        response.Add(Search(data, pages, search));
                    else if (xml.Element("insert") is XElement insert)
                    {
                        var result = new XElement("insert");
                        foreach (var record in insert.Elements())
                        {
                            var id = data.Descendants().Select(e => (int?)e.Attribute("id") ?? 0).DefaultIfEmpty(0).Max() + 1;
                            var stored = new XElement(record);
                            stored.SetAttributeValue("id", id);
                            var now = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
                            stored.SetElementValue("CreatedOn", now);
                            stored.SetElementValue("CreatedDateTime", now);
                            stored.SetElementValue("ModifiedOn", now);
                            data.Add(stored);
                            result.Add(new XElement(record.Name, new XAttribute("id", id)));
                        }
                        response.Add(result);
                    }
                }
                return Results.Content(response.ToString(), "text/xml");
            }).RequireHost(Host);
        }

        private static XElement Search(XElement data, Dictionary<string, List<XElement>> pages, XElement search)
        {
            var size = (int?)search.Attribute("pagesize") ?? 100;
            var searchId = (string)search.Attribute("searchid");
            List<XElement> found;
            if (!string.IsNullOrEmpty(searchId) && pages.TryGetValue(searchId, out var rest))
                found = rest;
            else
            {
                var type = search.Element("object").Elements().First().Name.LocalName;
                var conditions = search.Element("condition")?.Elements().ToList() ?? new List<XElement>();
                found = type == "Phone"
                    ? data.Elements("Contact").SelectMany(c => c.Elements("Phones").Elements("Phone").Select(p => (phone: p, contact: c)))
                        .Where(pc => Matches(pc.phone, conditions))
                        .Select(pc => new XElement("Phone", new XAttribute("id", (string)pc.phone.Attribute("id") ?? ""), pc.phone.Element("Number"),
                            new XElement("ContactID", (string)pc.contact.Attribute("id")), new XElement(pc.contact))).ToList()
                    : data.Elements(type).Where(r => Matches(r, conditions)).Select(r => new XElement(r)).ToList();
                searchId = Guid.NewGuid().ToString("N");
            }
            var more = found.Count > size;
            if (more)
                pages[searchId] = found.Skip(size).ToList();
            else
                pages.Remove(searchId);
            return new XElement("search", new XAttribute("more", more ? "true" : "false"), new XAttribute("searchid", more ? searchId : ""), found.Take(size));
        }

        // The terms are read left to right: "A or B and C" is (A or B) and C.
        private static bool Matches(XElement record, List<XElement> conditions)
        {
            var result = true;
            string join = null;
            foreach (var c in conditions)
            {
                if (c.Name == "and" || c.Name == "or")
                {
                    join = c.Name.LocalName;
                    continue;
                }
                var term = Values(record, (string)c.Attribute("prop")).Any(v => Compare(v, (string)c.Attribute("op"), (string)c.Element("v")));
                result = join == null ? term : join == "and" ? result && term : result || term;
            }
            return result;
        }

        // "Phones.Number" reads Phones/Phone/Number: each step also looks inside the collection's items.
        private static IEnumerable<string> Values(XElement record, string prop)
        {
            IEnumerable<XElement> nodes = new[] { record };
            foreach (var part in prop.Split('.'))
                nodes = nodes.Elements(part).Concat(nodes.Elements().Elements(part)).Distinct();
            return nodes.Select(n => n.Value);
        }

        private static bool Compare(string value, string op, string wanted)
        {
            switch (op)
            {
                case "contains": return value.Contains(wanted, StringComparison.OrdinalIgnoreCase);
                case "starts": return value.StartsWith(wanted, StringComparison.OrdinalIgnoreCase);
                case "ends": return new string(value.Where(char.IsDigit).ToArray()).EndsWith(wanted) || value.EndsWith(wanted, StringComparison.OrdinalIgnoreCase);
                case "eq": return string.Equals(value, wanted, StringComparison.OrdinalIgnoreCase);
                case "gt":
                    return DateTime.TryParse(value, out var a) && DateTime.TryParse(wanted, out var b) ? a > b : string.CompareOrdinal(value, wanted) > 0;
                default: return false;
            }
        }
    }
}
