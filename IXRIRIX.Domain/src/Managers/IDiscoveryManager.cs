/*
 * Runs discovery for a product code and reports completion via IsDiscovered and Discovered.
 */
using System.Threading.Tasks;

namespace IXRIRIX.Domain.Managers
{
    public interface IDiscoveryManager
    {
        Task PerformDiscovery(string productCode);

        bool IsDiscovered { get; }

        event System.EventHandler Discovered;
    }
}
