// Stand-in for the EWS Managed API item (Microsoft.Exchange.WebServices.Data.Item): id, body, categories, attachments
// and extended properties read from EWS SOAP; Update and Delete send the changes made since it was read.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    public class Item
    {
        private readonly Dictionary<ExtendedPropertyDefinition, object> _extended = new Dictionary<ExtendedPropertyDefinition, object>();
        private readonly HashSet<string> _loaded = new HashSet<string>();
        private StringList _categories = new StringList();
        protected readonly HashSet<string> Changed = new HashSet<string>();
        protected readonly HashSet<ExtendedPropertyDefinition> ChangedExtended = new HashSet<ExtendedPropertyDefinition>();
        internal readonly List<Attachment> RemovedAttachments = new List<Attachment>();

        internal Item(ExchangeService service)
        {
            Service = service;
            Body = new MessageBody(() => Changed.Add("Body"));
            TextBody = new MessageBody(() => { });
            _categories.OnChange = () => Changed.Add("Categories");
        }

        internal ExchangeService Service { get; }
        public ItemId Id { get; internal set; }
        public MessageBody Body { get; private set; }
        public MessageBody TextBody { get; private set; }
        public List<Attachment> Attachments { get; } = new List<Attachment>();

        public StringList Categories
        {
            get => _categories;
            set
            {
                _categories = value ?? new StringList();
                _categories.OnChange = () => Changed.Add("Categories");
                Changed.Add("Categories");
            }
        }

        public bool TryGetProperty(PropertyDefinitionBase property, out object value)
        {
            value = null;
            if (property is ExtendedPropertyDefinition x)
                return _extended.TryGetValue(x, out value);
            if (property == ItemSchema.Attachments)
                value = Attachments;
            return property is PropertyDefinition p && _loaded.Contains(p.Uri.Substring(p.Uri.IndexOf(':') + 1));
        }

        public void SetExtendedProperty(ExtendedPropertyDefinition definition, object value)
        {
            _extended[definition] = value;
            ChangedExtended.Add(definition);
        }

        public bool RemoveExtendedProperty(ExtendedPropertyDefinition definition)
        {
            ChangedExtended.Add(definition);
            return _extended.Remove(definition);
        }

        public async Task Update(ConflictResolutionMode conflictResolutionMode)
        {
            var updates = Updates().ToList();
            if (updates.Count > 0)
            {
                var request = new XElement(Ews.M + "UpdateItem", new XAttribute("ConflictResolution", conflictResolutionMode),
                    new XElement(Ews.M + "ItemChanges", new XElement(Ews.T + "ItemChange", IdXml(), new XElement(Ews.T + "Updates", updates))));
                ReadId(Ews.ThrowOnError(await Service.Call(request).ConfigureAwait(false)).Single());
            }
            await SaveAttachments().ConfigureAwait(false);
        }

        public async Task Delete(DeleteMode deleteMode)
        {
            Ews.ThrowOnError(await Service.Call(new XElement(Ews.M + "DeleteItem", new XAttribute("DeleteType", deleteMode),
                new XElement(Ews.M + "ItemIds", IdXml()))).ConfigureAwait(false));
        }

        internal static Item FromXml(ExchangeService service, XElement xml)
        {
            var item = xml.Name == Ews.T + "Contact" ? new Contact(service) : new Item(service);
            item.ReadXml(xml);
            return item;
        }

        internal XElement IdXml() => new XElement(Ews.T + "ItemId", new XAttribute("Id", Id.UniqueId), new XAttribute("ChangeKey", Id.ChangeKey ?? ""));

        internal void ReadId(XElement message)
        {
            var id = message.Element(Ews.M + "Items")?.Elements().FirstOrDefault()?.Element(Ews.T + "ItemId");
            if (id != null)
                Id = new ItemId((string)id.Attribute("Id"), (string)id.Attribute("ChangeKey"));
        }

        // Reads the elements that the item's XML holds; what it lacks stays as it was.
        internal virtual void ReadXml(XElement xml)
        {
            foreach (var e in xml.Elements())
            {
                switch (e.Name.LocalName)
                {
                    case "ItemId":
                        Id = new ItemId((string)e.Attribute("Id"), (string)e.Attribute("ChangeKey"));
                        break;
                    case "Body":
                        Body = new MessageBody(() => Changed.Add("Body")) { Loaded = e.Value };
                        break;
                    case "TextBody":
                        TextBody = new MessageBody(() => { }) { Loaded = e.Value };
                        break;
                    case "Categories":
                        _categories = new StringList(e.Elements().Select(s => s.Value)) { OnChange = () => Changed.Add("Categories") };
                        break;
                    case "Attachments":
                        Attachments.Clear();
                        Attachments.AddRange(e.Elements(Ews.T + "FileAttachment").Select(a => new FileAttachment(this, a)));
                        break;
                    case "ExtendedProperty":
                        var uri = e.Element(Ews.T + "ExtendedFieldURI");
                        var tag = (string)uri.Attribute("PropertyTag");
                        var def = tag != null
                            ? new ExtendedPropertyDefinition(System.Convert.ToInt32(tag, 16), MapiPropertyType.String)
                            : new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, (int)uri.Attribute("PropertyId"), MapiPropertyType.String);
                        _extended[def] = (string)e.Element(Ews.T + "Value");
                        break;
                }
                _loaded.Add(e.Name.LocalName);
            }
        }

        // The SetItemField/DeleteItemField list for the changes made since the item was read.
        internal virtual IEnumerable<XElement> Updates()
        {
            if (Changed.Contains("Body"))
                yield return Set(ItemSchema.Body, new XElement(Ews.T + "Body", new XAttribute("BodyType", "Text"), Body.Text));
            if (Changed.Contains("Categories"))
                yield return Categories.Any()
                    ? Set(new PropertyDefinition("item:Categories"), new XElement(Ews.T + "Categories", Categories.Select(c => new XElement(Ews.T + "String", c))))
                    : new XElement(Ews.T + "DeleteItemField", new PropertyDefinition("item:Categories").ToPath());
            foreach (var x in ChangedExtended)
                yield return _extended.TryGetValue(x, out var value)
                    ? Set(x, new XElement(Ews.T + "ExtendedProperty", x.ToPath(), new XElement(Ews.T + "Value", value)))
                    : new XElement(Ews.T + "DeleteItemField", x.ToPath());
        }

        internal virtual XElement ToXml() => null;

        protected XElement Set(PropertyDefinitionBase path, params object[] content) =>
            new XElement(Ews.T + "SetItemField", path.ToPath(), new XElement(ToXml().Name, content));

        private async Task SaveAttachments()
        {
            foreach (var a in RemovedAttachments.Where(a => a.Id != null).ToList())
            {
                Ews.ThrowOnError(await Service.Call(new XElement(Ews.M + "DeleteAttachment", new XElement(Ews.M + "AttachmentIds",
                    new XElement(Ews.T + "AttachmentId", new XAttribute("Id", a.Id))))).ConfigureAwait(false));
            }
            RemovedAttachments.Clear();
            foreach (var a in Attachments.OfType<FileAttachment>().Where(a => a.Id == null))
            {
                var m = Ews.ThrowOnError(await Service.Call(new XElement(Ews.M + "CreateAttachment",
                    new XElement(Ews.M + "ParentItemId", new XAttribute("Id", Id.UniqueId)), new XElement(Ews.M + "Attachments", a.ToXml()))).ConfigureAwait(false)).Single();
                a.Id = (string)m.Descendants(Ews.T + "AttachmentId").First().Attribute("Id");
            }
        }
    }
}
