/*
 * Holds an immutable postal address and formats it as one line, with street, town, country and
 * postal code joined by single spaces.
 */
namespace IXRIRIX.Common.Localization
{
    public class Address
    {
        public Address(string street, string town, Country country, string postalCode)
        {
            Street = street;
            Town = town;
            Country = country;
            PostalCode = postalCode;
        }

        public string Street { get; }
        public string Town { get; }
        public Country Country { get; }
        public string PostalCode { get; }

        public override string ToString()
        {
            // Null parts become empty text, which leaves doubled spaces in the output.
            return string.Format("{0} {1} {2} {3}", Street, Town, Country, PostalCode);
        }
    }
}
