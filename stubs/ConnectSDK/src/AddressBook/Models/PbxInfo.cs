// Stand-in for ConnectSDK.AddressBook.Models.V3.PbxInfo (vendor ConnectSDK): a contact's extension.

namespace ConnectSDK.AddressBook.Models.V3
{
    public class PbxInfo
    {
        public string Extension { get; set; }
    }
}
