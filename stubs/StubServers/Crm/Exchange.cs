// Stands in for Exchange Web Services (https://outlook.office365.com/EWS/Exchange.asmx, Basic auth) that
// CrmAddin.Exchange calls through the EWS Managed API stand-in (stubs/Ews): SOAP FindItem (Restriction with
// And/Or/IsEqualTo/Contains, IndexedPageItemView paging), GetItem, CreateItem, UpdateItem (SetItemField/DeleteItemField),
// DeleteItem, CreateAttachment, GetAttachment, DeleteAttachment on a store of contacts in EWS shape. Users and contacts
// come from stubs/data/exchange.xml; a refused login answers 401.
using System.Text;
using System.Xml.Linq;

namespace StubServers.Crm
{
    public static class Exchange
    {
        public const string Host = "outlook.office365.com";
        private static readonly XNamespace S = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace T = "http://schemas.microsoft.com/exchange/services/2006/types";
        private static readonly XNamespace M = "http://schemas.microsoft.com/exchange/services/2006/messages";
        private static readonly string[] NotFirstClass = { "Body", "TextBody", "Attachments", "ExtendedProperty" };

        public static void Map(WebApplication app, string dataDir)
        {
            var data = XDocument.Load(Path.Combine(dataDir, "exchange.xml")).Root;
            var contacts = data.Elements(T + "Contact").ToList();
            var next = 1000;
            app.MapPost("/EWS/Exchange.asmx", async (HttpRequest request) =>
            {
                var auth = request.Headers.Authorization.ToString();
                var login = auth.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6))) : null;
                if (!data.Elements("User").Any(u => (string)u.Attribute("Name") + ":" + (string)u.Attribute("Password") == login))
                    return Results.Text("", statusCode: 401);
                var op = XDocument.Parse(await new StreamReader(request.Body).ReadToEndAsync()).Root.Element(S + "Body").Elements().Single();
                var name = op.Name.LocalName;
                var messages = new List<XElement>();
                XElement Find(string id) => contacts.FirstOrDefault(c => (string)c.Element(T + "ItemId").Attribute("Id") == id);
                void Renew(XElement c) => c.Element(T + "ItemId").SetAttributeValue("ChangeKey", "CK" + next++);
                switch (name)
                {
                    case "FindItem":
                        var view = op.Element(M + "IndexedPageItemView");
                        var offset = (int)view.Attribute("Offset");
                        var found = contacts.Where(c => Matches(c, op.Element(M + "Restriction")?.Elements().Single())).ToList();
                        var page = found.Skip(offset).Take((int)view.Attribute("MaxEntriesReturned")).ToList();
                        messages.Add(Success(name, new XElement(M + "RootFolder", new XAttribute("IndexedPagingOffset", offset + page.Count),
                            new XAttribute("TotalItemsInView", found.Count), new XAttribute("IncludesLastItemInRange", offset + page.Count >= found.Count),
                            new XElement(T + "Items", page.Select(c => Project(c, op.Element(M + "ItemShape"), true))))));
                        break;
                    case "GetItem":
                        foreach (var id in op.Element(M + "ItemIds").Elements().Select(i => (string)i.Attribute("Id")))
                            messages.Add(Find(id) is XElement c ? Success(name, Items(Project(c, op.Element(M + "ItemShape"), false))) : NotFound(name));
                        break;
                    case "CreateItem":
                        foreach (var item in op.Element(M + "Items").Elements())
                        {
                            var c = new XElement(item);
                            c.AddFirst(new XElement(T + "ItemId", new XAttribute("Id", "AAMkContact" + next++), new XAttribute("ChangeKey", "CK" + next++)));
                            contacts.Add(c);
                            messages.Add(Success(name, Items(new XElement(T + "Contact", c.Element(T + "ItemId")))));
                        }
                        break;
                    case "UpdateItem":
                        foreach (var change in op.Descendants(T + "ItemChange"))
                        {
                            var c = Find((string)change.Element(T + "ItemId").Attribute("Id"));
                            if (c == null)
                            {
                                messages.Add(NotFound(name));
                                continue;
                            }
                            foreach (var u in change.Element(T + "Updates").Elements())
                                Apply(c, u.Elements().First(), u.Name.LocalName == "SetItemField" ? u.Elements().Last().Elements().Single() : null);
                            Renew(c);
                            messages.Add(Success(name, Items(new XElement(T + "Contact", c.Element(T + "ItemId")))));
                        }
                        break;
                    case "DeleteItem":
                        foreach (var id in op.Element(M + "ItemIds").Elements().Select(i => (string)i.Attribute("Id")))
                            messages.Add(Find(id) is XElement c && contacts.Remove(c) ? Success(name) : NotFound(name));
                        break;
                    case "CreateAttachment":
                        var parent = Find((string)op.Element(M + "ParentItemId").Attribute("Id"));
                        if (parent == null)
                        {
                            messages.Add(NotFound(name));
                            break;
                        }
                        foreach (var a in op.Element(M + "Attachments").Elements())
                        {
                            var stored = new XElement(a);
                            stored.AddFirst(new XElement(T + "AttachmentId", new XAttribute("Id", "AAMkAttachment" + next++)));
                            Dictionary(parent, "Attachments").Add(stored);
                            messages.Add(Success(name, new XElement(M + "Attachments", new XElement(a.Name, stored.Element(T + "AttachmentId")))));
                        }
                        Renew(parent);
                        break;
                    case "GetAttachment":
                    case "DeleteAttachment":
                        foreach (var id in op.Element(M + "AttachmentIds").Elements().Select(i => (string)i.Attribute("Id")))
                        {
                            var a = contacts.SelectMany(c => c.Elements(T + "Attachments").Elements()).FirstOrDefault(x => (string)x.Element(T + "AttachmentId").Attribute("Id") == id);
                            if (a == null)
                                messages.Add(NotFound(name));
                            else if (name == "GetAttachment")
                                messages.Add(Success(name, new XElement(M + "Attachments", new XElement(a))));
                            else
                            {
                                a.Remove();
                                messages.Add(Success(name));
                            }
                        }
                        break;
                    default:
                        return Results.Text("", statusCode: 400);
                }
                var response = new XElement(S + "Envelope", new XAttribute(XNamespace.Xmlns + "s", S), new XAttribute(XNamespace.Xmlns + "m", M), new XAttribute(XNamespace.Xmlns + "t", T),
                    new XElement(S + "Body", new XElement(M + name + "Response", new XElement(M + "ResponseMessages", messages))));
                return Results.Content(response.ToString(), "text/xml");
            }).RequireHost(Host);
        }

        private static XElement Items(XElement item) => new XElement(M + "Items", item);

        private static XElement Success(string op, params object[] content) =>
            new XElement(M + op + "ResponseMessage", new XAttribute("ResponseClass", "Success"), new XElement(M + "ResponseCode", "NoError"), content);

        private static XElement NotFound(string op) => new XElement(M + op + "ResponseMessage", new XAttribute("ResponseClass", "Error"),
            new XElement(M + "MessageText", "The specified object was not found in the store."), new XElement(M + "ResponseCode", "ErrorItemNotFound"));

        // The contact as the shape asks: first-class properties for AllProperties (FindItem never returns bodies or
        // attachments), plus the additional properties named; attachments without their content.
        private static XElement Project(XElement contact, XElement shape, bool find)
        {
            var all = (string)shape.Element(T + "BaseShape") == "AllProperties";
            var extra = shape.Element(T + "AdditionalProperties")?.Elements().ToList() ?? new List<XElement>();
            bool Asked(XElement e) => e.Name.LocalName == "ExtendedProperty"
                ? extra.Any(x => SameExtended(x, e.Element(T + "ExtendedFieldURI")))
                : (all && !NotFirstClass.Contains(e.Name.LocalName)) || (!(find && NotFirstClass.Contains(e.Name.LocalName))
                    && extra.Any(x => ((string)x.Attribute("FieldURI"))?.Split(':')[1] is string f && (f == e.Name.LocalName || Plural(f) == e.Name.LocalName)));
            var result = new XElement(T + "Contact", contact.Element(T + "ItemId"), contact.Elements().Where(e => e.Name != T + "ItemId" && Asked(e)).Select(e => new XElement(e)));
            foreach (var content in result.Descendants(T + "Content").ToList())
                content.Remove();
            if (extra.Any(x => (string)x.Attribute("FieldURI") == "item:HasAttachments"))
                result.Add(new XElement(T + "HasAttachments", contact.Element(T + "Attachments")?.HasElements == true));
            return result;
        }

        private static bool SameExtended(XElement a, XElement b) => a.Name.LocalName == "ExtendedFieldURI" && b != null
            && ((string)a.Attribute("PropertyTag"))?.ToLowerInvariant() == ((string)b.Attribute("PropertyTag"))?.ToLowerInvariant()
            && (string)a.Attribute("PropertyId") == (string)b.Attribute("PropertyId");

        private static bool Matches(XElement contact, XElement r)
        {
            switch (r?.Name.LocalName)
            {
                case null:
                    return true;
                case "And":
                    return r.Elements().All(e => Matches(contact, e));
                case "Or":
                    return r.Elements().Any(e => Matches(contact, e));
                case "Not":
                    return !Matches(contact, r.Elements().Single());
                case "IsEqualTo":
                    return string.Equals(Value(contact, r.Elements().First()), (string)r.Descendants(T + "Constant").Single().Attribute("Value"), StringComparison.OrdinalIgnoreCase);
                case "Contains":
                    return Value(contact, r.Elements().First())?.Contains((string)r.Element(T + "Constant").Attribute("Value"), StringComparison.OrdinalIgnoreCase) == true;
                default:
                    return false;
            }
        }

        // The value a FieldURI/IndexedFieldURI/ExtendedFieldURI names on a stored contact.
        private static string Value(XElement contact, XElement path)
        {
            var uri = (string)path.Attribute("FieldURI");
            if (path.Name.LocalName == "ExtendedFieldURI")
                return (string)contact.Elements(T + "ExtendedProperty").FirstOrDefault(e => SameExtended(path, e.Element(T + "ExtendedFieldURI")))?.Element(T + "Value");
            if (uri == "item:ItemId")
                return (string)contact.Element(T + "ItemId").Attribute("Id");
            var parts = uri.Split(':');
            if (path.Name.LocalName == "FieldURI")
                return (string)contact.Element(T + parts[1]);
            var entry = Entry(contact, parts[1], (string)path.Attribute("FieldIndex"), false);
            return parts.Length > 2 ? (string)entry?.Element(T + parts[2]) : entry?.Value;
        }

        private static string Plural(string field) => field + (field.EndsWith("s") ? "es" : "s");

        private static XElement Dictionary(XElement contact, string name)
        {
            var d = contact.Element(T + name);
            if (d == null)
                contact.Add(d = new XElement(T + name));
            return d;
        }

        private static XElement Entry(XElement contact, string field, string key, bool create)
        {
            var d = create ? Dictionary(contact, Plural(field)) : contact.Element(T + Plural(field));
            var entry = d?.Elements(T + "Entry").FirstOrDefault(e => (string)e.Attribute("Key") == key);
            if (entry == null && create)
                d.Add(entry = new XElement(T + "Entry", new XAttribute("Key", key)));
            return entry;
        }

        // SetItemField (value given) or DeleteItemField (value null) on one path of a stored contact.
        private static void Apply(XElement contact, XElement path, XElement value)
        {
            var uri = (string)path.Attribute("FieldURI");
            if (path.Name.LocalName == "ExtendedFieldURI")
            {
                contact.Elements(T + "ExtendedProperty").Where(e => SameExtended(path, e.Element(T + "ExtendedFieldURI"))).Remove();
                var id = (int?)path.Attribute("PropertyId");
                // The named properties 0x8080.. of the Address set are e-mail slots 1..3: deleting them clears that address.
                if (value == null && id >= 0x8080 && id <= 0x80A5)
                    Entry(contact, "EmailAddress", "EmailAddress" + ((id - 0x8080) / 16 + 1), false)?.Remove();
                if (value != null)
                    contact.Add(new XElement(value));
                return;
            }
            var parts = uri.Split(':');
            if (path.Name.LocalName == "FieldURI")
            {
                contact.Elements(T + parts[1]).Remove();
                if (value != null)
                    contact.Add(new XElement(value));
                return;
            }
            var key = (string)path.Attribute("FieldIndex");
            var entry = Entry(contact, parts[1], key, value != null);
            if (value == null)
            {
                if (parts.Length > 2)
                    entry?.Element(T + parts[2])?.Remove();
                else
                    entry?.Remove();
                return;
            }
            var given = value.Descendants(T + "Entry").Single();
            if (parts.Length > 2)
            {
                entry.Elements(T + parts[2]).Remove();
                entry.Add(given.Elements());
            }
            else
                entry.Value = given.Value;
        }
    }
}
