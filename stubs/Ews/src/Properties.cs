// Stand-in for the EWS Managed API complex properties (Microsoft.Exchange.WebServices.Data): ids, bodies, category
// lists, the indexed phone/e-mail/address dictionaries and file attachments, as EWS SOAP writes them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    public class ItemId
    {
        public ItemId(string uniqueId, string changeKey = null)
        {
            UniqueId = uniqueId;
            ChangeKey = changeKey;
        }

        public string UniqueId { get; }
        public string ChangeKey { get; }

        public override string ToString() => UniqueId;
    }

    public class MessageBody
    {
        private readonly Action _changed;
        private string _text;

        internal MessageBody(Action changed)
        {
            _changed = changed;
        }

        internal string Loaded { set => _text = value; }

        public string Text { get => _text; set { _text = value; _changed(); } }
    }

    public class StringList : IEnumerable<string>
    {
        private readonly List<string> _items;
        internal Action OnChange;

        public StringList()
            : this(Enumerable.Empty<string>())
        {
        }

        public StringList(IEnumerable<string> items)
        {
            _items = items.ToList();
        }

        public void Clear()
        {
            _items.Clear();
            OnChange?.Invoke();
        }

        public IEnumerator<string> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class EmailAddress
    {
        public EmailAddress(string address)
        {
            Address = address;
        }

        public string Address { get; set; }
    }

    public abstract class DictionaryEntryProperty<TKey>
    {
        public TKey Key { get; internal set; }
    }

    public abstract class DictionaryProperty<TKey, TEntry>
        where TEntry : DictionaryEntryProperty<TKey>
    {
        internal Dictionary<TKey, TEntry> Entries { get; } = new Dictionary<TKey, TEntry>();
        internal HashSet<TKey> Changed { get; } = new HashSet<TKey>();

        public bool TryGetValue(TKey key, out TEntry entry) => Entries.TryGetValue(key, out entry);

        protected void SetEntry(TKey key, TEntry entry)
        {
            entry.Key = key;
            Entries[key] = entry;
            Changed.Add(key);
        }

        internal void ReadXml(XElement xml)
        {
            if (xml == null)
                return;
            Entries.Clear();
            foreach (var e in xml.Elements(Ews.T + "Entry"))
            {
                var entry = ReadEntry(e);
                entry.Key = (TKey)Enum.Parse(typeof(TKey), (string)e.Attribute("Key"));
                Entries[entry.Key] = entry;
            }
        }

        internal abstract TEntry ReadEntry(XElement e);
    }

    public class PhoneNumberEntry : DictionaryEntryProperty<PhoneNumberKey>
    {
        public string PhoneNumber { get; set; }
    }

    public class PhoneNumberDictionary : DictionaryProperty<PhoneNumberKey, PhoneNumberEntry>
    {
        public string this[PhoneNumberKey key]
        {
            get => Entries[key].PhoneNumber;
            set => SetEntry(key, new PhoneNumberEntry { PhoneNumber = value });
        }

        internal override PhoneNumberEntry ReadEntry(XElement e) => new PhoneNumberEntry { PhoneNumber = e.Value };

        internal static XElement EntryXml(PhoneNumberEntry e) => new XElement(Ews.T + "Entry", new XAttribute("Key", e.Key), e.PhoneNumber);
    }

    public class EmailAddressEntry : DictionaryEntryProperty<EmailAddressKey>
    {
        public EmailAddress EmailAddress { get; set; }
    }

    public class EmailAddressDictionary : DictionaryProperty<EmailAddressKey, EmailAddressEntry>
    {
        public EmailAddress this[EmailAddressKey key]
        {
            get => Entries[key].EmailAddress;
            set => SetEntry(key, new EmailAddressEntry { EmailAddress = value });
        }

        internal override EmailAddressEntry ReadEntry(XElement e) => new EmailAddressEntry { EmailAddress = new EmailAddress(e.Value) };
    }

    public class PhysicalAddressEntry : DictionaryEntryProperty<PhysicalAddressKey>
    {
        public string Street { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string CountryOrRegion { get; set; }
        public string PostalCode { get; set; }
    }

    public class PhysicalAddressDictionary : DictionaryProperty<PhysicalAddressKey, PhysicalAddressEntry>
    {
        public PhysicalAddressEntry this[PhysicalAddressKey key]
        {
            get => Entries[key];
            set => SetEntry(key, value);
        }

        internal override PhysicalAddressEntry ReadEntry(XElement e) => new PhysicalAddressEntry
        {
            Street = (string)e.Element(Ews.T + "Street"),
            City = (string)e.Element(Ews.T + "City"),
            State = (string)e.Element(Ews.T + "State"),
            CountryOrRegion = (string)e.Element(Ews.T + "CountryOrRegion"),
            PostalCode = (string)e.Element(Ews.T + "PostalCode"),
        };
    }

    public abstract class Attachment
    {
        internal Attachment(Item owner)
        {
            Owner = owner;
        }

        internal Item Owner { get; }
        public string Id { get; internal set; }
        public string Name { get; protected set; }
        public string ContentType { get; protected set; }
    }

    public class FileAttachment : Attachment
    {
        internal FileAttachment(Item owner, string name, byte[] content)
            : base(owner)
        {
            Name = name;
            Content = content;
            ContentType = "image/jpeg";
        }

        internal FileAttachment(Item owner, XElement xml)
            : base(owner)
        {
            Id = (string)xml.Element(Ews.T + "AttachmentId")?.Attribute("Id");
            Name = (string)xml.Element(Ews.T + "Name");
            ContentType = (string)xml.Element(Ews.T + "ContentType");
            IsContactPhoto = (bool?)xml.Element(Ews.T + "IsContactPhoto") ?? false;
        }

        public bool IsContactPhoto { get; internal set; }
        public byte[] Content { get; private set; }

        // Fetches the attachment's content with GetAttachment.
        public async Task Load()
        {
            var message = Ews.ThrowOnError(await Owner.Service.Call(new XElement(Ews.M + "GetAttachment",
                new XElement(Ews.M + "AttachmentIds", new XElement(Ews.T + "AttachmentId", new XAttribute("Id", Id))))).ConfigureAwait(false)).Single();
            var xml = message.Descendants(Ews.T + "FileAttachment").Single();
            ContentType = (string)xml.Element(Ews.T + "ContentType");
            Content = Convert.FromBase64String((string)xml.Element(Ews.T + "Content"));
        }

        internal XElement ToXml() => new XElement(Ews.T + "FileAttachment", new XElement(Ews.T + "Name", Name), new XElement(Ews.T + "ContentType", ContentType),
            new XElement(Ews.T + "IsContactPhoto", IsContactPhoto), new XElement(Ews.T + "Content", Convert.ToBase64String(Content)));
    }
}
