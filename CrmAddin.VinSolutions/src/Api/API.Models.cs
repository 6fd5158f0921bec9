/*
 * Plain data shapes for VinSolutions API records. A contact is a first, middle and last name plus
 * arrays of addresses, emails and phones, and each entry carries a nullable id and a free-form
 * type string.
 */
namespace CrmAddin.VinSolutions.Api
{
    public class ContactAddress
    {
        public int? AddressId { get; set; }
        public string AddressType { get; set; }
        public string StreetAddress { get; set; }
        public string StreetAddress2 { get; set; }
        public string City { get; set; }
        public string County { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
    }

    public class ContactPhone
    {
        public int? PhoneId { get; set; }
        public string PhoneType { get; set; }
        public string Number { get; set; }
        public string Extension { get; set; }
    }

    public class ContactEmail
    {
        public int? EmailId { get; set; }
        public string EmailAddress { get; set; }
        public string EmailType { get; set; }
    }

    /// <summary>
    /// The arrays start out null until assigned, so readers must check them before iterating.
    /// </summary>
    public class ContactInformation
    {
        public ContactAddress[] Addresses { get; set; }
        public ContactEmail[] Emails { get; set; }
        public ContactPhone[] Phones { get; set; }
        public string FirstName { get; set; }
        public string MiddleName{ get; set; }
        public string LastName { get; set; }
    }


    /// <summary>
    /// Declares no members, so an instance carries no data.
    /// </summary>
    public class LeadInformation
    {
        
    }
};
