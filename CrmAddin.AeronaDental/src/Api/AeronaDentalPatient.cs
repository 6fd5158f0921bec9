/*
 * Carries one patient as returned by the API, with property names matching its JSON fields, and
 * converts it into the CRM's address book record. The id is passed in separately because this type
 * has no id property.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.AeronaDental.Api
{
    public class AeronaDentalPatient
    {
        public string forename { get; set; }
        public string surname { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string address3 { get; set; }
        public string address4 { get; set; }
        public string code { get; set; }
        public string emailAddress { get; set; }
        public string mobileNumber { get; set; }
        public string homeNumber { get; set; }
        public string workNumber { get; set; }
        public string faxNumber { get; set; }

        internal AddressBookRecord ToAddressBookRecord(AeronaDentalPatientRecordType recordType, string id)
        {
            // Standard descriptors cover first and last name, postcode, email, phone and fax,
            // while the address lines and the mobile and work numbers use descriptors defined on
            // the patient record type. The home number maps to the generic Phone field.
            var record = new AddressBookRecord(recordType,
                id,
                new AddressBookField(AddressBookFieldDescriptor.FirstName, forename),
                new AddressBookField(AddressBookFieldDescriptor.LastName, surname),
                new AddressBookField(AeronaDentalPatientRecordType.Address1, address1),
                new AddressBookField(AeronaDentalPatientRecordType.Address2, address2),
                new AddressBookField(AeronaDentalPatientRecordType.Address3, address3),
                new AddressBookField(AeronaDentalPatientRecordType.Address4, address4),
                new AddressBookField(AddressBookFieldDescriptor.PostalCode, code),
                new AddressBookField(AddressBookFieldDescriptor.Email, emailAddress),
                new AddressBookField(AeronaDentalPatientRecordType.Mobile, mobileNumber),
                new AddressBookField(AddressBookFieldDescriptor.Phone, homeNumber),
                new AddressBookField(AeronaDentalPatientRecordType.Work, workNumber),
                new AddressBookField(AddressBookFieldDescriptor.Fax, faxNumber));
            return record;
        }
    }
}
