using System;
using System.Threading.Tasks;

namespace IXRIRIX.Common.Platform
{
    // Native phone dialer and the call requests the OS hands to the client (tel: links).
    public interface ITelephonyCapability : ICapability
    {
        event EventHandler LastCallRequestChanged;

        bool HasLastCallRequest { get; }

        CallRequest TakeLastCallRequest();

        Task MakeCall(string tel);
    }
}
