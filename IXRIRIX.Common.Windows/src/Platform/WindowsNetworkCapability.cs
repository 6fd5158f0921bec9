using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using IXRIRIX.Common.Platform;

namespace IXRIRIX.Common.Windows.Platform
{
    // The machine's working network adapters with their first IPv4 address.
    public class WindowsNetworkCapability : INetworkCapability
    {
        public IEnumerable<NetworkInterface> EnumerateNetworkInterfaces() =>
            System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()
                .Where(w => w.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up)
                .Select(s => new NetworkInterface
                {
                    Id = s.Id,
                    Description = s.Description,
                    IpAddress = s.GetIPProperties().UnicastAddresses.FirstOrDefault(f => f.Address.AddressFamily == AddressFamily.InterNetwork)?.Address.ToString(),
                })
                .Where(w => w.IpAddress != null)
                .ToArray();
    }
}
