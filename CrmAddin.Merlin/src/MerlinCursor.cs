/*
 * Turns the rows of a PostgreSQL select into address book records, one page per MoveNext call.
 * Each call fills the next page from the adapter and groups adjacent rows that share a "key" value
 * into one record. A record is only emitted once a different key or the end of the data is seen,
 * so the record being built carries over between pages. A page shorter than the page size ends the
 * cursor: the pending record is flushed, the adapter is released, and the connection is closed if
 * this cursor opened it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Common;
using Npgsql;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Merlin
{
    internal class MerlinCursor : ICursor, IDisposable
    {
        private readonly MerlinAddin _addin;
        private readonly CursorParameters _parameters;
        private readonly DataTable _table;
        /// <summary>
        /// These fields, together with _ident, hold the record still being built, so it is not lost
        /// when a page ends in the middle of a key.
        /// </summary>
        private readonly List<AddressBookField> _fields = new List<AddressBookField>();
        private readonly AddressBookRecordType _rt;
        private bool _disposed;
        private NpgsqlDataAdapter _data;
        /// <summary>
        /// This is the count of rows already read, and it is used as the start row of the next
        /// Fill.
        /// </summary>
        private int _offset;
        private string _ident;
        /// <summary>
        /// This is set once this cursor opened the connection, so only then does it close it.
        /// </summary>
        private bool _opened;

        public MerlinCursor(MerlinAddin addin, CursorParameters parameters, NpgsqlDataAdapter data)
        {
            _addin = addin;
            // Every record produced gets the add-in's first record type.
            _rt = _addin.RecordTypes.First();
            _parameters = parameters;
            // A page size of zero or less is defaulted, as Fill would otherwise read all rows at
            // once.
            if (0 >= _parameters.MaxPageSize)
            {
                Logger.Trace($"Defaulting to 1000 operations per page");
                _parameters.MaxPageSize = 1000;
            }
            _table = new DataTable();
            _data = data;
            MerlinAddin.TraceCommand(_data.SelectCommand);
        }

        private void DataFillError(object sender, FillErrorEventArgs e)
        {
            e.Continue = true;
            Logger.Exception(e.Errors);
        }

        public async Task<CursorOperation[]> MoveNext(CancellationToken ct = default)
        {
            if (_data == null)
            {
                return Array.Empty<CursorOperation>();
            }
            // The |= keeps the flag true once it is set, even when later calls find the connection
            // already open.
            _opened |= _addin.TryOpenConnection();
            if (!_data.SelectCommand.IsPrepared)
            {
                await _data.SelectCommand.PrepareAsync().ConfigureAwait(false);
            }
            Logger.Trace($"Getting {_parameters.MaxPageSize} records from offset {_offset}...");
            // Fill returns the number of rows it added: from offset 0 with a page size of 1000, a
            // full page moves _offset to 1000 for the next call.
            _offset += _data.Fill(_offset, _parameters.MaxPageSize, _table);

            var operations = new List<CursorOperation>();
            foreach (DataRow r in _table.Rows)
            {
                if (ct.IsCancellationRequested)
                {
                    break;
                }
                // Only the first row of each key supplies the fields; later rows with the same key
                // change nothing.
                var ident = Convert.ToString(r["key"]);
                if (ident != _ident)
                {
                    // On the very first row _ident is still empty, so nothing is emitted before
                    // the first record has been built.
                    if (!string.IsNullOrEmpty(_ident))
                    {
                        operations.Add(new CursorOperation(CursorOperationType.Added, new AddressBookRecord(_rt, _ident, _fields.ToArray())));
                    }
                    _fields.Clear();
                    _fields.AddRange(MerlinAddin.GetAbrFields(r));
                    _ident = ident;
                }
            }
            // A short page means the data is exhausted, for example 350 rows against a page size
            // of 1000. If the last page is exactly full, the next call reads zero rows and ends
            // here.
            if (_table.Rows.Count < _parameters.MaxPageSize)
            {
                if (!string.IsNullOrEmpty(_ident))
                {
                    operations.Add(new CursorOperation(CursorOperationType.Added, new AddressBookRecord(_rt, _ident, _fields.ToArray())));
                    _ident = null;
                }
                _data.Dispose();
                // With the adapter null, every later MoveNext call returns an empty array at once.
                _data = null;
                if (_opened)
                {
                    await _addin.TryCloseConnectionAsync().ConfigureAwait(false);
                }
            }
            // The table is cleared so the next Fill does not append to rows that were already
            // processed.
            _table.Rows.Clear();
            return operations.ToArray();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    _data?.Dispose();
                    _data = null;
                    _table?.Dispose();
                }
                _disposed = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
