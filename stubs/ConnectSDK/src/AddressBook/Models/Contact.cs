// Stand-in for ConnectSDK.AddressBook.Models.V3.Contact (vendor ConnectSDK): a directory entry.

namespace ConnectSDK.AddressBook.Models.V3
{
    public class Contact
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public string Email { get; set; }
        public string Department { get; set; }
        public PbxInfo Pbx { get; set; }
        public MessagingInfo Messaging { get; set; }
        public PhoneNumber[] PhoneNumbers { get; set; }
    }
}
