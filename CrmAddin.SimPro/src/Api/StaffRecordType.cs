using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.SimPro.Api
{
    // All staff of the company (employees and contractors together) by name; read only.
    internal class StaffRecordType : SimProRecordType
    {
        internal static string SingularName => "Staff";
        internal static string PluralName => SingularName;

        public override string EntityApiEndPoint => "staff";

        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>()
        {
            { nameof(Property.Name), AddressBookFieldDescriptor.ContactName },
        };

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>();

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = { AddressBookFieldDescriptor.ContactName };

        public StaffRecordType(ICrmAddin addin) : base(addin, SingularName, SingularName, false)
        {
        }
    }
}
