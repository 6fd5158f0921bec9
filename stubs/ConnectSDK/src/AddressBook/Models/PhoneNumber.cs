// Stand-in for ConnectSDK.AddressBook.Models.V3.PhoneNumber (vendor ConnectSDK): a contact's phone number.

namespace ConnectSDK.AddressBook.Models.V3
{
    public class PhoneNumber
    {
        public string InternationalFormatNumber { get; set; }
    }
}
