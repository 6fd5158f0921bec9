// Stand-in for the EWS Managed API contact (Microsoft.Exchange.WebServices.Data.Contact): names, company, phone numbers,
// e-mail addresses, addresses and the contact picture, bound, created and updated over EWS SOAP.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    public class Contact : Item
    {
        private string _displayName;
        private string _companyName;

        public Contact(ExchangeService service)
            : base(service)
        {
        }

        public string DisplayName { get => _displayName; set { _displayName = value; Changed.Add("DisplayName"); } }
        public string CompanyName { get => _companyName; set { _companyName = value; Changed.Add("CompanyName"); } }
        public string GivenName { get; private set; }
        public string Surname { get; private set; }
        public PhoneNumberDictionary PhoneNumbers { get; } = new PhoneNumberDictionary();
        public EmailAddressDictionary EmailAddresses { get; } = new EmailAddressDictionary();
        public PhysicalAddressDictionary PhysicalAddresses { get; } = new PhysicalAddressDictionary();

        public static async Task<Contact> Bind(ExchangeService service, string id, PropertySet propertySet = null)
        {
            var message = Ews.ThrowOnError(await service.GetItems(new[] { id }, propertySet).ConfigureAwait(false)).Single();
            return (Contact)FromXml(service, message.Element(Ews.M + "Items").Elements().Single());
        }

        // Creates the contact in the Contacts folder with what has been set on it.
        public async Task Save(CancellationToken token)
        {
            var request = new XElement(Ews.M + "CreateItem", new XElement(Ews.M + "SavedItemFolderId", new XElement(Ews.T + "DistinguishedFolderId", new XAttribute("Id", "contacts"))),
                new XElement(Ews.M + "Items", ToXml()));
            ReadId(Ews.ThrowOnError(await Service.Call(request).ConfigureAwait(false)).Single());
            Changed.Clear();
            PhoneNumbers.Changed.Clear();
            EmailAddresses.Changed.Clear();
            PhysicalAddresses.Changed.Clear();
        }

        public FileAttachment GetContactPictureAttachment() => Attachments.OfType<FileAttachment>().FirstOrDefault(a => a.IsContactPhoto);

        public void SetContactPicture(byte[] content)
        {
            RemoveContactPicture();
            Attachments.Add(new FileAttachment(this, "ContactPicture.jpg", content) { IsContactPhoto = true });
        }

        public void RemoveContactPicture()
        {
            var photo = GetContactPictureAttachment();
            if (photo != null)
            {
                Attachments.Remove(photo);
                RemovedAttachments.Add(photo);
            }
        }

        internal override void ReadXml(XElement xml)
        {
            base.ReadXml(xml);
            _displayName = (string)xml.Element(Ews.T + "DisplayName") ?? _displayName;
            _companyName = (string)xml.Element(Ews.T + "CompanyName") ?? _companyName;
            GivenName = (string)xml.Element(Ews.T + "GivenName") ?? GivenName;
            Surname = (string)xml.Element(Ews.T + "Surname") ?? Surname;
            PhoneNumbers.ReadXml(xml.Element(Ews.T + "PhoneNumbers"));
            EmailAddresses.ReadXml(xml.Element(Ews.T + "EmailAddresses"));
            PhysicalAddresses.ReadXml(xml.Element(Ews.T + "PhysicalAddresses"));
        }

        internal override XElement ToXml() => new XElement(Ews.T + "Contact",
            new XElement(Ews.T + "ItemClass", "IPM.Contact"),
            _displayName == null ? null : new XElement(Ews.T + "DisplayName", _displayName),
            _companyName == null ? null : new XElement(Ews.T + "CompanyName", _companyName),
            PhoneNumbers.Entries.Count == 0 ? null : new XElement(Ews.T + "PhoneNumbers", PhoneNumbers.Entries.Values.Select(PhoneNumberDictionary.EntryXml)));

        internal override IEnumerable<XElement> Updates()
        {
            foreach (var u in base.Updates())
                yield return u;
            if (Changed.Contains("DisplayName"))
                yield return Set(new PropertyDefinition("contacts:DisplayName"), new XElement(Ews.T + "DisplayName", _displayName));
            if (Changed.Contains("CompanyName"))
                yield return Set(ContactSchema.CompanyName, new XElement(Ews.T + "CompanyName", _companyName));
            foreach (var key in PhoneNumbers.Changed)
                yield return Set(new PropertyDefinition("contacts:PhoneNumber", key.ToString()),
                    new XElement(Ews.T + "PhoneNumbers", PhoneNumberDictionary.EntryXml(PhoneNumbers.Entries[key])));
            foreach (var key in EmailAddresses.Changed)
                yield return Set(new PropertyDefinition("contacts:EmailAddress", key.ToString()),
                    new XElement(Ews.T + "EmailAddresses", new XElement(Ews.T + "Entry", new XAttribute("Key", key), EmailAddresses.Entries[key].EmailAddress?.Address)));
            foreach (var key in PhysicalAddresses.Changed)
            {
                var a = PhysicalAddresses.Entries[key];
                foreach (var part in new[] { ("Street", a.Street), ("City", a.City), ("State", a.State), ("CountryOrRegion", a.CountryOrRegion), ("PostalCode", a.PostalCode) })
                    yield return part.Item2 == null
                        ? new XElement(Ews.T + "DeleteItemField", new PropertyDefinition("contacts:PhysicalAddress:" + part.Item1, key.ToString()).ToPath())
                        : Set(new PropertyDefinition("contacts:PhysicalAddress:" + part.Item1, key.ToString()),
                            new XElement(Ews.T + "PhysicalAddresses", new XElement(Ews.T + "Entry", new XAttribute("Key", key), new XElement(Ews.T + part.Item1, part.Item2))));
            }
        }
    }
}
