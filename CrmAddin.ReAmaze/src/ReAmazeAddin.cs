using System;
using System.Linq;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.ReAmaze.Api;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;
using Newtonsoft.Json.Linq;

namespace CrmAddin.ReAmaze
{
    // Re:amaze customer contacts over its REST API (https://<subdomain>.reamaze.io/api/v1/, login e-mail and API token).
    [CrmAddinDescription(Author = "J. Doe", Description = AddinDescription)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    public sealed class ReAmazeAddin : CrmAddinBase, ISearchFeature, ICursorFeature, IModifyFeature
    {
        private const string AddinDescription = "Re:amaze";

        public override string Description => AddinDescription;

        internal ReAmazeRestClient Client { get; private set; }

        public ReAmazeAddin(string id) : base(id)
        {
        }

        public override ICrmConfiguration CreateConfiguration() => new ReAmazeConfig(this);

        public override async Task Load(IKeyValueStorage storage)
        {
            var settings = storage == null ? new ReAmazeSettings() : await ReAmazeSettings.LoadAsync(storage).ConfigureAwait(false);
            var http = HttpClientFactory.Default.CreateHttpClient(CreateLoggingHttpHandler);
            http.BaseAddress = new Uri($"https://{settings.Subdomain}.reamaze.io/api/v1/");
            http.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(settings.LoginEmail + ":" + settings.ApiToken)));
            Client = new ReAmazeRestClient(http);
            await Client.TestMethod().ConfigureAwait(false);
            RecordTypes = new[] { new ContactRecordType(this) };
        }

        public override Task Unload() => Task.CompletedTask;

        private ContactRecordType Contacts => (ContactRecordType)RecordTypes.First();

        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters) =>
            searchParameters == null ? Array.Empty<AddressBookRecord>()
                : (await Contacts.SearchAsync(searchParameters).ConfigureAwait(false)).Skip(searchParameters.Offset).Take(searchParameters.Count).ToArray();

        public bool SupportsDelta => false;

        public ICursor GetCursor(CursorParameters p) => new Cursor(this, p ?? throw new ArgumentNullException(nameof(p)));

        public AddressBookRecord CreateEmptyRecord(string typeId) => Contacts.GetAddressBookRecordFromJson(new JObject());

        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (!string.IsNullOrEmpty(addressBookRecord?.Id))
                throw new NotSupportedException();
            Contacts.EnsureRequiredFieldsAreSet(addressBookRecord);
            var created = await Client.Create("contacts", new JObject(new JProperty("contact", Contacts.GetJsonFromAddressBookRecord(addressBookRecord)))).ConfigureAwait(false);
            return Contacts.GetAddressBookRecordFromJson((JObject)created["contact"] ?? created);
        }

        public Task Delete(AddressBookRecord addressBookRecord) => throw new NotSupportedException();

        // Reads every contact, a page at a time.
        private class Cursor : ICursor
        {
            private const int PageSize = 30;
            private readonly ReAmazeAddin _addin;
            private bool _reset;
            private int _page = 1;
            private bool _done;

            public Cursor(ReAmazeAddin addin, CursorParameters parameters)
            {
                _addin = addin;
                _reset = parameters.StartFromTheBeginning;
            }

            public async Task<CursorOperation[]> MoveNext(CancellationToken cancel)
            {
                if (_reset)
                {
                    _reset = false;
                    return new[] { new CursorOperation(CursorOperationType.Reset) };
                }
                if (_done || cancel.IsCancellationRequested)
                    return Array.Empty<CursorOperation>();
                var records = await _addin.Contacts.ListAsync(_page++, PageSize).ConfigureAwait(false);
                _done = records.Length == 0;
                return records.Select(r => new CursorOperation(CursorOperationType.Added, r)).ToArray();
            }
        }
    }
}
