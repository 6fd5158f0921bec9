/*
 * Holds the patient search criteria and turns them into a URL query string for the search request.
 * Each criterion is stored as given, and only non-empty values are written out.
 */
namespace CrmAddin.AeronaDental.Api
{
    using IXRIRIX.Common.Extensions;
    using System.Web;

    internal class AeronaDentalSearchParams
    {
        internal AeronaDentalSearchParams(string phoneNumber, string emailAddress, string forename, string surname, string address1, string address2, string address3, string address4, string postcode)
        {
            PhoneNumber = phoneNumber;
            EmailAddress = emailAddress;
            Forename = forename;
            Surname = surname;
            Address1 = address1;
            Address2 = address2;
            Address3 = address3;
            Address4 = address4;
            Postcode = postcode;
        }

        internal string PhoneNumber { get; set; }
        internal string EmailAddress { get; set; }
        internal string Forename { get; set; }
        internal string Surname { get; set; }
        internal string Address1 { get; set; }
        internal string Address2 { get; set; }
        internal string Address3 { get; set; }
        internal string Address4 { get; set; }
        internal string Postcode { get; set; }

        public override string ToString()
        {
            // An empty parse returns a collection whose ToString URL-encodes keys and values and
            // joins them with "&", which a plain NameValueCollection would not do.
            var nvc = HttpUtility.ParseQueryString("");

            // Null or empty values are left out entirely rather than sent as empty parameters. For
            // example, phone "%1%2%3%" with surname "Smith" gives
            // "phoneNumber=%251%252%253%25&surname=Smith", and when every value is empty the
            // result is an empty string.
            if (!string.IsNullOrEmpty(PhoneNumber)) nvc["phoneNumber"] = PhoneNumber;
            if (!string.IsNullOrEmpty(EmailAddress)) nvc["emailAddress"] = EmailAddress;
            if (!string.IsNullOrEmpty(Forename)) nvc["forename"] = Forename;
            if (!string.IsNullOrEmpty(Surname)) nvc["surname"] = Surname;
            if (!string.IsNullOrEmpty(Address1)) nvc["address1"] = Address1;
            if (!string.IsNullOrEmpty(Address2)) nvc["address2"] = Address2;
            if (!string.IsNullOrEmpty(Address3)) nvc["address3"] = Address3;
            if (!string.IsNullOrEmpty(Address4)) nvc["address4"] = Address4;
            if (!string.IsNullOrEmpty(Postcode)) nvc["postcode"] = Postcode;

            return nvc.ToString();
        }

        /// <summary>
        /// Copies every field into a new instance, so setting a property on the clone leaves the
        /// original unchanged.
        /// </summary>
        internal AeronaDentalSearchParams Clone() => new AeronaDentalSearchParams(PhoneNumber, EmailAddress, Forename, Surname, Address1, Address2, Address3, Address4, Postcode);
    }
}
