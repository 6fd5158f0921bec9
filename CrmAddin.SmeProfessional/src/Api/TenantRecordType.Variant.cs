/*
 * Defines the tenant record type: lists come from the "tenant" endpoint and rows from the
 * "tenants" key. first_name and last_name map to and from the name descriptors and both are
 * required, while fetching and phone, email and address mapping come from SmeRecordType.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.SmeProfessional.Api
{
    internal class TenantRecordType : SmeRecordType
    {
        internal static string SingularName => "Tenant";

        /// <summary>
        /// Evaluates to "Tenants".
        /// </summary>
        internal static string PluralName => SingularName + "s";

        protected override string ListResponseDataProperty => "tenants";

        protected override string EntityApiEndPoint => "tenant";


        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>()
        {
            ["first_name"] = AddressBookFieldDescriptor.FirstName,
            ["last_name"] = AddressBookFieldDescriptor.LastName,
        };

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>()
        {
            [AddressBookFieldDescriptor.FirstName] = "first_name",
            [AddressBookFieldDescriptor.LastName] = "last_name",
        };

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[]
        {
            AddressBookFieldDescriptor.FirstName,
            AddressBookFieldDescriptor.LastName
        };

        /// <summary>
        /// Id and name are both "Tenant", and true is passed as canCreate.
        /// </summary>
        public TenantRecordType(ICrmAddin addin) : base(addin, SingularName, SingularName, true)
        {

        }
    }
}
