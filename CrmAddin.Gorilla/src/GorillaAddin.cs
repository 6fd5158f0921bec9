using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using CrmAddin.Gorilla.Api;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Gorilla
{
    // Cached (cursor) add-in for Gorilla CRM: leads, companies and their contacts, read with the API token.
    [CrmAddinDescription(Author = "TM", Description = AddinDescription)]
    public sealed class GorillaAddin : CrmAddinBase, ICursorFeature
    {
        private const string AddinDescription = "Gorilla";
        internal static string[] SupportedRecordTypeNames { get; } = {
            LeadRecordType.PluralName, CompanyRecordType.PluralName, CompanyContactRecordType.PluralName
        };
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

        public override string Description => AddinDescription;

        internal GorillaSettings Settings { get; private set; }
        internal GorillaRestClient Client { get; private set; }

        public GorillaAddin(string id)
            : base(id)
        {
        }

        public override async Task Load(IKeyValueStorage storage)
        {
            Settings = storage == null ? new GorillaSettings() : await GorillaSettings.LoadAsync(storage).ConfigureAwait(false);

            var hc = HttpClientFactory.Default.CreateHttpClient(CreateLoggingHttpHandler);
            Client = new GorillaRestClient(hc, Settings.ApiToken, Settings.ApiBase);

            RecordTypes = Settings.EnabledRecordTypeNames.Select<string, GorillaRecordType>(etn =>
            {
                if (etn.Equals(LeadRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    return new LeadRecordType(this);

                if (etn.Equals(CompanyRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    return new CompanyRecordType(this);

                if (etn.Equals(CompanyContactRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    return new CompanyContactRecordType(this);

                return null;
            }).Where(rt => rt != null).ToArray();

            // Test api connection
            await Client.ListAsync("leads", 1, 1).ConfigureAwait(false);
        }

        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        internal static ImageSet GetImage(string type)
        {
            return _cachedImages.GetOrAdd(type, key =>
            {
                ImageSet image = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + key);
                if (image?.Images?.Any() != true)
                    image = ImageSet.FromResourcesOfCallingAssembly("GorillaAddin");

                return image;
            });
        }

        public bool SupportsDelta => false;

        public ICursor GetCursor(CursorParameters p)
        {
            return new GorillaCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
        }
    }
}
