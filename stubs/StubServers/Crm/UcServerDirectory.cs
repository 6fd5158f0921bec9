// Stands in for the shared contacts directory of the UC server (CrmAddin.UcServerContacts, through Device.UcServer's UcClient), on the
// TCP packet channel of UcServer.cs: Entity "Company" with Get (Filter\Id, or Filter\CompanyWord\Who: a word of the contact or
// company name, or the digits of a phone number), Create and Set (Values\...; Create answers the new "id"), Delete (Filter\Id).
// The entries come from stubs/data/ucserverdirectory.json.
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace StubServers.Crm
{
    public static class UcServerDirectory
    {
        private static JsonArray _contacts;

        public static void Map(WebApplication app, string dataDir) =>
            _contacts = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "ucserverdirectory.json")))["contacts"].AsArray();

        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray()).TrimStart('0');

        private static XElement ToXml(string name, JsonNode n) =>
            n is JsonObject o ? new XElement(name, o.Select(p => ToXml(p.Key, p.Value))) : new XElement(name, (string)n);

        private static void Merge(JsonObject to, XElement from)
        {
            foreach (var e in from.Elements())
                if (e.HasElements)
                    Merge((to[e.Name.LocalName] ??= new JsonObject()).AsObject(), e);
                else
                    to[e.Name.LocalName] = e.Value;
        }

        private static IEnumerable<string> Phones(JsonNode c) => (c["Telephone"]?.AsObject() ?? new JsonObject()).Select(p => (string)p.Value);

        private static bool Matches(JsonNode c, string who) =>
            string.IsNullOrWhiteSpace(who)
            || ((string)c["Contact"] + " " + (string)c["Company"]).Split(' ', StringSplitOptions.RemoveEmptyEntries).Any(w => w.StartsWith(who, StringComparison.OrdinalIgnoreCase))
            || ((string)c["Contact"] ?? "").StartsWith(who, StringComparison.OrdinalIgnoreCase) || ((string)c["Company"] ?? "").StartsWith(who, StringComparison.OrdinalIgnoreCase)
            || (Digits(who).Length > 0 && Phones(c).Any(p => Digits(p) is var d && d.Length > 0 && (d.EndsWith(Digits(who)) || Digits(who).EndsWith(d))));

        // Answers one request on entity Company, as UcServer.cs's other entities are answered (Result, then the content).
        public static XElement Handle(XElement rq, string command)
        {
            string V(string path) => path.Split('\\').Aggregate(rq, (e, n) => e?.Element(n))?.Value;
            XElement Ok(params object[] content) => new XElement("Packet", new XElement("Result", "SUCCESS"), content);
            XElement NotFound() => new XElement("Packet", new XElement("Result", "FAILURE"), new XElement("ErrorCode", "NotFound"), new XElement("Description", "No such contact"));
            lock (_contacts)
            {
                var byId = V("Filter\\Id") is string id ? _contacts.FirstOrDefault(c => (string)c["Id"] == id) : null;
                switch (command)
                {
                    case "GET":
                        var found = V("Filter\\Id") != null ? new[] { byId }.Where(c => c != null) : _contacts.Where(c => Matches(c, V("Filter\\CompanyWord\\Who")));
                        return Ok(new XElement("Entities", found.OrderBy(c => (string)c["Contact"]).Take(int.TryParse(V("MaxRows"), out var max) ? max : 1000).Select(c => ToXml("Entity", c))));
                    case "CREATE":
                        var created = new JsonObject { ["Id"] = Guid.NewGuid().ToString("N") };
                        Merge(created, rq.Element("Values"));
                        _contacts.Add(created);
                        return Ok(new XElement("id", (string)created["Id"]));
                    case "SET":
                        if (byId == null)
                            return NotFound();
                        Merge(byId.AsObject(), rq.Element("Values"));
                        return Ok();
                    case "DELETE":
                        if (byId == null)
                            return NotFound();
                        _contacts.Remove(byId);
                        return Ok();
                    default:
                        return new XElement("Packet", new XElement("Result", "FAILURE"), new XElement("ErrorCode", "UnknownCommand"), new XElement("Description", "Unknown command " + command));
                }
            }
        }
    }
}
