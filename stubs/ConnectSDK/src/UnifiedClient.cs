// Stand-in for ConnectSDK.UnifiedClient (vendor ConnectSDK): the address book and voice clients of one signed-in account.
using ConnectSDK.AddressBook;
using ConnectSDK.Common;
using ConnectSDK.Voice;

namespace ConnectSDK
{
    public class UnifiedClient
    {
        public UnifiedClient(IAuthorizationTokenProvider tokenProvider)
        {
            var connection = new ApiConnection(tokenProvider);
            AddressBookClient = new AddressBookClient(connection);
            VoiceClient = new VoiceClient(connection);
        }

        public AddressBookClient AddressBookClient { get; }

        public VoiceClient VoiceClient { get; }
    }
}
