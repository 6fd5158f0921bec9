using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CrmAddin.Hubspot.Api;
using CrmAddin.Hubspot.Api.Entities;
using CrmAddin.Hubspot.Api.RelatedEntities;
using CrmAddin.Hubspot.Api.Types;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Hubspot
{
    [CrmAddinDescription(Author = "J. Doe", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanShowRecord = true, CanCreateActivity = true, CanShowActivity = true)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    public sealed class HubspotAddin : CrmAddinBase, ISearchFeature, ICursorFeature, IActivityActionFeature, IModifyFeature, IRelatedDataFeature, IDisposable
    {
        private const string AddinDescription = "HubSpot";

        // Company names by company id, filled as contacts that name only their associated company come in.
        private readonly ConcurrentDictionary<string, string> _companyNames = new ConcurrentDictionary<string, string>();
        private string _portalId;

        public HubspotAddin(string id) : base(id)
        {
        }

        public override string Description => AddinDescription;

        public bool SupportsDelta => true;

        internal HubspotSettings Settings { get; private set; }

        internal HubspotApiClient Client { get; private set; }

        internal HubspotRelatedEntity[] AllRelatedEntities { get; private set; }

        internal ContactEntity Contact { get; private set; }

        internal CompanyEntity Company { get; private set; }

        internal List<CustomObjectEntity> CustomObjects { get; } = new List<CustomObjectEntity>();

        private IEnumerable<HubspotEntity> Entities =>
            new HubspotEntity[] { Settings.Contacts ? Contact : null, Settings.Companies ? Company : null }.Where(e => e != null).Concat(CustomObjects);

        public override ICrmConfiguration CreateConfiguration() => new HubspotConfig(this);

        // Signs in with the private app token (or the old API key), reads the portal and the ticket pipelines, then sets up
        // contacts, companies and the enabled custom objects.
        public override async Task Load(IKeyValueStorage storage)
        {
            Settings = await HubspotSettings.LoadAsync(storage).ConfigureAwait(false);
            Client = HubspotApiClient.CreateApiClient(CreateLoggingHttpHandler, Settings.ApiKey.NullIfEmpty(), Settings.AccessToken.NullIfEmpty());
            _portalId = (string)(await Client.GetAccountDetailsAsync().ConfigureAwait(false))["portalId"];
            var pipelines = await Client.GetPipelinesForTicketsAsync().ConfigureAwait(false);
            AllRelatedEntities = new HubspotRelatedEntity[]
            {
                new RelatedCalls(this), new RelatedCompanies(this), new RelatedContacts(this), new RelatedDeals(this), new RelatedEmails(this),
                new RelatedMeetings(this), new RelatedNotes(this), new RelatedTasks(this), new RelatedTickets(this, pipelines),
            };
            Contact = new ContactEntity(this, Enumerable.Empty<Property>());
            Company = new CompanyEntity(this, Enumerable.Empty<Property>());
            CustomObjects.Clear();
            foreach (var customObject in Settings.CustomObjects?.Where(co => co.Enabled) ?? Enumerable.Empty<CustomObjectSettings>())
                CustomObjects.Add(new CustomObjectEntity(this, await Client.GetSchemaByFqnAsync(customObject.FullyQualifiedName).ConfigureAwait(false)));
            RecordTypes = Entities.Select(e => e.RecordType).ToArray();
        }

        public override Task Unload()
        {
            Dispose();
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            Client?.Dispose();
            Client = null;
        }

        private HubspotEntity EntityOf(AddinRecord record) =>
            Entities.First(e => e.RecordType.Id == ((AddressBookRecord)record).Type.Id);

        // Each entity takes what it finds off search.Count, so later entities only look for the rest.
        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            var records = new List<AddressBookRecord>();
            foreach (var entity in Entities)
            {
                if (searchParameters.Count <= 0)
                    break;
                records.AddRange(await entity.SearchAsync(searchParameters).ConfigureAwait(false));
            }
            await GetUnknownContactCompanyNames(records).ConfigureAwait(false);
            return records.ToArray();
        }

        // Contacts whose company property is empty get the name of their associated company.
        internal async Task GetUnknownContactCompanyNames(IEnumerable<AddressBookRecord> records)
        {
            var unnamed = records
                .Where(r => string.IsNullOrEmpty(r.CompanyName))
                .Select(r => (record: r, companyId: r.Fields.FirstOrDefault(f => f.Descriptor.Id == "associatedcompanyid")?.Value as string))
                .Where(r => !string.IsNullOrEmpty(r.companyId))
                .ToList();
            var unknown = unnamed.Select(r => r.companyId).Where(id => !_companyNames.ContainsKey(id)).Distinct().ToArray();
            for (int i = 0; i < unknown.Length; i += HubspotSettings.MaxRecordsPerBatch)
            {
                var body = new BatchReadBody { Properties = new[] { "name" }, Inputs = unknown.Skip(i).Take(HubspotSettings.MaxRecordsPerBatch).Select(id => new Input { Id = id }).ToArray() };
                foreach (var company in (await Client.BatchReadAsync("companies", body).ConfigureAwait(false)).Results)
                    _companyNames[(string)company["id"]] = (string)company["properties"]?["name"];
            }
            foreach (var (record, companyId) in unnamed)
                if (_companyNames.TryGetValue(companyId, out var name) && !string.IsNullOrEmpty(name))
                    record.CompanyName = name;
        }

        public ICursor GetCursor(CursorParameters p) => new HubspotCursor(this, p);

        private string GetUrl(AddinRecord record)
        {
            switch (record)
            {
                case AddressBookRecord abr:
                    var entity = EntityOf(abr);
                    return entity is CustomObjectEntity custom
                        ? $"https://app.hubspot.com/contacts/{_portalId}/record/{custom.ObjectTypeId}/{abr.Id}"
                        : $"https://app.hubspot.com/contacts/{_portalId}/{entity.AssociationName}/{abr.Id}";
                case EngagementRecord er:
                    var type = Entities.First(e => e.RecordType.Id == er.AssociatedRecordTypeId);
                    return $"https://app.hubspot.com/contacts/{_portalId}/{type.AssociationName}/{er.AssociatedRecordId}?engagement={er.EngagementId}";
                case RelatedDataRecord rdr:
                    var related = AllRelatedEntities.First(r => r.RecordType == rdr.Type);
                    return related is HubspotRelatedEngagement
                        ? $"https://app.hubspot.com/contacts/{_portalId}/{rdr.Id}"
                        : $"https://app.hubspot.com/contacts/{_portalId}/record/{related.ObjectTypeId}/{rdr.Id}";
            }
            return null;
        }

        public AddinAction[] GetActions(AddinRecord addinRecord)
        {
            if (addinRecord == null)
                return new AddinAction[0];
            var actions = new List<AddinAction> { new AddinAction(addinRecord, "ShowRecord", AddinActionKind.Default, GetUrl(addinRecord)) { DisplayText = "Show in HubSpot" } };
            if (addinRecord is AddressBookRecord)
            {
                actions.Add(new AddinAction(addinRecord, "CreatePhoneActivity", AddinActionKind.CallAction) { DisplayText = "Log call" });
                actions.Add(new AddinAction(addinRecord, "CreatePhoneActivityAndShow", AddinActionKind.CallAction) { DisplayText = "Log and show call" });
            }
            return actions.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            if (addinAction?.Action != "ShowRecord")
                throw new NotSupportedException($"Action not supported: {addinAction?.Action}");
            Platform.Current.OpenUrlInBrowser(addinAction.Url ?? GetUrl(addinAction.Record));
            return Task.CompletedTask;
        }

        // Creates a call engagement owned by the configured owner and associates it with the record.
        public async Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject activity)
        {
            var call = activity as CallActivityObject ?? throw new ArgumentException("Expected a call activity.", nameof(activity));
            var abr = addinAction?.Record as AddressBookRecord ?? throw new ArgumentException("Expected an address book record.", nameof(addinAction));
            var entity = EntityOf(abr);
            var outgoing = call.Direction == CallDirection.Outgoing;
            var properties = JObject.FromObject(new CallProperties
            {
                HsTimestamp = call.Start.ToUniversalTime(),
                HsCallTitle = call.Subject,
                HubspotOwnerId = Settings.OwnerId,
                HsCallBody = call.Description,
                HsCallDuration = ((long)call.Duration.TotalMilliseconds).ToString(),
                HsCallFromNumber = (outgoing ? call.Caller : call.Called)?.DisplayTel,
                HsCallToNumber = (outgoing ? call.Called : call.Caller)?.DisplayTel,
                HsCallStatus = "COMPLETED",
                HsCallDirection = outgoing ? "OUTBOUND" : "INBOUND",
                HsCallDisposition = call.Completed ? HubspotSettings.CallDispositionConnected : HubspotSettings.CallDispositionUnanswered,
            });
            var created = await Client.CreateObjectAsync("calls", properties).ConfigureAwait(false);
            var callId = (string)created["id"];
            await Client.AssociateCallToObjectAsync(callId, entity.ObjectName, abr.Id, entity.AssociationName).ConfigureAwait(false);
            var record = new EngagementRecord(this, callId, abr.Id, abr.Type.Id);
            if (addinAction.Action == "CreatePhoneActivityAndShow")
                Platform.Current.OpenUrlInBrowser(GetUrl(record));
            return record;
        }

        public AddressBookRecord CreateEmptyRecord(string typeId) =>
            Entities.First(e => e.RecordType.Id == typeId).GetAddressBookRecord(null);

        public Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (!string.IsNullOrEmpty(addressBookRecord.Id))
                throw new NotSupportedException("Updating records is not supported");
            return EntityOf(addressBookRecord).Insert(addressBookRecord);
        }

        public Task Delete(AddressBookRecord addressBookRecord) => throw new NotSupportedException("Deleting records is not supported");

        public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
        {
            var entity = EntityOf(record);
            var result = new List<AddinRecord>();
            foreach (var related in AllRelatedEntities.Where(r => relatedDataTypes.Contains(r.RecordType)))
            {
                if (result.Count >= offset + limit)
                    break;
                result.AddRange(await related.TwoStepReadAndFilterAsync(entity, record.Id, null, null, offset + limit - result.Count).ConfigureAwait(false));
            }
            return result.Skip(offset).Take(limit).ToArray();
        }

        // The contact with the address is found first; its related records are then read between the dates.
        public async Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes)
        {
            var contact = (await Contact.SearchAsync(new SearchParameters { EmailAddress = search.EmailAddress, Count = 1 }).ConfigureAwait(false)).FirstOrDefault();
            if (contact == null)
                return new AddinRecord[0];
            var result = new List<AddinRecord>();
            foreach (var related in AllRelatedEntities.Where(r => relatedDataTypes.Contains(r.RecordType)))
                result.AddRange(await related.SearchAsync(Contact, contact.Id, search.StartDate, search.EndDate, search.Offset + search.Count).ConfigureAwait(false));
            return result.Skip(search.Offset).Take(search.Count).ToArray();
        }
    }
}
