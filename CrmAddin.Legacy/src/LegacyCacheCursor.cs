/*
 * Pages records out of the shim's cache, pulling up to MaxPageSize per MoveNext and calling
 * CacheStop once the cache runs out or a read throws.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Legacy
{
    public class LegacyCacheCursor : ICursor
    {
        private readonly Shim _shim;
        private readonly CursorParameters _parameters;
        private bool _cacheFinished = false;

        internal LegacyCacheCursor(Shim shim, CursorParameters parameters)
        {
            _shim = shim;
            _parameters = parameters;
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken ct)
        {
            List<CursorOperation> ops = new List<CursorOperation>();

            try
            {
                // A negative MaxPageSize means one record per page, and zero returns an empty
                // page; with 50 per page and 120 records, calls yield 50, 50 and 20, then empty
                // arrays.
                while (!_cacheFinished && !ct.IsCancellationRequested && ops.Count < (_parameters.MaxPageSize < 0 ? 1 : _parameters.MaxPageSize))
                {
                    CursorOperation op = _shim.CacheRecord();
                    if (op == null)
                    {
                        _cacheFinished = true;
                        _shim.CacheStop();
                        break;
                    }

                    ops.Add(op);
                }
            }
            catch
            {
                // Marks the cursor finished and stops the cache before rethrowing, so later calls
                // return empty pages.
                _cacheFinished = true;
                _shim.CacheStop();
                throw;
            }

            // All work happens synchronously; the task is already complete when returned.
            return Task.FromResult(ops.ToArray());
        }
    }
}
