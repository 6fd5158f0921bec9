/*
 * Extends the runnable extension point with adding and removing message handlers by name.
 */
using System.Threading.Tasks;

namespace IXRIRIX.Common.Extensibility.Pipes {

    public interface INamedPipesExtensibility : IExtensibility {
        Task AddHandler(string name, IPipesMessageHandler handler);
        Task RemoveHandler(string name);
    }
}
