// Stand-in for ConnectSDK.Voice.Exceptions.VoiceException (vendor ConnectSDK): the voice service refused a request.
using System;

namespace ConnectSDK.Voice.Exceptions
{
    public class VoiceException : Exception
    {
        public VoiceException(string message) : base(message)
        {
        }
    }
}
