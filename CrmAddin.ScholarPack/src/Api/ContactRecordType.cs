/*
 * Describes how ScholarPack contact records map to address book fields. PropertyToDescriptorMap
 * turns JSON property names into descriptors when reading, and DescriptorToPropertyMap turns
 * descriptors back into property names. Phone numbers come from a JSON array through a dynamic
 * descriptor rule rather than a fixed property. The type points at the students/contacts endpoint
 * and passes false for canCreate to the base type.
 */
using System.Collections.Generic;

using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ScholarPack.Api
{
    internal class ContactRecordType : ScholarPackRecordType
    {
        internal static string SingularName => "Contact";

        internal static string PluralName => "Contacts";

        /// <summary>
        /// Appends a slash and a single {0} placeholder to the base Id; IdProperty names urlId as
        /// the record property that holds the identifier.
        /// </summary>
        protected override string IdFormat => base.Id + "/{0}";
        protected override string IdProperty => "urlId";
        /// <summary>
        /// Keeps a trailing slash, so passing it to ScholarPackClient.ListAsync with page 1 and
        /// size 100 gives v1/students/contacts/?per_page=100&amp;page=1.
        /// </summary>
        public override string EntityApiEndPoint => "students/contacts/";

        /// <summary>
        /// "county" maps to County and "country" maps to Country, so each value in a record lands
        /// in its own field.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>()
        {
            ["forename"] = AddressBookFieldDescriptor.FirstName,
            ["middle_names"] = MiddleName,
            ["surname"] = AddressBookFieldDescriptor.LastName,
            ["street"] = AddressBookFieldDescriptor.Street,
            ["town"] = AddressBookFieldDescriptor.City,
            ["locality"] = AddressBookFieldDescriptor.State,
            ["county"] = AddressBookFieldDescriptor.County,
            ["country"] = AddressBookFieldDescriptor.Country,
            ["post_town"] = PostTown,
            ["postcode"] = AddressBookFieldDescriptor.PostalCode,
            ["email"] = AddressBookFieldDescriptor.Email,
            ["notes"] = AddressBookFieldDescriptor.Notes,
        };

        /// <summary>
        /// Reverse of PropertyToDescriptorMap, giving the ScholarPack property name for each
        /// descriptor; MiddleName and PostTown are inherited descriptors, not
        /// AddressBookFieldDescriptor members.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>()
        {
            [AddressBookFieldDescriptor.FirstName] = "forename",
            [MiddleName] = "middle_names",
            [AddressBookFieldDescriptor.LastName] = "surname",
            [AddressBookFieldDescriptor.Street] = "street",
            [AddressBookFieldDescriptor.City] = "town",
            [AddressBookFieldDescriptor.State] = "locality",
            [AddressBookFieldDescriptor.Country] = "county",
            [AddressBookFieldDescriptor.Country] = "country",
            [PostTown] = "post_town",
            [AddressBookFieldDescriptor.PostalCode] = "postcode",
            [AddressBookFieldDescriptor.Email] = "email",
        };

        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>()
        {
            new DynamicDescriptorDefinition()
            {
                // The JSONPath selector matches every element of the record's phone_numbers array,
                // and the expressions read each element's type and number, so one contact can
                // yield several descriptors built on Phone.
                AbfdIdExpression = "Phone_@(path:{type})",
                AbfValueExpression = "@(path:{number})",
                Selector = "$.phone_numbers[*]",
                BaseDescriptor = AddressBookFieldDescriptor.Phone,
            }
        };

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
        {
            AddressBookFieldDescriptor.CompanyName,
        };

        /// <summary>
        /// Passes Contact as both id and name, and false for canCreate.
        /// </summary>
        public ContactRecordType(ICrmAddin addin)
            : base(addin, id: SingularName, name: SingularName, canCreate: false)
        {
        }
    }
}
