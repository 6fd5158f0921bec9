/*
 * Holds the network interface chosen in preferences and resolves it to an IPv4 address.
 * FromPreferences returns null when no interface preference is stored.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Preferences;

namespace IXRIRIX.Common.Device
{
    public class NetworkInfo
    {
        public const string AutoDetect = "{00000000-0000-0000-0000-000000000000}";

        public static NetworkInfo FromPreferences()
        {
            var networkInterface = Preferences.Preferences.Default.GetStringOrDefault("Network.Interface");
            if (networkInterface == null)
                return null;
            return new NetworkInfo { Interface = networkInterface };
        }

        /// <summary>
        /// True when Interface holds the AutoDetect constant, which is also the starting value of a
        /// new instance.
        /// </summary>
        public bool IsAutoDetect => Interface.Equals(AutoDetect);

        public string GetIpAddressFromInterface()
        {
            // Finds the system interface whose Id equals the stored value and takes its first IPv4
            // unicast address. Returns null when there is no such interface or it has no IPv4
            // address.
            var ni = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(f => f.Id == this.Interface);
            if (ni == null)
                return null;
            var ip = ni.GetIPProperties().UnicastAddresses.FirstOrDefault(w => w.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
            return ip?.Address.ToString();
        }

        public string Interface { get; set; } = AutoDetect;
    }
}
