/*
 * Reads the contacts and companies behind each record type the addin lists and hands them out in
 * pages, each record reported as an added operation. MoveNext pulls one record at a time from
 * CacheRecord. CacheRecord walks the record types in order, fetching the whole list for each type,
 * and keeps its place in fields between calls. A fetch failure is stored and stops the paging,
 * while a conversion failure only drops that record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Act.Framework.MutableEntities;
using Act.Shared.Collections;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Act
{
    public class ActCursor : ICursor
    {
        private readonly ActAddin _addin;
        private readonly CursorParameters _parameters;

        private MutableEntityList _cacheRecs;
        private readonly ActEntity[] _cacheEntities;
        private int _cacheEntityIndex;
        private int _cacheIndex;
        private ActEntity _cacheEntity;
        private Exception _error;

        public ActCursor(CursorParameters p, ActAddin addin)
        {
            _addin = addin ?? throw new ArgumentNullException(nameof(addin));

            _parameters = p ?? new CursorParameters();
            if (_parameters.MaxPageSize < 0)
            {
                // A negative size falls back to 1000. Zero is kept, and because the size check
                // runs after each add, it gives pages of one record.
                Logger.Trace($"Defaulting to 1000 operations per page", ".ctor");
                _parameters.MaxPageSize = 1000;
            }

            // This order decides which list is fetched next, and _cacheEntityIndex points at the
            // next type to load.
            _cacheEntities = _addin.RecordTypes.Cast<ActEntity>().ToArray();
            _cacheEntityIndex = 0;
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken ct)
        {
            var ops = new List<CursorOperation>();
            // Once _error is set, this loop never runs again, so every later call returns the
            // stored exception as a faulted task.
            while (!ct.IsCancellationRequested && _error == null)
            {
                AddressBookRecord rec;
                try
                {
                    rec = CacheRecord();
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex, nameof(CacheRecord));
                    _error = ex;
                    break;
                }
                // Null means every record type is exhausted, so a call that added nothing returns
                // an empty page.
                if (rec == null)
                    break;

                ops.Add(new CursorOperation(IXRIRIX.Common.CursorOperationType.Added, rec));
                if (ops.Count >= _parameters.MaxPageSize)
                    break;
            }

            // A failed fetch ends the sync as failed, once the records read before it are handed out.
            if (ops.Count == 0 && _error != null)
                return Task.FromException<CursorOperation[]>(_error);
            return Task.FromResult(ops.ToArray());
        }

        /// <summary>
        /// A failed fetch is thrown; a record that fails to convert is logged and skipped.
        /// </summary>
        public AddressBookRecord CacheRecord()
        {
            while (true)
            {
                // A used-up list clears the entity so that the inner loop loads the next type.
                if (_cacheRecs == null || _cacheRecs.Count <= _cacheIndex)
                    _cacheEntity = null;

                while (_cacheEntity == null)
                {
                    if (_cacheEntityIndex == _cacheEntities.Length)
                        return null;

                    _cacheEntity = _cacheEntities[_cacheEntityIndex++];
                    // Any type whose Id is not TBL_CONTACT loads companies.
                    if (_cacheEntity.Id == "TBL_CONTACT")
                        _cacheRecs = _addin.Act.Contacts.GetContacts(null);
                    else
                        _cacheRecs = _addin.Act.Companies.GetCompanies(null);
                    _cacheIndex = 0;

                    // An empty list leaves the entity null, so the loop moves straight on to the
                    // next type.
                    if (_cacheRecs.Count <= _cacheIndex)
                        _cacheEntity = null;
                }

                // The index moves past the record before conversion, so a record that throws is
                // not retried.
                var entity = _cacheRecs.GetMutableEntity(_cacheIndex++);
                try
                {
                    return _cacheEntity.GetRecord(entity);
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex, nameof(CacheRecord));
                }
            }
        }
    }
}
