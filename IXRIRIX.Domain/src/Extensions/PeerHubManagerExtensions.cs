/*
 * Reports whether AvailableCaps contains WriteMyAvailability; a null AvailableCaps array makes
 * Enumerable.Contains throw.
 */
using System.Linq;
using IXRIRIX.Domain.Managers;

namespace IXRIRIX.Domain.Extensions
{
    public static class PeerHubManagerExtensions
    {
        public static bool HasAvailability(this IPeerHubManager peerHubManager)
        {
            return peerHubManager.AvailableCaps.Contains(Common.PeerFeatureCap.WriteMyAvailability);
        }
    }
}
