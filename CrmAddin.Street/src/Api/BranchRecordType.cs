/*
 * Describes branch records: the endpoint they are listed from, that they are not searchable, and
 * how their JSON attributes map onto address book fields. The mapped fields include four address
 * lines, country, postcode, website and the branch description, which becomes notes.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Street.Api
{
    internal class BranchRecordType : StreetRecordType
    {
        public override bool SupportsSearching => false;
        internal static string SingularName => "Branch";
        internal static string PluralName => "Branches";
        
        public override string EntityApiEndPoint => "branches";

        /// <summary>
        /// Keys are JSON paths under BasePath. Branches use the telephone attribute, where
        /// companies use telephone_number. Address lines two to four map to Street2, Street3 and
        /// Street4 rather than to AddressBookFieldDescriptor members.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; }
            = new Dictionary<string, AddressBookFieldDescriptor>
            {
                  {BasePath + "name",          AddressBookFieldDescriptor.ContactName}
                , {BasePath + "telephone",     AddressBookFieldDescriptor.Phone      }
                , {BasePath + "email_address", AddressBookFieldDescriptor.Email      }
                , {BasePath + "address.line_1", AddressBookFieldDescriptor.Street}
                , {BasePath + "address.line_2", Street2}
                , {BasePath + "address.line_3", Street3}
                , {BasePath + "address.line_4",  Street4}
                , {BasePath + "address.country",    AddressBookFieldDescriptor.Country}
                , {BasePath + "address.postcode",   AddressBookFieldDescriptor.PostalCode}
                , {BasePath + "website", AddressBookFieldDescriptor.Website}
                , {BasePath + "about_branch_copy", AddressBookFieldDescriptor.Notes}
            };

        /// <summary>
        /// "Branch" is passed as the id and SingularName as the display name.
        /// </summary>
        public BranchRecordType(ICrmAddin addin) : base(addin, "Branch", SingularName)
        {
        }
    }
}
