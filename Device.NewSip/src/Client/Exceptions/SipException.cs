using System;
using ValteRel;

namespace Device.NewSip.Client.Exceptions
{
    // An error result of the SIP engine.
    public class SipException : Exception
    {
        public SipException(ERROR_CODES code) : base("SIP engine error " + code)
        {
        }
    }
}
