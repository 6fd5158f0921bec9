/*
 * Pages through all rows of an adapter the addin creates for "Cache" and turns each row into an
 * added cursor operation. Each MoveNext reads one page into a reused table and moves _offset
 * forward. The first empty page disposes the adapter and table and asks the addin to close its
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Generic.GenericDB;

class GenericDBCursor : ICursor, IDisposable
{
    readonly CursorParameters _parameters;
    readonly DataTable _table;
    readonly GenericDBAddin _addin;
    DbDataAdapter _data;
    int _offset;

    public GenericDBCursor(GenericDBAddin addin, CursorParameters parameters)
    {
        _addin = addin;
        _parameters = parameters;

        // A negative page size falls back to the default of 100 rows.
        if (_parameters.MaxPageSize < 0)
            _parameters.MaxPageSize = GenericDBSettings.MaxPageSize;
        _table = new DataTable();
    }

    public async Task<CursorOperation[]> MoveNext(CancellationToken cancel)
    {
        if (_data == null)
        {
            // A null adapter with a nonzero offset means an earlier call already found the final
            // empty page, so the cursor stays exhausted.
            if (_offset == 0)
            {
                _data = await _addin.CreateAdapterAsync(new SearchParameters(), "Cache").ConfigureAwait(false);
            }
            else
            {
                return Array.Empty<CursorOperation>();
            }
        }

        _table.Rows.Clear();
        // Fill returns the number of rows it added. With a page size of 100, the first call reads
        // rows 0 to 99 and leaves _offset at 100.
        _offset += _data.Fill(_offset, _parameters.MaxPageSize, _table);
        
        var operation = new List<CursorOperation>(_table.Rows.Count);

        foreach (DataRow row in _table.Rows)
        {
            // A cancelled call still returns the operations built before the break.
            if (cancel.IsCancellationRequested)
                break;

            var record = _addin.CreateAbr(row, true);
            var cursorOperation = new CursorOperation(CursorOperationType.Added, record);
            operation.Add(cursorOperation);
        }

        // An empty page ends the run and releases the adapter, so later calls end at the
        // null-adapter check.
        if (operation.Count == 0)
        {
            _data.Dispose();
            _table.Dispose();
            _data = null;
            _addin.CloseConnectionIfNotStayingConnected();
        }

        return operation.ToArray();
    }

    public void Dispose()
    {
        _data?.Dispose();
        _table?.Dispose();
    }
}
