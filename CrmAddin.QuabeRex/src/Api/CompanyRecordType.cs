/*
 * Base for company-style record types that create records carrying a company name. It fixes the
 * write map from address-book fields to API property names, and the base class reverses that map
 * to read records back. First name, last name and company name are required, and a sub-contact is
 * asked for.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.QuabeRex.Api
{
    internal abstract class CompanyRecordType : QuabeRexRecordType
    {
        /// <summary>
        /// Set to true here, while IndividualRecordType leaves it false.
        /// </summary>
        public override bool CreateSubContact => true;

        /// <summary>
        /// Both keys and values must stay unique, because QuabeRexRecordType reverses this
        /// dictionary with ToDictionary and a repeated property name would make that call throw.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
            new Dictionary<AddressBookFieldDescriptor, string>
            {
                { AddressBookFieldDescriptor.FirstName, "forename" },
                { AddressBookFieldDescriptor.LastName, "surname" },
                { AddressBookFieldDescriptor.CompanyName, "registered_name" },
                { AddressBookFieldDescriptor.Email, "email_address" },
                { AddressBookFieldDescriptor.Phone, "telephone_number" },
                { Phone2, "telephone_number_2" },
                { Mobile, "mobile_number" }
            };

        /// <summary>
        /// Fields that must be present for a company record; individuals leave out CompanyName.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = {
            AddressBookFieldDescriptor.FirstName,
            AddressBookFieldDescriptor.LastName,
            AddressBookFieldDescriptor.CompanyName
        };

        /// <summary>
        /// Passes every option through unchanged; concrete company types pick the id, name and
        /// creatability.
        /// </summary>
        protected CompanyRecordType(
            ICrmAddin addin,
            string id,
            string name,
            bool canCreate = default,
            bool canShowInEditMode = default,
            RelatedDataRecordType[] relatedDataRecordTypes = null,
            bool isResidential = default)
            : base(addin, id, name, canCreate, canShowInEditMode, relatedDataRecordTypes, isResidential)
        {
        }
    }
}
