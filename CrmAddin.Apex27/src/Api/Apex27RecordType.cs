/*
 * Common base for the Apex27 record types: extra field descriptors, the ID format and the
 * capability flags. Each subtype supplies its endpoint and field maps.
 */
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Apex27.Api
{
    internal abstract class Apex27RecordType : CrmRecordType
    {
        /// <summary>
        /// Copies of the Phone and Street descriptors with distinct names, so one record can hold
        /// several phone numbers and address lines.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.ButWithName(nameof(Mobile));
        internal static readonly AddressBookFieldDescriptor WorkPhone = AddressBookFieldDescriptor.Phone.ButWithName(nameof(WorkPhone));
        internal static readonly AddressBookFieldDescriptor Street2 = AddressBookFieldDescriptor.Street.ButWithName(nameof(Street2));
        internal static readonly AddressBookFieldDescriptor Street3 = AddressBookFieldDescriptor.Street.ButWithName(nameof(Street3));
        internal static readonly AddressBookFieldDescriptor Street4 = AddressBookFieldDescriptor.Street.ButWithName(nameof(Street4));

        public Apex27RecordType(ICrmAddin addin, string id, string name, bool canCreate) : base(addin, id, name, canCreate)
        {
        }

        /// <summary>
        /// Gets the e.g. Contact or Branch api end point segment.
        /// </summary>
        public abstract string EntityApiEndPoint { get; }

        /// <summary>
        /// Produces IDs such as "Contact/123"; ContactRecordType.SearchAsync splits on '/' and
        /// takes the part after it.
        /// </summary>
        protected override string IdFormat => $"{Id}/{{0}}";

        public override bool SupportsShowRecord => true;
        public override bool SupportsShowRecordInEditMode => false;
        public override bool SupportsCreatePhoneActivity => true;
        public override bool SupportsCreatePhoneActivityAndShow => true;
        public override bool SupportsCreatePhoneActivityAndEdit => false;
        /// <summary>
        /// Each subtype declares this: Contact returns true and Branch returns false.
        /// </summary>
        public abstract bool SupportsDeltaCaching { get; }
    }
}
