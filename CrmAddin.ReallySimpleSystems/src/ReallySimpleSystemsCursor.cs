using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ReallySimpleSystems
{
  /// <summary>
  /// Lists every record of the enabled entity types, one page per MoveNext, a type's last page being a short one.
  /// </summary>
  internal class ReallySimpleSystemsCursor : ICursor
  {
    private readonly ReallySimpleSystemsAddin _addin;
    private readonly Queue<CrmEntityType> _types;
    private readonly int _pageSize;
    private int _start;

    public ReallySimpleSystemsCursor(ReallySimpleSystemsAddin addin, CursorParameters parameters)
    {
      _addin = addin;
      _types = new Queue<CrmEntityType>(addin.EnabledEntityTypes);
      _pageSize = parameters.MaxPageSize > 0 ? parameters.MaxPageSize : 100;
    }

    public async Task<CursorOperation[]> MoveNext(CancellationToken ct)
    {
      while (_types.Count > 0 && !ct.IsCancellationRequested)
      {
        var type = _types.Peek();
        var entities = (await type.ListAsync(_addin, DateTime.MinValue, _start, _pageSize, ct).ConfigureAwait(false)).ToArray();
        _start += entities.Length;
        if (entities.Length < _pageSize)
        {
          _types.Dequeue();
          _start = 0;
        }
        if (entities.Length > 0)
          return entities.Select(e => new CursorOperation(CursorOperationType.Added, type.CreateAbrFromEntity(_addin, e))).ToArray();
      }
      return Array.Empty<CursorOperation>();
    }
  }
}
