using System.Collections.Generic;

namespace IXRIRIX.Common.Platform
{
    public interface INetworkCapability : ICapability
    {
        IEnumerable<NetworkInterface> EnumerateNetworkInterfaces();
    }
}
