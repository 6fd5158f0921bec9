/*
 * Stores CRM addin cache records in one database file per addin id under a per-user folder, plus a
 * sibling text file that holds the time of the last completed write in Unix milliseconds.
 * Initialize must be called with a username before any path is built. Databases are opened lazily,
 * kept in a dictionary, and reached through a per-addin async lock, so calls for one addin run one
 * at a time while different addins proceed independently. A sync cycle runs in order: Prepare
 * calls SetOld, UpdateItems applies the changes, and Complete stamps the time and, when asked,
 * calls RemoveOld.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin.Persistence.DataAccess;
using IXRIRIX.Common.CrmAddin.Persistence.DataAccess.Entities;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Utils;

namespace IXRIRIX.Common.CrmAddin.Persistence
{
    public class SqliteCrmCachePersistence : ICachePersisitence, IDisposable
    {
        private readonly string _root;
        
        /// <summary>
        /// Null until Initialize runs, and the path builders throw while it is null.
        /// </summary>
        private string _username;

        /// <summary>
        /// Open databases keyed by addin id; ExecuteOnDb adds an entry on first use, and only
        /// DeleteStorage removes one.
        /// </summary>
        private readonly ConcurrentDictionary<string, CacheDatabase> _databases =
            new ConcurrentDictionary<string, CacheDatabase>();

        /// <summary>
        /// Keyed by addin id, so waiting on one addin never blocks another.
        /// </summary>
        private readonly AsyncDuplicateLock _lock = new AsyncDuplicateLock();
        
        public SqliteCrmCachePersistence(string root)
        {
            _root = root;
        }

        public Task Initialize(string username)
        {
            this._username = username;
            return Task.CompletedTask;
        }

        public string GetFileNameForCrmAddinCache(string addinId)
        {
            _username.ThrowIfNull("Call Intialize first!");
            // For root "C:\data", user "bob" and addin "abc", this gives
            // C:\data\Users\<FixedProductCode>\bob\abc.cache.
            return Path.Combine(_root, "Users", UcEnvironment.FixedProductCode, _username, addinId+".cache");
        }
        public string GetFileNameForCrmAddinCacheWriteTime(string addinId)
        {
            _username.ThrowIfNull("Call Intialize first!");
            return Path.Combine(_root, "Users", UcEnvironment.FixedProductCode, _username, addinId+".cache.last");
        }

        public Task<DateTime?> GetLastCacheWriteTime(string addinId)
        {
            // A missing file, or text that is not a whole number, yields null rather than an
            // error.
            var timeStampText = FileUtils.ReadAllTextIfExists(GetFileNameForCrmAddinCacheWriteTime(addinId));
            if (long.TryParse(timeStampText, out var timeStamp))
            {
                return Task.FromResult((DateTime?) DateTimeUtils.DateTimeFromUnixTimestampMillis(timeStamp));
                
            }

            return Task.FromResult((DateTime?) null);
        }

        /// <summary>
        /// The lock is taken before GetOrAdd, so opening a database and running its callback never
        /// overlap for the same addin. Callers that need no result return true just to satisfy T.
        /// </summary>
        private async Task<T> ExecuteOnDb<T>(string addinId, Func<CacheDatabase, T> dbCallback)
        {
            using (await _lock.LockAsync(addinId))
            {
                var db = _databases.GetOrAdd(addinId, () => new CacheDatabase(GetFileNameForCrmAddinCache(addinId)));
                return dbCallback(db);
            }

        }

        public async Task DeleteStorage(string addinId)
        {
            using (await _lock.LockAsync(addinId))
            {
                // The open handle is disposed and dropped from the dictionary before its file is
                // deleted, so a later call reopens a fresh database.
                if(_databases.TryRemove(addinId, out var db))
                {
                    db.Dispose();
                }
                
                var file = GetFileNameForCrmAddinCache(addinId);
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
                
                var writeTimeFile = GetFileNameForCrmAddinCacheWriteTime(addinId);
                if (File.Exists(writeTimeFile))
                {
                    File.Delete(writeTimeFile);
                }
            }
        }

        public Task<int> GetRecordsCount(string addinId)
        {
            return ExecuteOnDb(addinId, db => db.GetRecordCount());
        }

        public async Task Complete(string addinId, bool removeOld)
        {
            // The timestamp is written before RemoveOld and outside the lock, so it is stored even
            // if the removal then throws.
            FileUtils.WriteAllText(GetFileNameForCrmAddinCacheWriteTime(addinId), DateTimeUtils.GetCurrentUnixTimestampMillis().ToString());
            
            if (removeOld)
            {
                await ExecuteOnDb(addinId, db =>
                {
                    db.RemoveOld();
                    return true;
                });
            }
        }

        public Task Prepare(string addinId)
        {
            return ExecuteOnDb(addinId, db =>
            {
                db.SetOld();
                return true;
            });
        }

        public Task<int> UpdateItems(string addinId, IEnumerable<KeyValuePair<CursorOperationType, CacheItem>> items)
        {
            return ExecuteOnDb(addinId, db =>
            {
                try
                {
                    // One transaction covers the whole batch. Any exception rolls it back and is
                    // rethrown, so no count is returned for a failed batch.
                    db.Connection.BeginTransaction();

                    foreach (var item in items)
                    {
                        // Added and Changed both upsert through Update. Any operation type other
                        // than these and Deleted clears the table mid-batch, so later items in the
                        // batch apply to an empty cache.
                        if (item.Key == CursorOperationType.Changed || item.Key == CursorOperationType.Added)
                        {
                            db.Update(CacheEntity.FromCacheItem(item.Value));
                        }
                        else if (item.Key == CursorOperationType.Deleted)
                        {
                            db.Delete(item.Value.Id);
                        }else
                        {
                            db.Clear();
                        }
                    }
                    db.Connection.Commit();
                }
                catch
                {
                    db.Connection.Rollback();
                    throw;
                }

                // Counted after commit, so the result reflects the applied batch.
                return db.GetRecordCount();
            });
        }

        public Task ClearItems(string addinId)
        {
            return ExecuteOnDb(addinId, db =>
            {
                db.Clear();
                return true;
            });
        }


        /// <summary>
        /// "0612345678" gives "78"; strings of two digits or fewer, including empty ones, are
        /// returned unchanged.
        /// </summary>
        private static string GetLastTwoDigits(Localization.PhoneNumber telephoneNumber)
        {
            var d = telephoneNumber.SearchDigits;
            if (d.Length > 2)
            {
                return d.Substring(d.Length-2, 2);
            }

            return d;
        }

        public Task<AddressBookRecord[]> Search(ICrmAddin addin, Core.SearchParameters sp)
        {

            return ExecuteOnDb(addin.Id, db =>
            {
                var entities = new List<CacheEntity>();
                
                // Only the first non-null criterion is used, in the order Id, telephone, email,
                // then names/places/others.
                if (sp.Id != null)
                {
                    //Recherche par Id
                    entities.Add(db.GetById(sp.Id));
                }
                else if(sp.TelephoneNumber != null)
                {
                    //Recherche par le numéro de téléphone
                    var lastDigits = GetLastTwoDigits(sp.TelephoneNumber);
                    // A coarse pre-filter on the last two digits only; the Search(sp) call below
                    // does the exact matching.
                    entities.AddRange(db.GetByLastTwoDigits(lastDigits));
                }
                else if (sp.EmailAddress != null)
                {
                    entities.AddRange(db.GetByEmail(sp.EmailAddress));
                }
                else
                {
                    entities.AddRange(db.GetByEtc(sp.Names, sp.Places, sp.Others));
                }

                // Entities that fail conversion leave r null and are dropped before the Search
                // extension filters by sp.
                return entities.Select(s=>
                    {
                        s.TryToAddressBookRecord(addin, out var r);
                        return r;
                    })
                    .Where(w => (w != null))
                    .Search(sp)
                    .ToArray();
            });

        }

        /// <summary>
        /// Disposes each database opened so far without taking the per-addin lock.
        /// </summary>
        public void Dispose()
        {
            foreach (var db in _databases.Values)
            {
                db.Dispose();
            }
        }
    }
}
