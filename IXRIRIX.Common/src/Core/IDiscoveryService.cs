using System.Threading.Tasks;
using IXRIRIX.Common.Branding;

namespace IXRIRIX.Common.Core
{
    // Resolves an access (product) code to its branding.
    public interface IDiscoveryService
    {
        Task<DiscoveryResult> PerformDiscovery(string productCode);
        Task<DiscoveryJsonBranding> FetchBranding(DiscoveryResult dr);
    }
}
