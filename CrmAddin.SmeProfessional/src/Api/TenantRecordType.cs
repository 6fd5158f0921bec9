/*
 * Describes the tenant record type for the base record type class: the tenant endpoint, the
 * "tenants" JSON list property, a two-way map between first_name/last_name and address-book name
 * fields, and both names as required.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.SmeProfessional.Api
{
    internal class TenantRecordType : SmeRecordType
    {
        internal static string SingularName { get; } = "Tenant";

        /// <summary>
        /// Yields "Tenants", the entry in SupportedRecordTypeNames that Load matches
        /// case-insensitively to build this type.
        /// </summary>
        internal static string PluralName => SingularName + "s";
        
        protected override string ListResponseDataProperty { get; } = "tenants";
        protected override string EntityApiEndPoint        { get; } = "tenant";

        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>()
        {
            { "first_name", AddressBookFieldDescriptor.FirstName       },
            { "last_name",  AddressBookFieldDescriptor.LastName        }            
        };
        /// <summary>
        /// Mirrors PropertyToDescriptorMap pair for pair, so any added field needs an entry in both
        /// maps.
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

        public TenantRecordType(ICrmAddin addin) : base(addin, "Tenant", "Tenant", true)
        {
        }
    }
}
