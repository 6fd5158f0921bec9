// Stand-in for ConnectSDK.AddressBook.Models.V3.MessagingInfo (vendor ConnectSDK): a contact's chat address.

namespace ConnectSDK.AddressBook.Models.V3
{
    public class MessagingInfo
    {
        public string Jid { get; set; }
    }
}
