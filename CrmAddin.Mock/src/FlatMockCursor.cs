/*
 * Replays a fixed array of address book records as pages of Added operations. Each call advances a
 * private offset, and the method returns null once every record has been handed out.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Mock
{
    public class FlatMockCursor : ICursor
    {
        private readonly CursorParameters _cursorParameters;
        private readonly AddressBookRecord[] _addressBookRecords;

        private int _cursor = 0;

        public FlatMockCursor(CursorParameters cursorParameters, AddressBookRecord[] addressBookRecords)
        {
            _cursorParameters = cursorParameters;
            _addressBookRecords = addressBookRecords;
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken ct)
        {
            if (_cursor >= _addressBookRecords.Length)
                return Task.FromResult((CursorOperation[])null);

            // A negative MaxPageSize pages one record at a time. With 5 records and MaxPageSize 2,
            // successive calls return 2, 2 and 1 operations, then null. A MaxPageSize of 0 returns
            // an empty array without advancing.
            var batch = _addressBookRecords.Skip(_cursor).Take(_cursorParameters.MaxPageSize < 0 ? 1 : _cursorParameters.MaxPageSize);
            var @return = new System.Collections.Generic.List<CursorOperation>();
            foreach (var r in batch)
            {
                @return.Add(new CursorOperation(IXRIRIX.Common.CursorOperationType.Added, r));
                _cursor++;
            }

            return Task.FromResult(@return.ToArray());
        }
    }
}
