using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Bigin.Api;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Bigin
{
    // Lists every enabled module a page at a time, after a Reset.
    internal class BiginCursor : ICursor
    {
        private readonly BiginAddin _addin;
        private readonly Queue<BiginEntityType> _types;
        private readonly int _pageSize;
        private int _start;
        private bool _reset;

        public BiginCursor(BiginAddin addin, CursorParameters p)
        {
            _addin = addin;
            _types = new Queue<BiginEntityType>(addin.EntityTypes);
            _pageSize = p.MaxPageSize < 0 ? 200 : System.Math.Min(200, p.MaxPageSize);
        }

        public async Task<CursorOperation[]> MoveNext(CancellationToken ct)
        {
            if (!_reset)
            {
                _reset = true;
                return new[] { new CursorOperation(CursorOperationType.Reset) };
            }
            while (_types.Count > 0 && !ct.IsCancellationRequested)
            {
                var type = _types.Peek();
                var page = (await type.ListAsync(_addin, default, _start, _pageSize, ct).ConfigureAwait(false)).ToArray();
                _start += _pageSize;
                if (page.Length < _pageSize)
                {
                    _types.Dequeue();
                    _start = 0;
                }
                if (page.Length > 0)
                    return page.Select(e => new CursorOperation(CursorOperationType.Added, type.CreateAbrFromEntity(_addin, e))).ToArray();
            }
            return new CursorOperation[0];
        }
    }
}
