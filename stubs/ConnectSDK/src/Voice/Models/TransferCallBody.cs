// Stand-in for ConnectSDK.Voice.Models.V2.Calls.TransferCallBody (vendor ConnectSDK): a blind transfer target.

namespace ConnectSDK.Voice.Models.V2.Calls
{
    public class TransferCallBody
    {
        public TransferCallBody(string destination)
        {
            Destination = destination;
        }

        public string Destination { get; }
    }
}
