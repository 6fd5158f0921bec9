/*
 * An add-in that exposes a remote CRM's records through search, action and cursor features. Load
 * reads settings from storage, stamps the settings version, builds an OAuth-authorized HTTP client
 * against the configured URL, then maps the enabled record type names to record-type objects.
 * Search queries every record type in parallel, flattens and pages the results, and can replace
 * flagged image fields with photos fetched per record. Show-record actions build a view URL from a
 * record id of the form "table:uid" and append a nonce fetched from the API before opening the
 * browser. Settings and Client are set only by Load, so the other members depend on Load having
 * finished.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Storage;


namespace CrmAddin.Vantagepoint
{
    using Api;
	using Core = IXRIRIX.Common.Core;
    using Platform = IXRIRIX.Common.Platform.Platform;

    [CrmAddinDescription(Author = "XYZ", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = false, CanShowActivity = false, CanShowRecord = true)]
    public sealed class VantagepointAddin : CrmAddinBase, IActionFeature, ICursorFeature, ISearchFeature
    {
        private const string AddinDescription = "Deltek Vantagepoint";

        /// <summary>
        /// Shared by all instances and keyed by type name; under contention GetOrAdd may run the
        /// factory more than once, but only one result is stored.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

        /// <summary>
        /// Looks for the resource "Vantagepoint" + type and falls back to the add-in's own image
        /// when that set is missing or has no images; for example, "Addin" resolves to the resource
        /// "VantagepointAddin".
        /// </summary>
        internal static ImageSet GetImage(string type) => _cachedImages.GetOrAdd(type, key =>
            ImageSet.FromResourcesOfCallingAssembly("Vantagepoint" + key) is ImageSet img &&
            img.Images?.Any() == true ? img :
            ImageSet.FromResourcesOfCallingAssembly(nameof(VantagepointAddin)));

        public override string Description => AddinDescription;
        
        internal VantagepointSettings Settings { get; private set; }
        internal VantagepointApiClient Client { get; private set; }

        internal VantagepointApiClient CreateApiClient(OAuthClient oauth, string apiUrl)
        {
            // Requests pass through the logging handler inside AuthorizingHandler, which adds a
            // Bearer token from oauth and consults oauth.RetryRequired to decide whether a
            // response needs a new token.
            var client = IXRIRIX.Common.Networking.HttpClientFactory.Default.CreateHttpClient(
                inner => new AuthorizingHandler(CreateLoggingHttpHandler(inner), oauth.RetryRequired, oauth.GetAccessTokenAsync, "Bearer"));
            client.BaseAddress = new Uri(apiUrl);
            return new VantagepointApiClient(client);
        }

        internal static OAuthClient CreateOAuthClient(VantagepointSettings settings)
        {
            // The retry predicate treats only a 401 Unauthorized response as a reason to get a new
            // token.
            var oauth = new OAuthClient(AddinDescription, GetImage("Addin"), (hrm, t) => Task.FromResult(hrm.StatusCode == HttpStatusCode.Unauthorized));

            oauth.ClientId = settings.ClientId;
            oauth.ClientSecret = settings.ClientSecret;
            oauth.GrantType = "password";
            oauth.ResponseMethod = OAuthResponseMethod.FormPost;
            oauth.TokenEndpoint = new Uri(settings.Url?.Trim('/') + "/api/token");
            // Tokens are stored as JSON text; an empty value starts with no tokens, so the first
            // request must obtain them with the password grant.
            oauth.Tokens = string.IsNullOrEmpty(settings.OAuthTokens) ? null : new OAuthResult(null, Newtonsoft.Json.Linq.JObject.Parse(settings.OAuthTokens));
            oauth.AlternativeClientAuth = true;
            // Writes new tokens back into the settings so they survive a reload; this is skipped
            // when the settings have no backing storage, as with the defaults created for null
            // storage.
            oauth.TokensChanged += (sender, e) =>
            {
                if (settings.Storage != null)
                {
                    settings.OAuthTokens = oauth.Tokens?.Json?.ToString();
                    settings.Save();
                }
            };

            return oauth;
        }

        public VantagepointAddin(string id) : base(id)
        { }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new VantagepointConfig(this);
        }

        public override async Task Load(IKeyValueStorage storage)
        {
            // The order matters: settings must exist before the upgrade and before the client is
            // built from Settings.Url.
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            InitializeClient();

#pragma warning disable CS0618 // Type or member is obsolete
            // Names are matched case-insensitively against each type's PluralName; unknown names
            // map to null and are filtered out.
            RecordTypes = Settings.EnabledRecordTypeNames
                .Select<string, VantagepointRecordType>(etn =>
                    etn.Equals(VantagepointContactRecordType.PluralName, StringComparison.OrdinalIgnoreCase) ? new VantagepointContactRecordType(this) :
                    etn.Equals(VantagepointEmployeeRecordType.PluralName, StringComparison.OrdinalIgnoreCase) ? new VantagepointEmployeeRecordType(this) :
                    etn.Equals(VantagepointFirmRecordType.PluralName, StringComparison.OrdinalIgnoreCase) ? new VantagepointFirmRecordType(this) : null)
                .Where(rt => rt != null);
#pragma warning restore CS0618
        }

        private void InitializeClient()
        {
            var oauth = CreateOAuthClient(Settings);
            // The trailing slash keeps relative request URIs resolving under "api/" instead of
            // replacing its last path segment.
            this.Client = CreateApiClient(oauth, Settings.Url.TrimEnd('/') + "/api/");
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // Without storage, default settings are used and are never persisted.
            if (storage == null)
            {
                Settings = new VantagepointSettings();
            }
            else
            {
                Settings = await VantagepointSettings.LoadAsync(storage).ConfigureAwait(false);
            }
        }

        private async Task UpgradeSettingsAsync()
        {
            // Settings below version 1 are only stamped with the current version and saved; no
            // values are transformed.
            const int settingsVersion = 1;

            if (Settings.Version < settingsVersion)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = settingsVersion;
                await Settings.Save().ConfigureAwait(false);
            }
        }


        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        internal static string[] SupportedRecordTypeNames { get; } =
        {
            VantagepointContactRecordType.PluralName,
            VantagepointEmployeeRecordType.PluralName,
            VantagepointFirmRecordType.PluralName,
        };

        internal async Task AwaitPhotosAsync(AddressBookRecord abr)
        {
            // "1" in an image field marks that a photo exists. The photo id is the part of the
            // record id after the first colon, so "EM:123" gives "123", and an id without a colon
            // is used whole.
            foreach (var field in abr.Fields.Where(f => (f.Descriptor.FieldType == FieldType.Image) && ("1".Equals(f.Value))))
            {
                var photo = await Client.GetPhotoAsync(abr.Type.Id, abr.Id.Substring((abr.Id.IndexOf(':') + 1)), CancellationToken.None).ConfigureAwait(false);
                field.Value = photo;
            }
        }

        public async Task<AddressBookRecord[]> Search(Core.SearchParameters searchParameters)
        {
            if (searchParameters == null)
            {
                return Array.Empty<AddressBookRecord>();
            }
            // A null token is returned when there is no display number; each record type receives
            // the token with the parameters.
            var telSearchToken = GetLongestGroupOfDigits(searchParameters.TelephoneNumber);

            // Record types are searched concurrently, but their results are concatenated in
            // record-type order before paging. With Offset 10, Count 5 and types returning 8 and
            // 12 records, the page is the second type's third through seventh records.
            var results = await Task
               .WhenAll(RecordTypes.Select(rt => (rt as VantagepointRecordType).SearchAsync(searchParameters, telSearchToken)))
                    .ConfigureAwait(false);

            // This is a deferred query. Photo loading and ToArray each enumerate it, but both walk
            // the same result arrays, so they see the same record objects and the loaded photos
            // appear in the returned array.
            var records = results
                .SelectMany(rec => rec)
                .Skip(searchParameters.Offset)
                .Take(searchParameters.Count);

            if (searchParameters.WithPictures)
            {
                await Task
                    .WhenAll(records.Select(async abr =>
                    {
                        // A failed photo is logged for its record and does not fail the search.
                        try
                        {
                            await AwaitPhotosAsync(abr).ConfigureAwait(false);
                        }
                        catch (Exception e)
                        {
                            Logger.Exception(e);
                        }
                    })).ConfigureAwait(false);
            }

            return records.ToArray();
        }

        /// <summary>
        /// The longest run of digits becomes the phone search token. The area code is the starting
        /// candidate, so a run must be strictly longer to replace it. With "(0711) 123456", area
        /// code "711" and trunk prefix "0" under local dialing, "0711" is trimmed to "711" and does
        /// not win; "123456" wins at the end.
        /// </summary>
        private static string GetLongestGroupOfDigits(PhoneNumber searchTel)
        {
            if (string.IsNullOrEmpty(searchTel?.DisplayTel))
            {
                return null;
            }

            var continuing = false;
            var index = 0;
            var length = 0;
            var arr = searchTel.DisplayTel;
            // Counts as local dialing when the formatting country id equals the number's country
            // id, which includes both being null; only then is the trunk prefix (StdAccess)
            // stripped.
            var isLocalDialing = searchTel.FormattingArea?.Country?.Id == searchTel.Area?.Country?.Id;
            var longest = searchTel.Area?.Code ?? "";

            for (var i = 0; i < arr.Length; i++)
            {
                if (char.IsDigit(arr[i]))
                {
                    if (continuing)
                    {
                        length++;
                    }
                    else
                    {
                        index = i;
                        length = 1;

                        continuing = true;
                    }
                }
                else
                {
                    // A run is evaluated when a non-digit ends it.
                    if (continuing && length > longest.Length)
                    {
                        if (isLocalDialing)
                        {
                            if (!string.IsNullOrEmpty(searchTel.Area?.Country?.StdAccess) && arr.Substring(index, length).StartsWith(searchTel.Area.Country.StdAccess))
                            {
                                index += searchTel.Area?.Country?.StdAccess?.Length ?? 0;
                                length -= searchTel.Area?.Country?.StdAccess?.Length ?? 0;
                            }
                        }

                        if (length > longest.Length)
                        {
                            longest = arr.Substring(index, length);
                        }
                    }
                    continuing = false;
                }
            }

            // A run that reaches the end of the string is compared without trunk-prefix stripping.
            if (continuing && length > longest.Length)
            {
                longest = arr.Substring(index, length);
            }

            return longest;
        }

        /// <summary>
        /// A ShowRecord action is offered only for address book records whose type is a
        /// VantagepointRecordType with SupportsShowRecord; any other record yields an empty array.
        /// The action carries the URL without a nonce.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();
            if (record != null)
            {
                if (record is AddressBookRecord abr)
                {
                    if (!(abr.Type is VantagepointRecordType type))
                    {
                        return actions.ToArray();
                    }
                    if (type.SupportsShowRecord)
                    {
                        actions.Add(new AddinAction(record, nameof(AddinAction.CommonActions.ShowRecord), AddinActionKind.Default, GetAnonymousPopUrl(record))
                        {
                            DisplayText = "Show " + type.Name,
                            ImageSet = GetImage(type.Name)
                        });
                    }
                }
            }
            return actions.ToArray();
        }

        public async Task DoAction(AddinAction addinAction)
        {
            // A null action or any action name other than ShowRecord throws
            // NotImplementedException.
            if (nameof(AddinAction.CommonActions.ShowRecord).Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                await ShowRecordAsync(addinAction.Record).ConfigureAwait(false);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        private async Task ShowRecordAsync(AddinRecord addinRecord)
        {
            if (addinRecord == null)
                throw new ArgumentNullException(nameof(addinRecord));
            // A null URL means the id had no "table:uid" form.
            var url = await GetAuthenticatedPopUrlAsync(addinRecord).ConfigureAwait(false);
            if (url == null)
                throw new NotSupportedException("Cannot determine url to show " + addinRecord.GetType().Name + " record with id " + addinRecord.Id);
            Platform.Current.OpenUrlInBrowser(url);
        }

        private async Task<string> GetAuthenticatedPopUrlAsync(AddinRecord addinRecord)
        {
            var url = GetAnonymousPopUrl(addinRecord);
            if (url == null)
            {
                return null;
            }
            // A new nonce is requested on every call; converting the query collection to a string
            // URL-encodes it.
            var nonce = await Client.GetNonceAsync().ConfigureAwait(false);
            var query = HttpUtility.ParseQueryString("");
            query["nonce"] = nonce;
            return $"{url}?{query}";
        }

        private string GetAnonymousPopUrl(AddinRecord addinRecord)
        {
            var fields = addinRecord?.Id?.Split(':');
            if (fields == null || fields.Length < 2)
            {
                return null;
            }
            var tableName = fields[0];
            var uid = fields[1];
            var baseUrl = Settings.Url.TrimEnd('/');
            return baseUrl + "/app/#!" + tableName + "/view/0/0/" + uid + "/hybrid";
        }

        public bool SupportsDelta { get { return true; } }

        public ICursor GetCursor(CursorParameters p)
        {
            // Null parameters throw before a cursor is created.
            return new VantagepointCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
        }
    }
}
