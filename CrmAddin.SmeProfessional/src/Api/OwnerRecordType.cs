/*
 * Describes the owner record type for the base record type class: the owner endpoint, the JSON
 * list property, a two-way map between first_name/last_name and address-book name fields, and both
 * names as required.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.SmeProfessional.Api
{
    internal class OwnerRecordType : SmeRecordType
    {
        internal static string SingularName { get; } = "Owner";

        internal static string PluralName => SingularName + "s";

        protected override string ListResponseDataProperty { get; } = "owners";
        protected override string EntityApiEndPoint { get; } = "owner";

        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>()
        {
            { "first_name", AddressBookFieldDescriptor.FirstName       },
            { "last_name",  AddressBookFieldDescriptor.LastName        }            
        };
        /// <summary>
        /// Mirrors PropertyToDescriptorMap pair for pair, so the two maps have to be edited
        /// together.
        /// </summary>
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
        
        public OwnerRecordType(ICrmAddin addin) : base(addin, "Owner", "Owner", true)
        {
        }
    }
}
