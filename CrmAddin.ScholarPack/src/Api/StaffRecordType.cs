/*
 * Describes how ScholarPack staff records map to address book fields, in the same way as the
 * contact type but against the staff endpoint. Here phone numbers come from the fixed home_phone
 * and mobile_phone properties rather than from a dynamic array rule. The identifier is read from
 * staffid, and the base type receives false for canCreate.
 */
using System.Collections.Generic;

using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ScholarPack.Api
{
    internal class StaffRecordType : ScholarPackRecordType
    {
        internal static string SingularName => "Staff";

        internal static string PluralName => "Staff";

        /// <summary>
        /// Builds the identifier format from the base Id plus a slash and one {0} placeholder;
        /// staffid names the property that holds the identifier.
        /// </summary>
        protected override string IdFormat => base.Id + "/{0}";
        protected override string IdProperty => "staffid";
        /// <summary>
        /// Has no trailing slash, so ListAsync with page 1 and size 100 requests
        /// v1/staff?per_page=100&amp;page=1.
        /// </summary>
        public override string EntityApiEndPoint => "staff";

        /// <summary>
        /// home_phone feeds the standard Phone descriptor and mobile_phone feeds the inherited
        /// Mobile descriptor, so each staff record gives at most these two numbers.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>()
        {
            ["forename"] = AddressBookFieldDescriptor.FirstName,
            ["middle_names"] = MiddleName,
            ["surname"] = AddressBookFieldDescriptor.LastName,
            ["home_phone"] = AddressBookFieldDescriptor.Phone,
            ["mobile_phone"] = Mobile,
            ["street"] = AddressBookFieldDescriptor.Street,
            ["town"] = AddressBookFieldDescriptor.City,
            ["locality"] = AddressBookFieldDescriptor.State,
            ["county"] = AddressBookFieldDescriptor.County,
            ["country"] = AddressBookFieldDescriptor.Country,
            ["post_town"] = PostTown,
            ["postcode"] = AddressBookFieldDescriptor.PostalCode,
            ["email_address"] = AddressBookFieldDescriptor.Email,
        };

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>()
        {
            [AddressBookFieldDescriptor.FirstName] = "forename",
            [MiddleName] = "middle_names",
            [AddressBookFieldDescriptor.LastName] = "surname",
            [AddressBookFieldDescriptor.Phone] = "home_phone",
            [Mobile] = "mobile_phone",
            [AddressBookFieldDescriptor.Street] = "street",
            [AddressBookFieldDescriptor.City] = "town",
            [AddressBookFieldDescriptor.State] = "locality",
            [AddressBookFieldDescriptor.Country] = "county",
            [AddressBookFieldDescriptor.Country] = "country",
            [PostTown] = "post_town",
            [AddressBookFieldDescriptor.PostalCode] = "postcode",
            [AddressBookFieldDescriptor.Email] = "email",
        };

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
        {
            AddressBookFieldDescriptor.CompanyName,
        };

        /// <summary>
        /// SingularName and PluralName are both Staff, so the id and the display name match.
        /// </summary>
        public StaffRecordType(ICrmAddin addin)
            : base(addin, id: SingularName, name: PluralName, canCreate: false)
        {
        }
    }
}
