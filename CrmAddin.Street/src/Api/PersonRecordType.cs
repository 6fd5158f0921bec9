/*
 * Describes person records, which can be searched and allow phone activities to be created. The
 * field mapping and the dynamic phone and email definitions are identical to the landlord ones. A
 * change to one set usually has to be made to the other.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Street.Api
{
    internal class PersonRecordType : StreetRecordType
    {
        public override bool SupportsSearching => true;
        public override bool SupportsCreatePhoneActivity => true;
        internal static string SingularName => "Person";
        internal static string PluralName => "People";

        public override string EntityApiEndPoint => "people";

        /// <summary>
        /// Fixed single-valued attributes only: full name, title, first and last name, and the
        /// postal address. Address lines two to four use Street2, Street3 and Street4.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = 
            new Dictionary<string, AddressBookFieldDescriptor>
            {
                  {BasePath + "full_name",                 AddressBookFieldDescriptor.ContactName }
                , {BasePath + "title",                     AddressBookFieldDescriptor.Title       }
                , {BasePath + "first_name",                AddressBookFieldDescriptor.FirstName   }
                , {BasePath + "last_name",                 AddressBookFieldDescriptor.LastName    }
                , {BasePath + "address.line_1",            AddressBookFieldDescriptor.Street}
                , {BasePath + "address.line_2",            Street2}
                , {BasePath + "address.line_3",            Street3}
                , {BasePath + "address.line_4",            Street4}
                , {BasePath + "address.country",           AddressBookFieldDescriptor.Country}
                , {BasePath + "address.postcode",          AddressBookFieldDescriptor.PostalCode}

                // Telephones and Emails are dealt with as Dynamic descriptors
            };

        /// <summary>
        /// The [*] selectors match every element of telephone_numbers and email_addresses. Each
        /// match becomes its own field, with an index in its id, based on Phone or Email. Example:
        /// two phones give two phone matches with different indexes.
        /// </summary>
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } =
            new List<DynamicDescriptorDefinition>
            {
                new DynamicDescriptorDefinition
                {
                    AbfdIdExpression = "Phone_@(index)",
                    AbfValueExpression = "@(path:{value})",
                    Selector        = "$.attributes.telephone_numbers[*]",
                    BaseDescriptor  = AddressBookFieldDescriptor.Phone
                },

                new DynamicDescriptorDefinition
                {
                    AbfdIdExpression = "Email_@(index)",
                    AbfValueExpression = "@(path:{value})",
                    Selector        = "$.attributes.email_addresses[*]",
                    BaseDescriptor  = AddressBookFieldDescriptor.Email
                }
            };

        /// <summary>
        /// The id passed is "People", while SingularName is "Person" and PluralName is "People".
        /// </summary>
        public PersonRecordType(ICrmAddin addin) : base(addin, "People", SingularName)
        {
        }
    }
}
