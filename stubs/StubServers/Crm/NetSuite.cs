// Stands in for the NetSuite SuiteTalk SOAP web services (2024.2) that CrmAddin.NetSuite calls at
// {account}.suitetalk.api.netsuite.com/services/NetSuitePort_2024_2: every call carries a token passport header whose
// HMAC-SHA256 signature is checked against the account, consumer and token secrets of stubs/data/netsuite.xml
// (a wrong one gives the SOAP fault "Invalid login attempt."). "search" filters the stored customers, contacts,
// vendors, partners, employees and phone calls by the criteria it gets (string fields contain/is, phone numbers by
// digits, internalIdNumber, multi-select references, parent joins) and answers the requested columns as search rows;
// "add" and "update" store the record's fields and answer a write response with its internal id.
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace StubServers.Crm
{
    public static class NetSuite
    {
        public const string Host = "tstdrv2416.suitetalk.api.netsuite.com";
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";
        private static readonly XNamespace Messages = "urn:messages_2024_2.platform.webservices.netsuite.com";
        private static readonly XNamespace Core = "urn:core_2024_2.platform.webservices.netsuite.com";
        private static readonly XNamespace Common = "urn:common_2024_2.platform.webservices.netsuite.com";
        private static readonly string[] SelectColumns = { "internalId", "company", "image", "category" };

        public static void Map(WebApplication app, string dataDir)
        {
            var data = XDocument.Load(Path.Combine(dataDir, "netsuite.xml")).Root;
            app.MapPost("/services/NetSuitePort_2024_2", async (HttpRequest request) =>
            {
                var envelope = XDocument.Parse(await new StreamReader(request.Body).ReadToEndAsync()).Root;
                var call = envelope.Element(Soap + "Body")?.Elements().FirstOrDefault();
                if (!SignedBy(data, envelope.Element(Soap + "Header")?.Elements().FirstOrDefault(e => e.Name.LocalName == "tokenPassport")))
                    return Reply(new XElement(Soap + "Fault", new XElement("faultcode", "soapenv:Server.userException"), new XElement("faultstring", "Invalid login attempt.")), 500);
                lock (data)
                {
                    return call?.Name.LocalName switch
                    {
                        "search" => Reply(Search(data, call.Elements().First())),
                        "add" or "update" => Reply(Write(data, call.Name.LocalName, call.Elements().First())),
                        _ => Reply(new XElement(Soap + "Fault", new XElement("faultcode", "soapenv:Client"), new XElement("faultstring", "Unknown operation")), 500)
                    };
                }
            }).RequireHost(Host);
        }

        private static bool SignedBy(XElement data, XElement passport)
        {
            string V(string name) => (string)passport?.Elements().FirstOrDefault(e => e.Name.LocalName == name);
            if (V("account") != (string)data.Attribute("account") || V("consumerKey") != (string)data.Attribute("consumerKey") || V("token") != (string)data.Attribute("token"))
                return false;
            using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes($"{data.Attribute("consumerSecret")?.Value}&{data.Attribute("tokenSecret")?.Value}"));
            var expected = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes($"{V("account")}&{V("consumerKey")}&{V("token")}&{V("nonce")}&{V("timestamp")}")));
            return V("signature") == expected;
        }

        private static IResult Reply(XElement body, int status = 200) =>
            Results.Content(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soapenv", Soap), new XAttribute(XNamespace.Xmlns + "xsi", Xsi),
                new XElement(Soap + "Body", body)).ToString(SaveOptions.DisableFormatting), "text/xml; charset=utf-8", Encoding.UTF8, status);

        private static XElement Search(XElement data, XElement searchRecord)
        {
            var (name, ns) = TypeOf(searchRecord);
            var advanced = name.EndsWith("SearchAdvanced");
            var prefix = name[..name.IndexOf("Search")];
            var criteria = advanced ? Child(searchRecord, "criteria") : searchRecord;
            var rows = data.Elements(char.ToLowerInvariant(prefix[0]) + prefix[1..]).Where(r => Matches(data, r, criteria)).ToList();
            var columns = advanced ? Child(searchRecord, "columns") : null;
            var result = new XElement(Core + "searchResult",
                new XElement(Core + "status", new XAttribute("isSuccess", "true")),
                new XElement(Core + "totalRecords", rows.Count));
            if (columns != null)
                result.Add(new XElement(Core + "searchRowList", rows.Select(r => new XElement(Core + "searchRow",
                    new XAttribute(XNamespace.Xmlns + "q", ns), new XAttribute(Xsi + "type", "q:" + prefix + "SearchRow"),
                    columns.Elements().Select(c => Columns(data, r, c, ns)).Where(c => c != null)))));
            return new XElement(Messages + "searchResponse", result);
        }

        // "basic" gives the record's own columns; a parent join gives those of the record it belongs to.
        private static XElement Columns(XElement data, XElement record, XElement request, XNamespace ns)
        {
            if (request.Name.LocalName != "basic")
            {
                record = data.Elements().FirstOrDefault(e => (string)e.Attribute("internalId") == (string)record.Attribute("company")
                    && request.Name.LocalName.Replace("parent", "").Replace("Join", "").Equals(e.Name.LocalName, StringComparison.OrdinalIgnoreCase));
                if (record == null)
                    return null;
            }
            return new XElement(ns + request.Name.LocalName, request.Elements().Select(c => Column(data, record, c.Name.LocalName)).Where(c => c != null));
        }

        private static XElement Column(XElement data, XElement record, string name)
        {
            var value = name == "internalId" ? (string)record.Attribute("internalId") : (string)record.Attribute(name) ?? (string)record.Element(name);
            if (value == null)
                return null;
            if (!SelectColumns.Contains(name))
                return new XElement(Common + name, new XElement(Core + "searchValue", value));
            var linked = data.Elements().FirstOrDefault(e => (string)e.Attribute("internalId") == value && e != record);
            return new XElement(Common + name, new XElement(Core + "searchValue", new XAttribute("internalId", value),
                linked == null ? null : new XElement(Core + "name", (string)linked.Element("companyName") ?? (string)linked.Element("entityId"))));
        }

        private static bool Matches(XElement data, XElement record, XElement criteria)
        {
            foreach (var part in criteria?.Elements() ?? Enumerable.Empty<XElement>())
            {
                if (part.Name.LocalName == "basic")
                {
                    if (!part.Elements().All(c => FieldMatches(record, c)))
                        return false;
                }
                else if (part.Name.LocalName.EndsWith("Join"))
                {
                    // A join on a parent record holds when the record belongs to (or is attended by) that parent.
                    var id = (string)Child(part, "internalIdNumber")?.Elements().FirstOrDefault(e => e.Name.LocalName == "searchValue");
                    if (id != null && (string)record.Attribute("company") != id && (string)record.Attribute("contact") != id)
                        return false;
                }
            }
            return true;
        }

        private static bool FieldMatches(XElement record, XElement criterion)
        {
            var name = criterion.Name.LocalName;
            var values = criterion.Elements().Where(e => e.Name.LocalName == "searchValue").ToList();
            if (name == "internalIdNumber")
                return values.Any(v => v.Value == (string)record.Attribute("internalId"));
            if (name == "customFieldList")
                return criterion.Elements().All(cf => Contains((string)record.Element((string)cf.Attribute("internalId")), (string)Child(cf, "searchValue"), false));
            if (values.Any(v => v.Attribute("internalId") != null))
            {
                var linked = name == "attendee" ? new[] { (string)record.Attribute("contact"), (string)record.Attribute("company") } : new[] { (string)record.Attribute(name) };
                return values.Any(v => linked.Contains((string)v.Attribute("internalId")));
            }
            var field = name == "address"
                ? string.Join(" ", new[] { "address1", "city", "state", "zipCode" }.Select(n => (string)record.Element(n)).Where(s => s != null))
                : (string)record.Element(name);
            var value = (string)values.FirstOrDefault();
            return (string)criterion.Attribute("operator") == "is"
                ? string.Equals(field, value, StringComparison.OrdinalIgnoreCase)
                : Contains(field, value, name.EndsWith("phone", StringComparison.OrdinalIgnoreCase) || name.EndsWith("Phone"));
        }

        private static bool Contains(string field, string value, bool phone)
        {
            if (field == null)
                return false;
            if (phone)
                return Digits(field).Contains(Digits(value)) || Digits(value).EndsWith(Digits(field));
            return field.Contains(value ?? "", StringComparison.OrdinalIgnoreCase);
        }

        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());

        private static XElement Write(XElement data, string operation, XElement record)
        {
            var (name, _) = TypeOf(record);
            var type = char.ToLowerInvariant(name[0]) + name[1..];
            var id = (string)record.Attribute("internalId");
            var stored = operation == "add" ? null : data.Elements(type).FirstOrDefault(e => (string)e.Attribute("internalId") == id);
            var response = new XElement(Messages + operation + "Response");
            if (operation == "update" && stored == null)
            {
                response.Add(new XElement(Messages + "writeResponse", new XElement(Core + "status", new XAttribute("isSuccess", "false"),
                    new XElement(Core + "statusDetail", new XAttribute("type", "ERROR"), new XElement(Core + "code", "RCRD_DSNT_EXIST"), new XElement(Core + "message", "That record does not exist.")))));
                return response;
            }
            if (stored == null)
            {
                id = (data.Elements().Max(e => (int?)e.Attribute("internalId")) + 1).ToString();
                data.Add(stored = new XElement(type, new XAttribute("internalId", id)));
            }
            foreach (var field in record.Elements().Where(e => !e.HasElements && !e.HasAttributes && !e.IsEmpty))
                stored.SetElementValue(field.Name.LocalName, field.Value);
            var address = record.Descendants().FirstOrDefault(e => e.Name.LocalName == "addressbookAddress");
            foreach (var (from, to) in new[] { ("addr1", "address1"), ("city", "city"), ("state", "state"), ("zip", "zipCode") })
                if (Child(address, from) is XElement a)
                    stored.SetElementValue(to, a.Value);
            foreach (var cf in Child(record, "customFieldList")?.Elements() ?? Enumerable.Empty<XElement>())
                stored.SetElementValue((string)cf.Attribute("internalId"), (string)Child(cf, "value"));
            if ((string)Child(record, "subsidiary")?.Attribute("internalId") is string subsidiary)
                stored.SetAttributeValue("subsidiary", subsidiary);
            response.Add(new XElement(Messages + "writeResponse", new XElement(Core + "status", new XAttribute("isSuccess", "true")),
                new XElement(Messages + "baseRef", new XAttribute(XNamespace.Xmlns + "platformCore", Core), new XAttribute(Xsi + "type", "platformCore:RecordRef"),
                    new XAttribute("internalId", id), new XAttribute("type", type))));
            return response;
        }

        private static (string, XNamespace) TypeOf(XElement e)
        {
            var qname = ((string)e.Attribute(Xsi + "type")).Split(':');
            return (qname[^1], qname.Length > 1 ? e.GetNamespaceOfPrefix(qname[0]) : e.GetDefaultNamespace());
        }

        private static XElement Child(XElement e, string name) => e?.Elements().FirstOrDefault(c => c.Name.LocalName == name);
    }
}
