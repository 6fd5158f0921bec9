// Stand-in for the EWS Managed API property schema (Microsoft.Exchange.WebServices.Data): the property definitions that
// CrmAddin.Exchange names, each knowing its EWS path (FieldURI, IndexedFieldURI or ExtendedFieldURI).
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum BasePropertySet { IdOnly, FirstClassProperties }
    public enum WellKnownFolderName { Contacts }
    public enum LogicalOperator { And, Or }
    public enum ConflictResolutionMode { NeverOverwrite, AutoResolve, AlwaysOverwrite }
    public enum DeleteMode { HardDelete, SoftDelete, MoveToDeletedItems }
    public enum DefaultExtendedPropertySet { Address }
    public enum MapiPropertyType { String, Binary }
    public enum PhoneNumberKey
    {
        AssistantPhone, BusinessFax, BusinessPhone, BusinessPhone2, Callback, CarPhone, CompanyMainPhone, HomeFax, HomePhone,
        HomePhone2, Isdn, MobilePhone, OtherFax, OtherTelephone, Pager, PrimaryPhone, RadioPhone, Telex, TtyTddPhone
    }
    public enum EmailAddressKey { EmailAddress1, EmailAddress2, EmailAddress3 }
    public enum PhysicalAddressKey { Business, Home, Other }

    public abstract class PropertyDefinitionBase
    {
        internal abstract XElement ToPath();
    }

    public class PropertyDefinition : PropertyDefinitionBase
    {
        internal readonly string Uri;
        internal readonly string Index;

        internal PropertyDefinition(string uri, string index = null)
        {
            Uri = uri;
            Index = index;
        }

        internal override XElement ToPath() => Index == null
            ? new XElement(Ews.T + "FieldURI", new XAttribute("FieldURI", Uri))
            : new XElement(Ews.T + "IndexedFieldURI", new XAttribute("FieldURI", Uri), new XAttribute("FieldIndex", Index));
    }

    public class ExtendedPropertyDefinition : PropertyDefinitionBase
    {
        internal readonly DefaultExtendedPropertySet? Set;
        internal readonly int Id;
        internal readonly MapiPropertyType Type;

        public ExtendedPropertyDefinition(DefaultExtendedPropertySet set, int id, MapiPropertyType type)
        {
            Set = set;
            Id = id;
            Type = type;
        }

        public ExtendedPropertyDefinition(int tag, MapiPropertyType type)
        {
            Id = tag;
            Type = type;
        }

        internal override XElement ToPath() => Set == null
            ? new XElement(Ews.T + "ExtendedFieldURI", new XAttribute("PropertyTag", "0x" + Id.ToString("x4")), new XAttribute("PropertyType", Type))
            : new XElement(Ews.T + "ExtendedFieldURI", new XAttribute("DistinguishedPropertySetId", Set), new XAttribute("PropertyId", Id), new XAttribute("PropertyType", Type));

        internal bool Matches(XElement uri) => ToPath().Attributes().All(a => (string)uri.Attribute(a.Name) == a.Value);

        public override bool Equals(object obj) => obj is ExtendedPropertyDefinition o && o.Set == Set && o.Id == Id;

        public override int GetHashCode() => Id;
    }

    public static class ItemSchema
    {
        public static readonly PropertyDefinition Id = new PropertyDefinition("item:ItemId");
        public static readonly PropertyDefinition ItemClass = new PropertyDefinition("item:ItemClass");
        public static readonly PropertyDefinition Body = new PropertyDefinition("item:Body");
        public static readonly PropertyDefinition TextBody = new PropertyDefinition("item:TextBody");
        public static readonly PropertyDefinition HasAttachments = new PropertyDefinition("item:HasAttachments");
        public static readonly PropertyDefinition Attachments = new PropertyDefinition("item:Attachments");
    }

    public static class ContactSchema
    {
        public static readonly PropertyDefinition GivenName = new PropertyDefinition("contacts:GivenName");
        public static readonly PropertyDefinition Surname = new PropertyDefinition("contacts:Surname");
        public static readonly PropertyDefinition CompanyName = new PropertyDefinition("contacts:CompanyName");
        public static readonly PropertyDefinition EmailAddress1 = new PropertyDefinition("contacts:EmailAddress", "EmailAddress1");
        public static readonly PropertyDefinition BusinessPhone = Phone(PhoneNumberKey.BusinessPhone);
        public static readonly PropertyDefinition BusinessPhone2 = Phone(PhoneNumberKey.BusinessPhone2);
        public static readonly PropertyDefinition Callback = Phone(PhoneNumberKey.Callback);
        public static readonly PropertyDefinition CarPhone = Phone(PhoneNumberKey.CarPhone);
        public static readonly PropertyDefinition CompanyMainPhone = Phone(PhoneNumberKey.CompanyMainPhone);
        public static readonly PropertyDefinition HomePhone = Phone(PhoneNumberKey.HomePhone);
        public static readonly PropertyDefinition HomePhone2 = Phone(PhoneNumberKey.HomePhone2);
        public static readonly PropertyDefinition MobilePhone = Phone(PhoneNumberKey.MobilePhone);
        public static readonly PropertyDefinition OtherFax = Phone(PhoneNumberKey.OtherFax);
        public static readonly PropertyDefinition OtherTelephone = Phone(PhoneNumberKey.OtherTelephone);
        public static readonly PropertyDefinition Pager = Phone(PhoneNumberKey.Pager);
        public static readonly PropertyDefinition BusinessFax = Phone(PhoneNumberKey.BusinessFax);
        public static readonly PropertyDefinition HomeFax = Phone(PhoneNumberKey.HomeFax);
        public static readonly PropertyDefinition PrimaryPhone = Phone(PhoneNumberKey.PrimaryPhone);
        public static readonly PropertyDefinition RadioPhone = Phone(PhoneNumberKey.RadioPhone);
        public static readonly PropertyDefinition TtyTddPhone = Phone(PhoneNumberKey.TtyTddPhone);
        public static readonly PropertyDefinition Isdn = Phone(PhoneNumberKey.Isdn);
        public static readonly PropertyDefinition Telex = Phone(PhoneNumberKey.Telex);

        private static PropertyDefinition Phone(PhoneNumberKey key) => new PropertyDefinition("contacts:PhoneNumber", key.ToString());
    }
}
