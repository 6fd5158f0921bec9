/*
 * Base for person-style record types that create records without a company name. It fixes the
 * write map and requires only first and last name, and it does not ask for a sub-contact.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.QuabeRex.Api
{
    internal abstract class IndividualRecordType : QuabeRexRecordType
    {
        public override bool CreateSubContact => false;

        /// <summary>
        /// No CompanyName entry, unlike CompanyRecordType; values must stay unique for the reversed
        /// read map.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
            new Dictionary<AddressBookFieldDescriptor, string>
            {
                { AddressBookFieldDescriptor.FirstName, "forename" },
                { AddressBookFieldDescriptor.LastName, "surname" },
                { AddressBookFieldDescriptor.Phone, "telephone_number" },
                { Phone2, "telephone_number_2" },
                { Mobile, "mobile_number" },
                { AddressBookFieldDescriptor.Email, "email_address" }
            };

        /// <summary>
        /// CompanyName is not required here.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = {
            AddressBookFieldDescriptor.FirstName,
            AddressBookFieldDescriptor.LastName
        };

        /// <summary>
        /// Passes every option through unchanged to QuabeRexRecordType.
        /// </summary>
        protected IndividualRecordType(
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
