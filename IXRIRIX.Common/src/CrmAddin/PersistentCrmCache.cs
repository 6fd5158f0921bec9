/*
 * Saves each add-in's in-memory address book cache to key-value storage and loads it back. Save
 * takes a reader lock, copies every cached record into plain serializable DTOs, serializes and
 * compresses them, and writes the bytes under the add-in's key. Restore reverses these steps. It
 * decompresses and deserializes the bytes, rebuilds each record against the given add-in, and
 * writes the records into the cache under a writer lock. Erase removes both the in-memory cache
 * storage and the stored bytes. The private DTO classes copy records, fields and field descriptors
 * into flat types that can be serialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Storage;

namespace IXRIRIX.Common.CrmAddin
{
    public class PersistentCrmCache : DefaultCachePersistence
    {
        private readonly IKeyValueStorageFactory _keyValueStorageFactory;
        public PersistentCrmCache(IKeyValueStorageFactory keyValueStorageFactory)
        {
            _keyValueStorageFactory = keyValueStorageFactory;
        }

        public async Task Restore(ICrmAddin a)
        {           
            // A null or empty buffer means nothing was saved for this add-in, so the cache is left
            // untouched.
            var buffer = await GetStorage(a.Id).GetBytes(GetKeyName(a.Id));
            if (buffer == null || buffer.Length == 0)
                return; //nothing to restore

            var entries = buffer.Decompress().DeserializeBuffer<CacheDto>();
            if (entries?.Records != null)
            {
                // This call passes true, while Save calls it without the flag and handles a null
                // result.
                var cache = await GetCacheStorage(a.Id, true);

                using (await cache.RecordsLock.WriterLockAsync())
                {
                    // Assigning by index overwrites any record already held under the same Id. If
                    // the buffer has duplicate Ids, the last one wins.
                    entries.Records.ForEach(s =>
                    {
                        cache.Records[s.Id] = new CacheItem(s.ToAddressBookRecord(a),
                            s.TelephoneIndex);
                    });
                }
            }
        }

        public async Task Erase(string addinId)
        {
            try
            {
                // The finally block removes the stored bytes even if deleting the cache storage
                // throws. The exception still propagates after the key is removed.
                await DeleteStorage(addinId);
            }
            finally
            {
                await GetStorage(addinId)
                    .RemoveKey(GetKeyName(addinId));
            }
        }

        /// <summary>
        /// For example, add-in id "crm1" gives the key "crm1.cache", in the storage returned for
        /// that same id.
        /// </summary>
        private static string GetKeyName(string addinId) => $"{addinId}.cache";

        public async Task Save(string addinId)
        {
            var cache = await GetCacheStorage(addinId);
            if (cache == null)
                return; //cache not yet created, so nothing to save

            // The reader lock keeps the records from changing while they are copied into DTOs, and
            // the bytes are written before the lock is released.
            using (await cache.RecordsLock.ReaderLockAsync())
            {
                var cacheEntries = new CacheDto
                {
                    Records = cache.Records.Values.Select(s => AddressBookRecordDto.FromAddressbookRecord(s.Record, s.TelephonesIndex))
                        .ToArray()
                }.SerializeToBuffer();

                await GetStorage(addinId)
                    .SetBytes(GetKeyName(addinId), cacheEntries.Compress());
            }
        }

        private IKeyValueStorage GetStorage(string addinId) => _keyValueStorageFactory.GetCrmAddinStorage(addinId);

         [Serializable]
        private class AddressBookFieldDescriptorDto
        {           
            public string Id { get; set; }
            public FieldWellKnownName WellKnownName { get; set; }
            public int Ordinal { get; set; }
            public string Name { get; set; }
            public FieldType FieldType { get; set; }

            public static AddressBookFieldDescriptorDto FromDescriptor(AddressBookFieldDescriptor desc)
            {
                return new AddressBookFieldDescriptorDto
                {
                    Id = desc.Id,
                    FieldType = desc.FieldType,
                    Name = desc.Name,
                    Ordinal = desc.Ordinal,
                    WellKnownName = desc.WellKnownName,
                };
            }

            public AddressBookFieldDescriptor ToDescriptor()
            {
                return new AddressBookFieldDescriptor(Id, FieldType, WellKnownName, Name, Ordinal);
            }
        }

        [Serializable]
        private class AddressBookFieldDto
        {           
            
            public AddressBookFieldDto()
            {
                
            }

            public AddressBookFieldDto(AddressBookField field)
            {
                Value = field.Value;
                Decriptor = AddressBookFieldDescriptorDto.FromDescriptor(field.Descriptor);
            }

            public AddressBookFieldDescriptorDto Decriptor { get; set; }
            public object Value { get; set; }
        }

        [Serializable]
        private class AddressBookRecordDto
        {

            /// <summary>
            /// When telIndex is null, TelephoneIndex stays null. Otherwise the index is copied into
            /// a new array, so later changes to the source do not reach the DTO.
            /// </summary>
            public static AddressBookRecordDto FromAddressbookRecord(AddressBookRecord abr, IEnumerable<string> telIndex = null)
            {
                return new AddressBookRecordDto
                {
                    Id = abr.Id,
                    AddinId = abr.CrmAddin.Id,
                    TypeId = abr.Type.Id,
                    Fields = abr.Fields
                        .Select(s => new AddressBookFieldDto(s))
                        .ToList(),
                    TelephoneIndex = telIndex != null ? telIndex.ToArray() : null
                };
            }

            public string TypeId { get; set; }
            public string AddinId { get; set; }
            
            public string Id { get; set; }
            public string[] TelephoneIndex { get; set; }
            public List<AddressBookFieldDto> Fields { get; set; } = new List<AddressBookFieldDto>();

            /// <summary>
            /// The record type is looked up by TypeId on the add-in passed in, and each field is
            /// rebuilt from its stored descriptor and value.
            /// </summary>
            public AddressBookRecord ToAddressBookRecord(ICrmAddin addin)
            {
                return new AddressBookRecord(addin.FindAddressBookRecordTypeById(TypeId),
                    Id,
                    Fields.Select(s => new AddressBookField(s.Decriptor.ToDescriptor(), s.Value))
                    .ToArray());
            }
        }

        [Serializable]
        private class CacheDto
        {
            public AddressBookRecordDto[] Records { get; set; }
            /// <summary>
            /// Set to the local time when the DTO is built, which happens inside Save.
            /// </summary>
            public DateTime Updated { get; set; } = DateTime.Now;
        }
    }
}
