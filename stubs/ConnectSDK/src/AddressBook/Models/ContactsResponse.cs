// Stand-in for ConnectSDK.AddressBook.Models.V3.ContactsResponse (vendor ConnectSDK): a page of the directory.

namespace ConnectSDK.AddressBook.Models.V3
{
    public class ContactsResponse
    {
        public Contact[] Results { get; set; }
    }
}
