using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Gorgias.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Gorgias
{
    [CrmAddinDescription(Author = "JD", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = false, CanShowRecord = true)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    public sealed class GorgiasAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ICursorFeature, IModifyFeature, ISearchFeature
    {
        private const string AddinDescription = "Gorgias";

        internal static readonly CustomersEntityType Customers = new CustomersEntityType();

        public override string Description => AddinDescription;

        internal GorgiasRestClient Client { get; private set; }

        internal GorgiasSettings Settings { get; private set; }

        public GorgiasAddin(string id) : base(id)
        {
        }

        public override ICrmConfiguration CreateConfiguration() => new GorgiasConfig(this);

        public override async Task Load(IKeyValueStorage storage)
        {
            Settings = storage == null ? new GorgiasSettings() : await GorgiasSettings.LoadAsync(storage).ConfigureAwait(false);
            if (GorgiasSettings.CurrentVersion > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = GorgiasSettings.CurrentVersion;
                await Settings.Save().ConfigureAwait(false);
            }

            RecordTypes = new[] { new AddressBookRecordType(this, Customers.ApiResource, Customers.SingularName, Customers.SupportsCreate, false) };

            // Gorgias signs each request with the account's e-mail and API key (HTTP Basic).
            var httpClient = HttpClientFactory.Default.CreateHttpClient(CreateLoggingHttpHandler);
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
                Convert.ToBase64String(Encoding.UTF8.GetBytes(Settings.Username + ":" + Settings.ApiKey)));
            Client = new GorgiasRestClient(httpClient, Settings.BaseUrl);
            // One customer is listed so that a wrong domain or a refused key fails the load.
            await Client.ListAsync(null, 1, CancellationToken.None).ConfigureAwait(false);
        }

        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        public async Task<AddressBookRecord[]> Search(SearchParameters search)
        {
            if (search == null)
                return Array.Empty<AddressBookRecord>();
            var entities = await Customers.SearchAsync(this, search).ConfigureAwait(false);
            return entities.Skip(search.Offset).Take(search.Count).Select(e => Customers.CreateAbrFromEntity(this, e)).ToArray();
        }

        private string GetPopUrl(AddinRecord record) => string.IsNullOrEmpty(record?.Id) ? null : $"{Settings.AppUrl}customer/{record.Id}";

        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();
            if (record is AddressBookRecord abr)
            {
                if (Customers.SupportsShowRecord)
                {
                    actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record))
                    {
                        DisplayText = $"Show {abr.Type.Name}",
                        ImageSet = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + abr.Type.Name)
                    });
                }
                if (Customers.SupportsCreatePhoneActivity)
                {
                    actions.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction, null)
                    {
                        DisplayText = "Create phone ticket",
                        ImageSet = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + "Call")
                    });
                }
            }
            return actions.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            if (!"ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal))
                throw new NotSupportedException();
            var url = GetPopUrl(addinAction.Record) ?? throw new ArgumentException("The record has no id.");
            Platform.Current.OpenUrlInBrowser(url);
            return Task.CompletedTask;
        }

        public async Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject activity)
        {
            if (!(activity is CallActivityObject call) || !(addinAction?.Record is AddressBookRecord record) || addinAction.Action != "CreatePhoneActivity")
                throw new NotSupportedException();

            // The call is logged as a phone ticket of the customer, its description as the one message.
            var ticket = JObject.FromObject(new
            {
                customer = new { id = long.Parse(record.Id) },
                channel = "phone",
                via = "api",
                subject = call.Subject,
                status = call.Completed ? "closed" : "open",
                messages = new[]
                {
                    new
                    {
                        channel = "phone",
                        via = "api",
                        from_agent = call.Direction == CallDirection.Outgoing,
                        sender = new { id = long.Parse(record.Id) },
                        subject = call.Subject,
                        body_text = call.Description,
                        created_datetime = call.Start.ToString("o")
                    }
                }
            });
            await Client.CreateTicket(ticket).ConfigureAwait(false);
            return record;
        }

        public AddressBookRecord CreateEmptyRecord(string typeId) => Customers.CreateAbrFromEntity(this, Customers.CreateEmptyEntity());

        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
                throw new ArgumentNullException(nameof(addressBookRecord));
            // Only new customers are created; editing is not offered.
            if (!string.IsNullOrEmpty(addressBookRecord.Id))
                throw new NotSupportedException();

            var entity = (CustomersEntity)Customers.CreateEntityFromAbr(addressBookRecord);
            var json = new JObject { ["name"] = entity.name, ["firstname"] = entity.firstname, ["lastname"] = entity.lastname, ["email"] = entity.email };
            var channels = new JArray();
            if (!string.IsNullOrEmpty(entity.email))
                channels.Add(new JObject { ["type"] = "email", ["address"] = entity.email, ["preferred"] = true });
            if (!string.IsNullOrEmpty(entity.phone))
                channels.Add(new JObject { ["type"] = "phone", ["address"] = entity.phone });
            json["channels"] = channels;
            var created = await Client.CreateCustomer(json).ConfigureAwait(false);
            return Customers.CreateAbrFromEntity(this, CustomersEntityType.DeserializeFromToken(created));
        }

        public Task Delete(AddressBookRecord addressBookRecord) => throw new NotSupportedException();

        public bool SupportsDelta => false;

        public ICursor GetCursor(CursorParameters p) => new GorgiasCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
    }
}
