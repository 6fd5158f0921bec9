/*
 * Declares a cursor whose cancellable MoveNext returns an array of operations.
 */
using System.Threading;
using System.Threading.Tasks;

namespace IXRIRIX.Common.CrmAddin {
    public interface ICursor {
        Task<CursorOperation[]> MoveNext(CancellationToken ct);
    }
}
