using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;

namespace CrmAddin.NetSuite
{
    [CrmAddinDescription(Author = "JD", Description = AddinDescription)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = true)]
    public sealed class NetSuiteAddin : CrmAddinBase, ISearchFeature, IModifyFeature, IRelatedDataFeature
    {
        private const string AddinDescription = "NetSuite";
        private static readonly ConcurrentDictionary<string, ImageSet> CachedImages = new ConcurrentDictionary<string, ImageSet>();
        private readonly NetSuiteEntity[] _entities = { new CustomerEntity(), new ContactEntity(), new VendorEntity(), new PartnerEntity(), new EmployeeEntity() };
        private NetSuiteSettings _settings;
        private SuiteTalkClient _client;

        public NetSuiteAddin(string id) : base(id)
        {
        }

        public override string Description => AddinDescription;

        internal static ImageSet GetImage(string type)
            => CachedImages.GetOrAdd(type, key => ImageSet.FromResourcesOfCallingAssembly(AddinDescription + key) ?? ImageSet.FromResourcesOfCallingAssembly(nameof(NetSuiteAddin)));

        public override ICrmConfiguration CreateConfiguration() => new NetSuiteConfig(this);

        public override async Task Load(IKeyValueStorage storage)
        {
            _settings = await NetSuiteSettings.LoadAsync(storage).ConfigureAwait(false);
            if (string.IsNullOrEmpty(_settings.Account) || string.IsNullOrEmpty(_settings.ConsumerKey) || string.IsNullOrEmpty(_settings.TokenId))
                throw new InvalidOperationException("Please enter the NetSuite account ID, consumer key and token ID.");
            var customFields = _settings.CustomFields.Select(p => new NetSuiteField(p)).ToArray();
            foreach (var entity in _entities)
                entity.CustomFields = customFields;
            var related = RelatedData.GetRelatedRecordTypes(this);
            RecordTypes = _entities.Select(e => new AddressBookRecordType(this, e.SingularName, e.PluralName, canCreate: true,
                relatedDataRecordTypes: related.Where(r => e.SupportedRelatedRecordTypeIds.Contains(r.Id)).ToArray())).ToArray();
            _client = new SuiteTalkClient(HttpClientFactory.Default.CreateHttpClient(CreateLoggingHttpHandler),
                new TokenPassportHelper(_settings.Account, _settings.ConsumerKey, _settings.ConsumerSecret, _settings.TokenId, _settings.TokenSecret), _settings.Account);
            // A first search checks the account and the token before the add-in is used.
            await _client.Search(new SuiteTalk.CustomerSearch { basic = new SuiteTalk.CustomerSearchBasic { internalIdNumber = SuiteTalkClient.StringEqualsLong("0") } }).ConfigureAwait(false);
        }

        public override Task Unload()
        {
            _client?.Dispose();
            _client = null;
            return Task.CompletedTask;
        }

        private NetSuiteEntity GetEntity(string typeId) => _entities.First(e => e.SingularName == typeId);

        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            var records = new List<AddressBookRecord>();
            foreach (var entity in _entities)
            {
                var type = FindAddressBookRecordTypeById(entity.SingularName);
                foreach (var search in entity.GetSearches(searchParameters))
                {
                    foreach (var row in await _client.Search(search).ConfigureAwait(false))
                    {
                        var record = entity.GetNetSuiteRecord(row, searchParameters?.WithPictures == true);
                        if (!records.Any(r => r.Id == record.Id))
                            records.Add(new AddressBookRecord(type, record.Id, record.Fields));
                    }
                }
            }
            return records.Skip(searchParameters?.Offset ?? 0).Take(searchParameters?.Count > 0 ? searchParameters.Count : int.MaxValue).ToArray();
        }

        public AddressBookRecord CreateEmptyRecord(string typeId) => new AddressBookRecord(FindAddressBookRecordTypeById(typeId), null);

        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            var entity = GetEntity(addressBookRecord.Type.Id);
            string internalId = addressBookRecord.Id?.Substring(addressBookRecord.Id.IndexOf(':') + 1);
            var record = entity.GetSuiteTalkRecord(new NetSuiteRecord(entity, internalId, addressBookRecord.Fields), _settings.SubsidiaryId);
            internalId = await _client.Write(internalId == null ? "add" : "update", record).ConfigureAwait(false);
            return addressBookRecord.AssignId(entity.SingularName + ":" + internalId);
        }

        public Task Delete(AddressBookRecord addressBookRecord) => throw new NotSupportedException();

        public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
        {
            var abr = (AddressBookRecord)record;
            var entity = GetEntity(abr.Type.Id);
            string internalId = abr.Id.Substring(abr.Id.IndexOf(':') + 1);
            var result = new List<RelatedDataRecord>();
            foreach (var rt in relatedDataTypes.Where(t => entity.SupportedRelatedRecordTypeIds.Contains(t.Id)))
            {
                var search = RelatedData.GetRelatedSearchRecord(rt.Id, entity, internalId);
                if (search != null)
                    result.AddRange((await _client.Search(search).ConfigureAwait(false)).Select(row => RelatedData.GetRelatedRecord(rt, row)));
            }
            return result.Skip(offset).Take(limit).ToArray();
        }

        public Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes)
            => Task.FromResult(Array.Empty<AddinRecord>());
    }
}
