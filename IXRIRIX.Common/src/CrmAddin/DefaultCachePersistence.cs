/*
 * Keeps per-addin caches of CRM records in memory, keyed first by addin id and then by record id.
 * An outer async reader/writer lock guards the map of addins, and each CacheStorage has its own
 * lock for its records, so different addins never block each other on record work. A full refresh
 * runs Prepare to mark every record old, then UpdateItems to apply the new records, then Complete
 * to stamp the write time and, when asked, drop the records still marked old.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nito.AsyncEx;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Common.CrmAddin
{
    public class DefaultCachePersistence : ICachePersisitence
    {
        private readonly AsyncReaderWriterLock _itemsLock = new AsyncReaderWriterLock();
        private readonly Dictionary<string, CacheStorage> _items = new Dictionary<string, CacheStorage>();

        protected class CacheStorage
        {
            public AsyncReaderWriterLock RecordsLock { get; } = new AsyncReaderWriterLock();
            public Dictionary<string, CacheItem> Records { get; } = new Dictionary<string, CacheItem>();
            /// <summary>
            /// Set when the storage is created, so GetLastCacheWriteTime reports the creation time
            /// until the first Complete.
            /// </summary>
            public DateTime LastWriteTimeUtc { get; set; } = DateTime.UtcNow;
        }

        /// <summary>
        /// Creating a storage needs the writer lock, while a plain lookup takes only the reader
        /// lock and returns null when the addin has no storage. The outer lock is released before
        /// the caller takes the records lock.
        /// </summary>
        protected async Task<CacheStorage> GetCacheStorage(string addinId, bool addIfDoesntExist = false)
        {
            if (addIfDoesntExist)
            {
                using (await _itemsLock.WriterLockAsync())
                    return _items.GetOrAdd(addinId, () => new CacheStorage());
            }
            else
            {
                using (await _itemsLock.ReaderLockAsync())
                {
                    _items.TryGetValue(addinId, out var value);
                    return value;
                }
            }
        }

        public async Task DeleteStorage(string addinId)
        {
            using (await _itemsLock.WriterLockAsync())
                _items.Remove(addinId);
        }

        public async Task<int> GetRecordsCount(string addinId)
        {
            var storage = await GetCacheStorage(addinId, false);
            // An addin without storage counts as zero records rather than an error.
            if (storage == null) return 0;

            using (await storage.RecordsLock.ReaderLockAsync())
                return storage.Records.Count;
        }

        public async Task Complete(string addinId, bool removeOld)
        {
            var storage = await GetCacheStorage(addinId, false);
            if (storage != null)
            {
                using (await storage.RecordsLock.WriterLockAsync())
                {
                    storage.LastWriteTimeUtc = DateTime.UtcNow;
                    if (removeOld)
                    {
                        // The keys are collected with ToArray first, because removing from a
                        // Dictionary while enumerating it throws.
                        var removeList = storage.Records.Where(s => s.Value.IsOld).Select(s => s.Key).ToArray();
                        foreach (var key in removeList)
                            storage.Records.Remove(key);
                    }
                }
            }
        }

        public async Task Prepare(string addinId)
        {
            var storage = await GetCacheStorage(addinId, true);
            using (await storage.RecordsLock.WriterLockAsync())
            {
                foreach (var i in storage.Records.Values)
                    i.IsOld = true;
            }
        }

        /// <summary>
        /// Operations apply in order under one writer lock, and the count afterwards is returned.
        /// For example, records {a, b} with [Deleted a, Added c] leaves {b, c} and returns 2. A
        /// Reset clears everything applied before it in the same batch.
        /// </summary>
        public async Task<int> UpdateItems(string addinId, IEnumerable<KeyValuePair<CursorOperationType, CacheItem>> items)
        {
            var storage = await GetCacheStorage(addinId, true);
            using (await storage.RecordsLock.WriterLockAsync())
            {
                foreach (var operation in items)
                {
                    switch (operation.Key)
                    {
                        case CursorOperationType.Added:
                        case CursorOperationType.Changed:
                            // Added and Changed both upsert by record id, so an Added for an
                            // existing id replaces that record.
                            storage.Records[operation.Value.Id] = operation.Value;
                            break;

                        case CursorOperationType.Deleted:
                            storage.Records.Remove(operation.Value.Id);
                            break;

                        case CursorOperationType.Reset:
                            storage.Records.Clear();
                            break;
                    }
                }
                return storage.Records.Count;
            }
        }

        public async Task ClearItems(string addinId)
        {
            // Creates an empty storage if the addin has none yet.
            var storage = await GetCacheStorage(addinId, true);
            using (await storage.RecordsLock.WriterLockAsync())
                storage.Records.Clear();
        }

        public async Task<AddressBookRecord[]> Search(ICrmAddin addin, SearchParameters searchParameters)
        {
            var storage = await GetCacheStorage(addin.Id, false);
            // Returns null, not an empty array, when the addin has no storage.
            if (storage == null) return null;

            using (await storage.RecordsLock.ReaderLockAsync())
                return storage.Records.Values.Search(searchParameters).Select(s => s.Record).ToArray();
        }

        public Task Initialize(string username)
        {
            return Task.CompletedTask;
        }

        public async Task<DateTime?> GetLastCacheWriteTime(string addinId)
        {
            var storage = await GetCacheStorage(addinId, false);
            if (storage == null) return null;

            using (await storage.RecordsLock.ReaderLockAsync())
                return storage.LastWriteTimeUtc;
        }
    }
}
