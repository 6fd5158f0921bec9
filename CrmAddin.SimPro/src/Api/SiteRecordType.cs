using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.SimPro.Api
{
    // Job sites of the company, shown as places in the address book; read only.
    internal class SiteRecordType : SimProRecordType
    {
        internal static string SingularName => "Site";
        internal static string PluralName => $"{SingularName}s";

        public override string EntityApiEndPoint => "sites";

        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>()
        {
            { nameof(Property.Name), AddressBookFieldDescriptor.CompanyName },
            { $"{nameof(Property.Address)}.{nameof(Property.Address)}", AddressBookFieldDescriptor.Street },
            { $"{nameof(Property.Address)}.{nameof(Property.City)}", AddressBookFieldDescriptor.City },
            { $"{nameof(Property.Address)}.{nameof(Property.State)}", AddressBookFieldDescriptor.State },
            { $"{nameof(Property.Address)}.{nameof(Property.PostalCode)}", AddressBookFieldDescriptor.PostalCode },
            { $"{nameof(Property.Address)}.{nameof(Property.Country)}", AddressBookFieldDescriptor.Country },
        };

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>();

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = { AddressBookFieldDescriptor.CompanyName };

        public SiteRecordType(ICrmAddin addin) : base(addin, SingularName, SingularName, false)
        {
        }
    }
}
