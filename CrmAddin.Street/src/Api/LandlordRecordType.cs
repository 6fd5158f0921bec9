/*
 * Describes landlord records, which can be searched. Names, title and postal address come from
 * fixed JSON paths. Telephone numbers and email addresses come from dynamic descriptor
 * definitions, because a landlord can hold any number of each.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Street.Api
{
    internal class LandlordRecordType : StreetRecordType
    {
        public override bool SupportsSearching => true;
        internal static string SingularName => "Landlord";
        internal static string PluralName => SingularName + "s";

        public override string EntityApiEndPoint => "landlords";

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
        /// Each definition pairs a JSONPath selector with an id expression and a value expression
        /// built on a base descriptor. The [*] selector matches every array element, so a landlord
        /// with three telephone numbers and one email address yields three phone matches and one
        /// email match.
        /// </summary>
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } =
            new List<DynamicDescriptorDefinition>
            {
                new DynamicDescriptorDefinition
                {
                    // The id template embeds an index, which keeps the descriptors of separate
                    // array elements distinct.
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
        /// "Landlord" is passed as the id and SingularName as the display name.
        /// </summary>
        public LandlordRecordType(ICrmAddin addin) : base(addin, "Landlord", SingularName)
        {
        }
    }
}
