/*
 * Declares an extension point whose asynchronous Run takes a cancellation token.
 */
using System.Threading.Tasks;
using System.Threading;

namespace IXRIRIX.Common.Extensibility {
    public interface IExtensibility {
        Task Run(CancellationToken token);
    }
}
