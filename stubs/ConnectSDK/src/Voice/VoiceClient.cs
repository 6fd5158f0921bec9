// Stand-in for ConnectSDK.Voice.VoiceClient (vendor ConnectSDK): holds the calls client.
using ConnectSDK.Common;

namespace ConnectSDK.Voice
{
    public class VoiceClient
    {
        internal VoiceClient(ApiConnection connection)
        {
            CallsClient = new CallsClient(connection);
        }

        public CallsClient CallsClient { get; }
    }
}
