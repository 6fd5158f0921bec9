using System;
using IXRIRIX.Common.Localization;

namespace IXRIRIX.Common.Contacts
{
    /// <summary>
    /// Raw details from which Contact.Create builds an internal, external, URI or unknown contact.
    /// </summary>
    public class ContactInfo : ICloneable
    {
        public ContactInfo()
        {
        }

        public ContactInfo(string tel, string displayName = null, string foreignId = null)
        {
            Tel = tel;
            DisplayName = displayName;
            ForeignId = foreignId;
        }

        public string Tel { get; set; }
        public string DisplayName { get; set; }
        public string ForeignId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool ForceExternal { get; set; }
        public InternalContactInfo InternalInfo { get; set; }
        public ExternalContactInfo ExternalInfo { get; set; }

        public object Clone() => MemberwiseClone();

        public class InternalContactInfo
        {
            public string ImAddress { get; set; }
            public string Department { get; set; }
            public string JobTitle { get; set; }
            public string Mobile { get; set; }
            public InternalContactType Type { get; set; }
            public string Ddi { get; set; }
            public string Email { get; set; }
            public string GroupId { get; set; }
            public string Location { get; set; }
        }

        public class ExternalContactInfo
        {
            public Area FormattingArea { get; set; }
        }
    }
}
