/*
 * Defines the four concrete contact kinds that Contact.Create chooses between. ExternalContact
 * wraps the number in a PhoneNumber from the default area provider and takes its dial string,
 * display number and fallback display name from it. The internal, unknown and URI kinds dial and
 * display Tel unchanged, and the internal kind also copies directory details.
 */
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Localization;

namespace IXRIRIX.Common.Contacts
{
    public class ExternalContact : Contact
    {
        public PhoneNumber Number { get; }

        internal ExternalContact(ContactInfo info)
            : base(info)
        {
            // A missing ExternalInfo passes a null formatting area to CreateNumber.
            Number = AreaProvider.Default.CreateNumber(info.Tel, info.ExternalInfo?.FormattingArea);
        }

        public override string DialString => Number.DialString;
        public override string DisplayTel => Number.DisplayTel;
        public override string DisplayName => base.DisplayName ?? Number.DisplayName;
    }

    public class InternalContact : Contact
    {
        public string Mobile { get; }

        public string JobTitle { get; }

        internal InternalContact(ContactInfo info)
            : base(info)
        {
            var inf = info.InternalInfo;
            // Without InternalInfo none of the directory details below is set, so each keeps its
            // default.
            if (inf == null) return;
            ImAddress = inf.ImAddress;
            Department = inf.Department;
            JobTitle = inf.JobTitle;
            Mobile = inf.Mobile;
            Type = inf.Type;
            Ddi = inf.Ddi;
            Email = inf.Email;
            GroupId = inf.GroupId;
            Location = inf.Location;
        }

        public override string DialString => Tel;
        public override string DisplayTel => Tel;
        public string ImAddress { get; }
        public string Department { get; }
        public InternalContactType Type { get; }
        public string Ddi { get; }
        public string Email { get; }
        public string GroupId { get; }
        public string Location { get; }
    }

    public class UnknownContact : Contact
    {
        internal UnknownContact(ContactInfo info)
            : base(info)
        {
        }

        public override string DialString => Tel;
        public override string DisplayTel => Tel;

        /// <summary>
        /// Falls back to an empty string rather than null, so callers always get a non-null name.
        /// </summary>
        public override string DisplayName => base.DisplayName ?? "";
    }

    public class UriContact : Contact
    {
        internal UriContact(ContactInfo info)
            : base(info)
        {
        }

        public override string DialString => Tel;
        public override string DisplayTel => Tel;
    }
}
