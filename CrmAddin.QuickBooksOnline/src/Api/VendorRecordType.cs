/*
 * Defines the vendor record type: entity id and query table "Vendor", list results read from the
 * "Vendor" property, a contact name required, and "Vendors" as plural name.
 */
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.QuickBooksOnline.Api
{
    internal class VendorRecordType : QuickBooksOnlineRecordType
    {
        internal static string SingularName => "Vendor";
        internal static string PluralName => SingularName + "s";

        protected override string ListResponseDataProperty => "Vendor";

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[] { AddressBookFieldDescriptor.ContactName };

        public VendorRecordType(ICrmAddin addin) : base(addin, "Vendor", "Vendor", true)
        {
        }
    }
}
