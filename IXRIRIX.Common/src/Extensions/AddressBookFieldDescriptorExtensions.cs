using IXRIRIX.Common.CrmAddin;

// Allow SDK users to take a base descriptor in a CRM Interface and rename it in one line of code
namespace IXRIRIX.Common.Extensions
{
    public static class AddressBookFieldDescriptorExtensions
    {
        /// <summary>
        /// Without an explicit id the new id is "name-baseId", which keeps it distinct from the
        /// base descriptor. A null ordinal keeps the base ordinal.
        /// </summary>
        public static AddressBookFieldDescriptor ButWithName(this AddressBookFieldDescriptor baseDescriptor, string newName = null, string id = null, int? ordinal = null) =>
            new AddressBookFieldDescriptor(id ?? (newName ?? baseDescriptor.Name) + "-" + baseDescriptor.Id, baseDescriptor.FieldType, baseDescriptor.WellKnownName, newName ?? baseDescriptor.Name, ordinal == null ? baseDescriptor.Ordinal : ordinal.Value);
    }
}
