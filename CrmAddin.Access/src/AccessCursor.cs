/*
 * Pages rows out of an Access database and turns each into an added address-book record operation.
 * The first MoveNext opens a connection through the addin and builds a data adapter from the
 * configured query, with its filter placeholder replaced by the always-true 1=1; later calls reuse
 * both. Each call refills the one shared table with the next page, starting at the running offset,
 * then converts the rows one at a time. Dispose releases the connection, adapter and table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Access
{
    public class AccessCursor : ICursor
    {
        private readonly CursorParameters _parameters;
        private OleDbDataAdapter _data;
        private readonly DataTable _table;
        private readonly AccessAddin _addin;
        private int offset;
        private bool disposedValue;
        private OleDbConnection _c;

        public AccessCursor(CursorParameters p, AccessAddin addin)
        {
            _addin = addin ?? throw new ArgumentNullException(nameof(addin));
            _parameters = p ?? new CursorParameters();

            // A negative page size falls back to 1000; zero is kept, and DataAdapter.Fill treats a
            // zero maximum as no limit.
            if (0 > _parameters.MaxPageSize)
            {
                Logger.Trace($"Defaulting to 1000 operations per page");
                _parameters.MaxPageSize = 1000;
            }

            _table = new DataTable();
        }

        private void DataFillError(object sender, FillErrorEventArgs e)
        {
            // Continue lets Fill skip a row that fails to load instead of throwing, so a bad row
            // costs only that row and a log entry.
            e.Continue = true;
            Logger.Exception(e.Errors);
        }

        public async Task<CursorOperation[]> MoveNext(CancellationToken ct)
        {
            if (_data == null)
            {
                _c = await _addin.OpenConnection().ConfigureAwait(false);

                _data = new OleDbDataAdapter(_addin.Settings.Query?.Replace("###FILTER###", "1=1"), _c);
                _data.FillError += DataFillError;
            }

            _table.Rows.Clear();

            // Fill returns the number of rows added, so the offset moves one page per call: with a
            // page size of 1000, the first call reads rows 0 to 999 and leaves offset at 1000;
            // once no rows remain, the call returns an empty array.
            offset += _data.Fill(offset, _parameters.MaxPageSize, _table);

            var operations = new List<CursorOperation>(_table.Rows.Count);

            foreach (DataRow row in _table.Rows)
            {
                // Cancellation stops the conversion early and returns the operations built so far.
                if (ct.IsCancellationRequested) break;

                operations.Add(new CursorOperation(
                    CursorOperationType.Added,
                    await _addin.CreateAddressBookRecordAsync(row, true).ConfigureAwait(false)));
            }

            return operations.ToArray();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _c?.Dispose();
                    _data?.Dispose();
                    _table?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
