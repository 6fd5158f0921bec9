/*
 * Lets a record type queue its changed and deleted records for caching, returning a token to
 * resume from.
 */
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ServiceTitan.Api
{
    internal interface IServiceTitanCacheable
    {
        Task<string> CacheAsync(string continuationToken, BlockingCollection<CursorOperation> operations, CancellationToken cancel);
    }
}
