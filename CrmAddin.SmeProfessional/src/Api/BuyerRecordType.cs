/*
 * Describes the buyer record type for the base record type class: the API endpoint, the JSON
 * property that holds a list page, a two-way map between the first_name/last_name properties and
 * address-book name fields, and which fields are required.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.SmeProfessional.Api
{
    internal class BuyerRecordType : SmeRecordType
    {
        internal static string SingularName { get; } = "Buyer";

        /// <summary>
        /// Yields "Buyers", the name that settings store and that SmeProfessionalAddin.Load
        /// compares case-insensitively, so changing SingularName changes which saved selections are
        /// recognized.
        /// </summary>
        internal static string PluralName => SingularName + "s";

        protected override string ListResponseDataProperty { get; } = "buyers";
        protected override string EntityApiEndPoint { get; } = "buyer";

        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>()
        {
            { "first_name", AddressBookFieldDescriptor.FirstName       },
            { "last_name",  AddressBookFieldDescriptor.LastName        }            
        };
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>()
        {
            { AddressBookFieldDescriptor.FirstName, "first_name"  },
            { AddressBookFieldDescriptor.LastName,  "last_name"   }
        };
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new AddressBookFieldDescriptor[]
        {
            AddressBookFieldDescriptor.FirstName, 
            AddressBookFieldDescriptor.LastName
        };

        public BuyerRecordType(ICrmAddin addin) : base(addin, "Buyer", "Buyer", true)
        {
        }
    }
}
