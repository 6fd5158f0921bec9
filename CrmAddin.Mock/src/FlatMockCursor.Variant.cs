/*
 * Pages through a fixed array of address book records and reports each one as an Add operation.
 * _cursor counts the records already handed out, so each MoveNext call resumes where the previous
 * one stopped. Once every record has been consumed, MoveNext returns null.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;


namespace CrmAddin.Mock
{
	//------------------------------------------------------------------------------
	public class FlatMockCursor : ICursor
	{
		private readonly CursorParameters _cursorParameters;
		private readonly AddressBookRecord[] _addressBookRecords;
		private int _cursor;

		//--------------------------------------------------------------------------
		public FlatMockCursor(CursorParameters cursorParameters, AddressBookRecord[] addressBookRecords)
		{
			_cursorParameters = cursorParameters;
			_addressBookRecords = addressBookRecords;
		}
		//--------------------------------------------------------------------------
		public Task<CursorOperation[]> MoveNext(CancellationToken ct)
		{
			// The end of the records is signalled by null, not by an empty array.
			if (_cursor >= _addressBookRecords.Length) return Task.FromResult((CursorOperation[])null);
			var ops = new List<CursorOperation>();
			// A negative MaxPageSize gives pages of one record. With five records and MaxPageSize
			// 2, the calls return 2, 2 and 1 records, then null.
			foreach (var record in _addressBookRecords.Skip(_cursor).Take(_cursorParameters.MaxPageSize < 0 ? 1 : _cursorParameters.MaxPageSize))
			{
				ops.Add(new CursorOperation(CursorOperationType.Add, record));
				_cursor++;
			}

			return Task.FromResult(ops.ToArray());
		}


	}
}
