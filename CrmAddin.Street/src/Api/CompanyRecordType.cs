/*
 * Describes company records: their endpoint, that they are not searchable, and how name, phone,
 * email and the postal address in their JSON attributes map onto address book fields.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Street.Api
{
    internal class CompanyRecordType : StreetRecordType
    {
        public override bool SupportsSearching => false;
        internal static string SingularName => "Company";
        internal static string PluralName => "Companies";

        public override string EntityApiEndPoint => "companies";

        /// <summary>
        /// The keys are read-side JSON paths only. Unlike branches, the phone comes from
        /// telephone_number, and there is no website or notes mapping.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = 
            new Dictionary<string, AddressBookFieldDescriptor>
            {
                  {BasePath + "name",             AddressBookFieldDescriptor.ContactName}
                , {BasePath + "telephone_number", AddressBookFieldDescriptor.Phone    }
                , {BasePath + "email_address",    AddressBookFieldDescriptor.Email    }
                , {BasePath + "address.line_1",    AddressBookFieldDescriptor.Street}
                , {BasePath + "address.line_2",    Street2}
                , {BasePath + "address.line_3",    Street3}
                , {BasePath + "address.line_4",    Street4}
                , {BasePath + "address.country",   AddressBookFieldDescriptor.Country}
                , {BasePath + "address.postcode",  AddressBookFieldDescriptor.PostalCode}
            };


        public CompanyRecordType(ICrmAddin addin) : base(addin, "Company", SingularName)
        {
        }
    }
}
