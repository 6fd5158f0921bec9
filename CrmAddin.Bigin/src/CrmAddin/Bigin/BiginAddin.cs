using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CrmAddin.Bigin.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Bigin
{
    [CrmAddinDescription(Author = "J. Doe", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanShowRecord = false, CanCreateActivity = true, CanShowActivity = false)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    public sealed class BiginAddin : CrmAddinBase, ISearchFeature, ICursorFeature, IActivityActionFeature, IModifyFeature, IRelatedDataFeature, IDisposable
    {
        private const string AddinDescription = "Bigin";

        private static readonly ConcurrentDictionary<string, ImageSet> Images = new ConcurrentDictionary<string, ImageSet>();

        // The modules offered on the settings page.
        internal static readonly BiginEntityType[] SupportedModules = { new BiginContactEntityType(), new BiginCompanyEntityType() };

        private OAuthClient _oauth;

        public BiginAddin(string id) : base(id)
        {
        }

        public override string Description => AddinDescription;

        public bool SupportsDelta => false;

        internal BiginSettings Settings { get; private set; }

        internal Client ApiClient { get; private set; }

        internal BiginEntityType[] EntityTypes { get; private set; } = new BiginEntityType[0];

        internal static ImageSet GetImage(string name) =>
            Images.GetOrAdd(name, key =>
            {
                var set = ImageSet.FromResourcesOfCallingAssembly("Bigin" + key);
                return set?.Images?.Any() == true ? set : ImageSet.FromResourcesOfCallingAssembly(nameof(BiginAddin));
            });

        public override ICrmConfiguration CreateConfiguration() => new BiginConfig(this);

        // Uses the tokens of the sign-in made on the settings page (refreshing them as needed, and saving the new ones),
        // then reads the e-mail and phone fields of each enabled module.
        public override async Task Load(IKeyValueStorage storage)
        {
            Settings = await BiginSettings.LoadAsync(storage).ConfigureAwait(false);
            if (string.IsNullOrEmpty(Settings.Tokens))
                throw new UserFriendlyException("Bigin is not authorized: sign in on the settings page.");
            var tokens = new OAuthResult(null, JObject.Parse(Settings.Tokens), null);
            var accounts = await OAuth.GetAccountServerAsync(Settings.Location).ConfigureAwait(false);
            _oauth = OAuth.CreateOAuthClient(this, accounts, Settings.ClientId.OrDefaultIfNullOrEmpty(OAuth.DefaultClientId), Settings.ClientSecret.OrDefaultIfNullOrEmpty(OAuth.DefaultClientSecret), tokens);
            _oauth.TokensChanged += async (sender, e) =>
            {
                Settings.Tokens = _oauth.Tokens.Json.ToString();
                await Settings.Save().ConfigureAwait(false);
            };
            ApiClient = new Client(HttpClientFactory.Default.CreateHttpClient(h => new AuthorizingHandler(CreateLoggingHttpHandler(h), _oauth.RetryRequired, _oauth.GetAccessTokenAsync, "Bearer")),
                (string)tokens.Json["api_domain"] ?? "https://www.zohoapis.com");
            var user = await ApiClient.GetCurrentUserAsync().ConfigureAwait(false);
            Logger.Info($"Signed in to Bigin as {user?.FullName}");

            // Older settings named the contacts module "Clients".
            var enabled = Settings.EnabledEntityTypeNames.Select(n => n == "Clients" ? "Contacts" : n).ToArray();
            EntityTypes = new BiginEntityType[] { new BiginContactEntityType(), new BiginCompanyEntityType() }.Where(t => enabled.Contains(t.PluralName)).ToArray();
            foreach (var type in EntityTypes)
            {
                var fields = await ApiClient.GetFieldsAsync(type.ApiResource).ConfigureAwait(false);
                type.EmailFields = fields.Where(f => f.DataType == "email").ToArray();
                type.PhoneFields = fields.Where(f => f.DataType == "phone").ToArray();
            }
            RecordTypes = EntityTypes.Select(t => new AddressBookRecordType(this, t.ApiResource, t.SingularName, t.SupportsCreate, false, new RelatedDataRecordType[]
            {
                new BiginRelatedNotesRecordType(this), new BiginRelatedCallsRecordType(this, "Calls", "Call"), new BiginRelatedTasksRecordType(this, "Tasks", "Task"),
                new BiginRelatedEventsRecordType(this, "Events", "Event"), new BiginRelatedEmailsRecordType(this),
            }, false)).ToArray();
        }

        public override Task Unload()
        {
            Dispose();
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            _oauth?.Dispose();
            _oauth = null;
        }

        private BiginEntityType TypeOf(string recordTypeId) => EntityTypes.First(t => t.ApiResource == recordTypeId);

        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            var records = new List<AddressBookRecord>();
            foreach (var type in EntityTypes)
            {
                foreach (var entity in await type.SearchAsync(this, searchParameters).ConfigureAwait(false))
                {
                    var record = type.CreateAbrFromEntity(this, entity);
                    if (!record.MatchesSearchParameters(searchParameters))
                        continue;
                    var photo = ((BiginEntity)entity).Record_Image;
                    if (searchParameters.WithPictures && !string.IsNullOrEmpty(photo))
                        record = new AddressBookRecord(record.Type, record.Id, record.Fields.Concat(new[] { new AddressBookField(AddressBookFieldDescriptor.Picture,
                            await ApiClient.DownloadPhotoAsync(type.ApiResource, BiginEntityType.ApiId(record.Id)).ConfigureAwait(false)) }).ToArray());
                    records.Add(record);
                }
            }
            return records.Take(searchParameters.Count).ToArray();
        }

        public ICursor GetCursor(CursorParameters p) => new BiginCursor(this, p);

        public AddinAction[] GetActions(AddinRecord addinRecord)
        {
            if (addinRecord is AddressBookRecord abr && TypeOf(abr.Type.Id).SupportsCreatePhoneActivity)
                return new[] { new AddinAction(addinRecord, "CreatePhoneActivity", AddinActionKind.CallAction) { DisplayText = "Log call", ImageSet = GetImage("Call") } };
            return new AddinAction[0];
        }

        public Task DoAction(AddinAction addinAction) => throw new NotSupportedException($"Action not supported: {addinAction?.Action}");

        // Logs the call in the Calls module against the contact.
        public async Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject activity)
        {
            var call = activity as CallActivityObject ?? throw new ArgumentException("Expected a call activity.", nameof(activity));
            var abr = addinAction?.Record as AddressBookRecord ?? throw new ArgumentException("Expected an address book record.", nameof(addinAction));
            var outgoing = call.Direction == CallDirection.Outgoing;
            var entity = new BiginCallEntity
            {
                Subject = call.Subject.Truncate(255),
                Description = call.Description,
                Call_Start_Time = call.Start.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'+00:00'", System.Globalization.CultureInfo.InvariantCulture),
                Call_Duration = $"{(int)call.Duration.TotalMinutes:00}:{call.Duration.Seconds:00}",
                Call_Type = outgoing ? "Outbound" : "Inbound",
                Who_Id = new Lookup { Id = BiginEntityType.ApiId(abr.Id) },
            };
            var id = await ApiClient.InsertAsync("Calls", entity).ConfigureAwait(false);
            return new RelatedDataRecord(abr.Type.RelatedDataRecordTypes.First(t => t.Id == "Calls"), "calls:" + id);
        }

        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            var type = TypeOf(typeId);
            return type.CreateAbrFromEntity(this, type.CreateEmptyEntity());
        }

        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (!string.IsNullOrEmpty(addressBookRecord.Id))
                throw new NotSupportedException("Updating records is not supported");
            var type = TypeOf(addressBookRecord.Type.Id);
            var id = await ApiClient.InsertAsync(type.ApiResource, (BiginEntity)type.CreateEntityFromAbr(addressBookRecord)).ConfigureAwait(false);
            return type.CreateAbrFromEntity(this, await type.GetAsync(this, id, false).ConfigureAwait(false));
        }

        public Task Delete(AddressBookRecord addressBookRecord) => throw new NotSupportedException("Deleting records is not supported");

        // The record's related lists are read in the order given, newest first within the result.
        public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
        {
            var module = record.Id.Substring(0, record.Id.IndexOf(':'));
            var results = new ConcurrentBag<RelatedDataRecord>();
            await Task.WhenAll(relatedDataTypes.OfType<BiginRelatedRecordType>().Select(t => t.GetRelatedRecords(module, BiginEntityType.ApiId(record.Id), offset + limit, results))).ConfigureAwait(false);
            return results.OrderByDescending(r => r.DateTimeUtc).Skip(offset).Take(limit).ToArray<AddinRecord>();
        }

        public Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes) =>
            Task.FromResult(new AddinRecord[0]);
    }
}
