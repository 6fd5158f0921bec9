/*
 * Immutable address set once through the constructor, with each text part defaulting to empty and
 * the type to Unknown; ToString joins some parts with commas.
 */
namespace IXRIRIX.Common.Core
{
    public sealed class PreparedAddress
    {
        /// <summary>
        /// Every parameter is optional, so new PreparedAddress() gives an Unknown address with all
        /// seven text parts empty.
        /// </summary>
        public PreparedAddress(AddressType addressType = AddressType.Unknown, string building = "",
            string street = "", string locality = "", string city = "", string province = "", string country = "",
            string postalCode = "")
        {
            Type = addressType;
            Building = building;
            Street = street;
            Locality = locality;
            City = city;
            Province = province;
            Country = country;
            PostalCode = postalCode;
        }

        public AddressType Type { get; }

        public string Building { get; }

        public string Street { get; }

        public string Locality { get; }

        public string City { get; }

        public string Province { get; }

        public string Country { get; }

        public string PostalCode { get; }

        public static PreparedAddress ParseSingle(string text)
        {
            return new PreparedAddress(AddressType.Unknown, "", "", "", "", "", "", "");
        }

        /// <summary>
        /// Joins only Street, City, Country and PostalCode, leaving out Building, Locality and
        /// Province; empty parts keep their separators, so Street "Main St" alone gives "Main St, ,
        /// , ".
        /// </summary>
        public override string ToString()
        {
            return Street + ", " + City + ", " + Country + ", " + PostalCode;
        }

        /// <summary>
        /// Unknown is 0, so it is also the default(AddressType) value.
        /// </summary>
        public enum AddressType
        {
            //
            // Summary:
            //     A type of address that is not classified.
            Unknown = 0,
            //
            // Summary:
            //     A type of address that is a business address.
            Business = 1,
            //
            // Summary:
            //     A type of address that is a postal address.
            Postal = 2
        }
    }
}
