using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CrmAddin.CurrentRms.Api;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.CurrentRms
{
    // Current RMS members (contacts, organisations, venues, users, vehicles) over its REST API.
    [CrmAddinDescription(Author = "J. Doe", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = false, CanShowRecord = true)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    public sealed class CurrentRmsAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, IModifyFeature, ISearchFeature
    {
        private const string AddinDescription = "Current RMS";

        public override string Description => AddinDescription;

        internal CurrentRmsSettings Settings { get; private set; }

        internal ApiClient Client { get; private set; }

        public CurrentRmsAddin(string id) : base(id)
        {
        }

        public override ICrmConfiguration CreateConfiguration() => new CurrentRmsConfig(this);

        public override async Task Load(IKeyValueStorage storage)
        {
            Settings = storage == null ? new CurrentRmsSettings() : await CurrentRmsSettings.LoadAsync(storage).ConfigureAwait(false);
            var http = HttpClientFactory.Default.CreateHttpClient(CreateLoggingHttpHandler);
            http.BaseAddress = new Uri("https://api.current-rms.com/api/v1/");
            http.DefaultRequestHeaders.Add("X-SUBDOMAIN", Settings.Subdomain);
            http.DefaultRequestHeaders.Add("X-AUTH-TOKEN", Settings.ApiKey);
            Client = new ApiClient(http);
            // Custom fields of the member layout that hold telephone numbers are shown (and searched) as phones.
            var phoneFields = (await Client.GetCustomFieldsAsync().ConfigureAwait(false)).Where(f => f.FieldTypeName == "Telephone").ToArray();
            RecordTypes = new[] { new MemberRecordType(this, true) { CustomPhoneFields = phoneFields } };
        }

        public override Task Unload() => Task.CompletedTask;

        private MemberRecordType Members => (MemberRecordType)RecordTypes.First();

        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            if (searchParameters == null)
                return Array.Empty<AddressBookRecord>();
            if (long.TryParse(searchParameters.Id, out var id))
                return new[] { Members.AbrFromMember(await Client.GetMemberAsync(id).ConfigureAwait(false)) };
            var perPage = Math.Max(1, Math.Min(100, searchParameters.Offset + searchParameters.Count));
            var response = await Client.GetMembersAsync(perPage, 1, Members.BuildQuery(searchParameters)).ConfigureAwait(false);
            return response.Members.Select(Members.AbrFromMember).Skip(searchParameters.Offset).Take(searchParameters.Count).ToArray();
        }

        private string GetPopUrl(AddinRecord record) => $"https://{Settings.Subdomain}.current-rms.com/members/{record.Id}";

        public AddinAction[] GetActions(AddinRecord record)
        {
            if (!(record is AddressBookRecord) || string.IsNullOrEmpty(record.Id))
                return Array.Empty<AddinAction>();
            return new[]
            {
                new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record)) { DisplayText = "Show Member", ImageSet = ImageSet.FromResourcesOfCallingAssembly("CurrentRmsAddin") },
                new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction) { DisplayText = "Log call activity", ImageSet = ImageSet.FromResourcesOfCallingAssembly("CurrentRmsAddin") }
            };
        }

        public Task DoAction(AddinAction addinAction)
        {
            if (addinAction?.Action != "ShowRecord")
                throw new NotSupportedException();
            Platform.Current.OpenUrlInBrowser(GetPopUrl(addinAction.Record));
            return Task.CompletedTask;
        }

        public async Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            if (addinAction?.Action != "CreatePhoneActivity" || !(call is CallActivityObject cao) || !long.TryParse(addinAction.Record?.Id, out var memberId))
                throw new NotSupportedException();
            var activity = await Client.PostActivityAsync(new Activity
            {
                Subject = cao.Subject,
                Description = cao.Description,
                RegardingId = memberId,
                OwnedBy = Settings.NewRecordOwner,
                StartsAt = cao.Start,
                EndsAt = cao.Start + cao.Duration,
                Completed = cao.Completed,
                CompletedAt = cao.Completed ? cao.Start + cao.Duration : (DateTime?)null
            }).ConfigureAwait(false);
            return new ActivityRecord(this, activity.Id.ToString());
        }

        public AddressBookRecord CreateEmptyRecord(string typeId) => Members.AbrFromMember(null);

        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (!string.IsNullOrEmpty(addressBookRecord?.Id))
                throw new NotSupportedException();
            var member = await Client.PostMemberAsync(Members.MemberFromAbr(addressBookRecord)).ConfigureAwait(false);
            return Members.AbrFromMember(member);
        }

        public Task Delete(AddressBookRecord addressBookRecord) => throw new NotSupportedException();
    }
}
