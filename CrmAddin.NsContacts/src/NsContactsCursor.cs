/*
 * Pages the loaded subscriber's contacts out to the host. The first MoveNext reads all contacts
 * once and caches them. Each call then returns the next page as Changed operations and advances
 * _cursor, and returns null after the last page. An AsyncLock serializes the calls, so the read
 * happens once and _cursor stays consistent.
 */
using Device.VelnoRel.Client.DTO.Json;
using Nito.AsyncEx;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Services;

namespace CrmAddin.NsContacts
{
    internal class NsContactsCursor : ICursor
    {
        private readonly NsContactsAddin _parent;
        private readonly CursorParameters _cursorParameters;
        private int _cursor;

        private readonly AsyncLock _lock = new AsyncLock();
        private ContactDto[] _contacts = null;


        public NsContactsCursor(NsContactsAddin parent, CursorParameters cursorParameters)
        {
            _parent = parent;
            _cursorParameters = cursorParameters;
        }


        public async Task<CursorOperation[]> MoveNext(CancellationToken ct)
        {
            using (await _lock.LockAsync())
            {
                if (_contacts == null)
                {
                     _contacts = await _parent.CreateRestClient().ReadContacts(_parent.SubcriberUser, false);
                }

                var operations = new List<CursorOperation>();
                // Contacts without a ContactId are dropped, so paging counts only the kept ones.
                // For example, 5 kept contacts with MaxPageSize 2 give pages of 2, 2 and 1, then
                // null.
                var customIds = _contacts.ToEnumerableWithNullCheck().Where(w => w.ContactId != null).ToArray();
                if (_cursor >=customIds.Length )
                {
                    return null;
                }

                // A negative MaxPageSize means no limit.
                foreach (var contact in customIds.Skip(_cursor).Take(_cursorParameters.MaxPageSize < 0 ? int.MaxValue : _cursorParameters.MaxPageSize))
                {
                    operations.Add(new CursorOperation(CursorOperationType.Changed,contact.ToAddressBookRecord(_parent)));
                    _cursor++;
                }
                return operations.ToArray();
            }
        }
    }
}
