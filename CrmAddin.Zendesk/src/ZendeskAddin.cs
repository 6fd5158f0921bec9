/*
 * This class lets a host application use Zendesk as a contact source, as a related-data source and
 * as a place to log calls. Load must run first: it reads and upgrades the settings, builds the
 * HTTP client, confirms the signed-in agent and defines the user record type with its related
 * types. Every later call depends on the Settings, Client, _myUser and UserRecordType values that
 * Load sets. User search builds a Zendesk query, pages through the results and filters them on the
 * client, while organization names and pictures are fetched alongside. Other members build pop
 * URLs and actions, turn call activities into tickets, save users and page through related
 * records.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;
using CrmAddin.Zendesk.Api;

namespace CrmAddin.Zendesk
{
    [CrmAddinDescription(Author = "JRD", Description = AddinDescription)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
    public sealed class ZendeskAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ICursorFeature, IModifyFeature, ISearchFeature, IDisposable, IRelatedDataFeature
    {
        public override string Description { get { return AddinDescription; } }
        public bool SupportsDelta => true;

        /// <summary>
        /// This cache is static, so it is shared by every add-in instance and keyed by the image
        /// type name. GetOrAdd may run the factory more than once under contention, but only one
        /// result is kept.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();
        private const string AddinDescription = "Zendesk";

        /// <summary>
        /// Looks for a resource named "Zendesk" plus the type, so "Ticket" gives "ZendeskTicket".
        /// If that resource is missing or has no images, the generic "ZendeskAddin" resource is
        /// used instead.
        /// </summary>
        internal static ImageSet GetImage(string type)
        {
            return _cachedImages.GetOrAdd(type, key =>
            {
                var icon = ImageSet.FromResourcesOfCallingAssembly($"{AddinDescription}{key}");
                if (icon?.Images == null || !icon.Images.Any())
                {
                    icon = ImageSet.FromResourcesOfCallingAssembly($"ZendeskAddin");
                }
                return icon;
            });
        }

        /// <summary>
        /// Search terms for these fields come from SearchParameters.Names and
        /// SearchParameters.Others, and each field gets its own clause.
        /// </summary>
        private static readonly string[] NameFields = { "name" };
        private static readonly string[] OtherFields = { "tags", "notes" };

        /// <summary>
        /// Returns false before Load has set _myUser and whenever the role is null. The comparison
        /// is ordinal, so only the exact lowercase "admin" matches.
        /// </summary>
        internal bool IAmAdmin
        {
            get
            {
                return "admin".Equals(_myUser?.Role, StringComparison.Ordinal);
            }
        }
        /// <summary>
        /// Stays null when the locales lookup returns nothing. In that case Load skips the article
        /// and post types, because the article URL needs a locale.
        /// </summary>
        internal string DefaultLocale { get; private set; }
        internal AddressBookRecordType UserRecordType { get; private set; }
        internal ZendeskSettings Settings { get; private set; }
        internal Client Client { get; private set; }
        public override ICrmConfiguration CreateConfiguration()
        {
            return new ZendeskConfig(this);
        }

        /// <summary>
        /// This is the authenticated agent found by Load. Its Id becomes the ticket assignee and
        /// the target of partner pops.
        /// </summary>
        private UserRecord _myUser;
        private readonly IAddinHost _host;

        public ZendeskAddin(string id, IAddinHost addinHost) : base(id)
        {
            _host = addinHost;
        }

        /// <summary>
        /// When there is no storage, default settings are used and nothing is loaded or saved.
        /// </summary>
        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            if (null == storage)
            {
                Settings = new ZendeskSettings();
            }
            else
            {
                Settings = await ZendeskSettings.LoadAsync(storage).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Settings below version 2 get PublicTicketComment turned off and are stamped as version
        /// 2. Because the new version is saved, this runs once per stored settings set.
        /// </summary>
        private async Task UpgradeSettingsAsync()
        {
            if (2 > Settings.Version)
            {
                Logger.Info($"Settings need to be upgraded, this may take a few seconds...");
                Settings.PublicTicketComment = false;
                Settings.Version = 2;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The order matters: settings must exist before the client is built, and the client must
        /// exist before the agent check. Search, actions and ticket creation all read what this
        /// method sets.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);
            Client = new Client(CreateHttpClient(Settings.Subdomain, Settings.Email, Settings.Password));
            _myUser = await Client.WhoAmIAsync().ConfigureAwait(false);
            // A missing user or user Id means the credentials were not accepted. An email ending
            // in "/token" marks API-token login, so "agent@example/token" yields a message that
            // mentions "token".
            if (null == _myUser || !_myUser.Id.HasValue)
            {
                var authType = Settings.Email.EndsWith("/token", StringComparison.OrdinalIgnoreCase) ? "token" : "password";
                throw new ZendeskException($"Could not authenticate with given {authType}. Check your subdomain, email address, and {authType}, and confirm that Zendesk API {authType} access is enabled.");
            }
            var locales = await Client.GetLocalesAsync().ConfigureAwait(false);
            DefaultLocale = locales?.DefaultLocale;
            // The organization type and four ticket views (requested, CCd, followed, assigned) are
            // always offered.
            RelatedDataRecordType[] relatedTypes = new RelatedDataRecordType[] {
                new ZendeskOrgRecordType(this),
                new ZendeskTicketRecordType(this, "Requested"),
                new ZendeskTicketRecordType(this, "CCd"),
                new ZendeskTicketRecordType(this, "Followed"),
                new ZendeskTicketRecordType(this, "Assigned"),
            };
            // Article and post types are added only when a default locale is known, because
            // GetPopUrl builds article edit URLs with it.
            if (null != DefaultLocale)
            {
                relatedTypes = relatedTypes.Concat(new RelatedDataRecordType[] {
                    new ZendeskArticleRecordType(this),
                    new ZendeskPostRecordType(this),
                }).ToArray();
            }
            UserRecordType = new AddressBookRecordType(
                this,
                "user",
                "User",
                true,
                false,
                relatedTypes);
            RecordTypes = new AddressBookRecordType[] { UserRecordType };
        }
        /// <summary>
        /// The response checker wraps the logging handler, which wraps the factory's inner handler.
        /// A subdomain such as "acme" becomes the base address of the Zendesk API v2 on
        /// acme.zendesk.com. Values holding "://" or ".zendesk.com" are rejected, so a pasted full
        /// host name fails rather than being doubled.
        /// </summary>
        internal HttpClient CreateHttpClient(string subdomain, string username, string password)
        {
            var result = HttpClientFactory.Default.CreateHttpClient(innerHandler => new ZendeskResponseChecker(CreateLoggingHttpHandler(innerHandler)));
            if (subdomain.Contains("://") || subdomain.Contains(".zendesk.com", StringComparison.OrdinalIgnoreCase))
            {
                throw new ZendeskException("The subdomain is not valid. Check your settings before trying again.");
            }
            if (!Uri.TryCreate($"https://{subdomain}.zendesk.com/api/v2/", UriKind.Absolute, out Uri url))
            {
                throw new ZendeskException("The subdomain is not valid. Check your settings before trying again.");
            }
            result.BaseAddress = url;
            // Basic authentication sends "username:password" encoded as UTF-8 and then Base64.
            // This is why the "/token" email form can carry an API token in the password slot.
            result.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes($"{username}:{password}")));
            var zendeskName = typeof(ZendeskAddin).Assembly.GetName();
            var myName = (Assembly.GetEntryAssembly() ?? typeof(ZendeskAddin).Assembly).GetName();
            // The branded product name is preferred. Otherwise the entry assembly's name is used,
            // and if there is no entry assembly, this add-in's assembly name.
            var productName = Branding.Current?.TryGetStringOrDefault("ProductNameString", myName.Name) ?? myName.Name;
            if (string.IsNullOrEmpty(productName))
            {
                productName = myName.Name;
            }
            result.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue("ZendeskAddin", zendeskName.Version.ToString()));
            // The single-string ProductInfoHeaderValue constructor parses its text as a
            // parenthesised header comment and throws FormatException if the text is invalid. A
            // fixed product name is sent in that case.
            try
            {
                result.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue($"({productName} v{myName.Version})"));
            }
            catch (FormatException)
            {
                result.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue($"(Venus v{myName.Version})"));
            }
            return result;
        }

        /// <summary>
        /// This does the same client cleanup as Dispose. The client is set to null, so calling
        /// either method again does nothing.
        /// </summary>
        public override Task Unload()
        {
            Client?.Dispose();
            Client = null;
            return Task.CompletedTask;
        }

        private string BuildSearchQuery(SearchParameters search)
        {
            StringBuilder q = new StringBuilder("type:user ");
            if (!string.IsNullOrEmpty(search.EmailAddress))
            {
                q.Append($"email:{search.EmailAddress} ");
            }
            AppendPhraseSearch(NameFields, search.Names, q);
            AppendPhraseSearch(OtherFields, search.Others, q);
            if (null != search.TelephoneNumber)
            {
                string tel = search.TelephoneNumber.Tel;
                if (Settings.SlowSearch)
                {
                    // Math.Max keeps a one-digit number from giving a negative start index, so "7"
                    // becomes "*7".
                    tel = "*" + tel.Substring(Math.Max(tel.Length - 2, 0));
                }
                else
                {
                    tel = "+" + tel;
                }
                q.Append($"phone:{tel} ");
            }
            return q.ToString().Trim();
        }

        /// <summary>
        /// Blank words are dropped and the rest trimmed, and nothing is added when no word remains.
        /// A single word, or SlowSearch mode, gives one prefix-wildcard clause per word, such as
        /// name:Ann* name:Lee*. Otherwise the words are joined into one quoted phrase. goodWords is
        /// re-run each time it is enumerated.
        /// </summary>
        private void AppendPhraseSearch(IEnumerable<string> fields, IEnumerable<string> words, StringBuilder q)
        {
            var goodWords = words?.Where(w => !(string.IsNullOrWhiteSpace(w))).Select(w => w.Trim())
                                  ?? Enumerable.Empty<string>();
            if (!goodWords.Any())
            {
                return;
            }
            foreach (var f in fields)
            {
                if (Settings.SlowSearch || 1 == goodWords.Count())
                {
                    foreach (var w in goodWords)
                    {
                        q.Append($"{f}:{w}* ");
                    }
                }
                else
                {
                    q.Append($"{f}:\"{string.Join(" ", goodWords)}\" ");
                }
            }
        }

        /// <summary>
        /// A null search returns an empty array. A search with an Id skips the query and returns
        /// the single record from Get.
        /// </summary>
        public async Task<AddressBookRecord[]> Search(SearchParameters search)
        {
            if (null == search)
            {
                return Array.Empty<AddressBookRecord>();
            }
            if (!string.IsNullOrEmpty(search.Id))
            {
                var rec = await Get(search.Id).ConfigureAwait(false);
                return new[] { rec };
            }
            // Search for users
            var companyNames = new Dictionary<ulong, Task<string>>();
            var records = new List<AddressBookRecord>();
            string query = BuildSearchQuery(search);
            // NOTE: can't just ask for search.Count as we'll want to filter out any records that don't match all search terms
            // In "SlowSearch" mode wel have to filter at the client since Zendesk's matching gets too loose otherwise
            // even when we prohibit fuzzy matches.
            int perPage = Settings.SlowSearch ? 100 : Math.Max(100, search.Count);
            // Page index is derived from the offset and the page size, and the first page is 1; e.g.
            // Offset 240, perPage 100 gives page 3, and the remaining matches before the offset are
            // skipped on the client.
            int page = Settings.SlowSearch ? 1 : (search.Offset / perPage) + 1;
            // Records on the pages being jumped over count as already skipped; e.g. perPage 100,
            // page 3 gives 200. SlowSearch starts at page 1 and skips matches one by one on the
            // client instead.
            int skipped = Settings.SlowSearch ? 0 : (perPage * (page - 1));
            var results = await Client.SearchAsync(query, perPage, page).ConfigureAwait(false);
            // Filter out some records. Most notably appean to be organizations and groups (i.e., Zendesk will hyphenate-match first and last name to groups and organizations)
            while (records.Count < search.Count)
            {
                foreach (var result in results.Results)
                {
                    var rec = result.AsAddressBookRecord(UserRecordType);
                    // This client-side check drops results that Zendesk matched too loosely, such
                    // as groups or organizations.
                    if (rec.MatchesSearchParameters(search))
                    {
                        if (skipped < search.Offset)
                        {
                            skipped++;
                            continue;
                        }
                        if (result.OrganizationId.HasValue && !companyNames.ContainsKey(result.OrganizationId.Value))
                        {
                            // The organization lookup starts right away on the thread pool. All
                            // lookups are awaited together after paging ends.
                            companyNames[result.OrganizationId.Value] = Task.Run(async () => (await Client.GetOrganizationAsync(result.OrganizationId).ConfigureAwait(false)).Name);
                        }
                        if (search.WithPictures)
                        {
                            StartDownloadingPicture(rec);
                        }
                        records.Add(rec);
                        if (records.Count >= search.Count)
                        {
                            break;
                        }
                    }
                }
                if (records.Count >= search.Count || string.IsNullOrEmpty(results.NextPage))
                {
                    break;
                }
                // The page number is advanced before it is passed, so the next request asks for
                // the following page.
                results = await Client.SearchAsync(query, perPage, ++page).ConfigureAwait(false);
            }
            if (search.WithPictures)
            {
                await FinishDownloadingPicturesAsync(records).ConfigureAwait(false);
            }
            // Every lookup has finished after this await, so reading t.Result below does not
            // block.
            await Task.WhenAll(companyNames.Values).ConfigureAwait(false);
            foreach (var rec in records)
            {
                // The CompanyName field is read as a ulong organization Id. When it matches a
                // fetched organization, it is replaced with that organization's name.
                var orgId = rec.GetValue<ulong>(AddressBookFieldDescriptor.CompanyName);
                if (companyNames.TryGetValue(orgId, out Task<string> t))
                {
                    rec.CompanyName = t.Result;
                }
            }
            return records.ToArray();
        }

        /// <summary>
        /// Swaps the picture Attachment for the pending download task from Client.GetPicture.
        /// Returns false when there is no picture field or no content URL, and the field is then
        /// left unchanged.
        /// </summary>
        internal bool StartDownloadingPicture(AddressBookRecord abr)
        {
            var pictureField = abr.Fields.FirstOrDefault(f => ReferenceEquals(f.Descriptor, AddressBookFieldDescriptor.Picture));
            if (null != pictureField && pictureField.Value is Attachment picRef && !string.IsNullOrEmpty(picRef.ContentUrl))
            {
                // Downloading the image is optional. "record.Picture" will return null if and only
                // if the download is pending or failed.
                pictureField.Value = Client.GetPicture(picRef);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only picture fields that hold a pending Task&lt;RawImage&gt; are awaited, all at the
        /// same time. Each field's task is then replaced by the image it produced. Fields where no
        /// download was started are left as they are.
        /// </summary>
        internal static async Task FinishDownloadingPicturesAsync(IEnumerable<AddressBookRecord> records)
        {
            await Task.WhenAll(records.SelectMany(
                abr => abr.Fields.Where(f => ReferenceEquals(f.Descriptor, AddressBookFieldDescriptor.Picture) && f.Value is Task<RawImage>))
                .Select(async f =>
                {
                    var img = await ((Task<RawImage>)f.Value).ConfigureAwait(false);
                    f.Value = img;
                })).ConfigureAwait(false);
        }

        /// <summary>
        /// The Id must parse as a ulong, otherwise FormatException is thrown. The company name is
        /// taken from the user's organization list entry whose Id equals the user's OrganizationId,
        /// and it is null when none matches.
        /// </summary>
        public async Task<AddressBookRecord> Get(string id)
        {
            if (ulong.TryParse(id, out ulong zId))
            {
                // Look up an existing user.
                var user = await Client.GetUserAsync(zId).ConfigureAwait(false);
                var abr = user.User.AsAddressBookRecord(UserRecordType);
                StartDownloadingPicture(abr);
                abr.CompanyName = user.Organizations.FirstOrDefault(o => o.Id == user.User.OrganizationId)?.Name;
                await FinishDownloadingPicturesAsync(new[] { abr }).ConfigureAwait(false);
                return abr;
            }
            throw new FormatException("Id must be a long");
        }

        /// <summary>
        /// A null record, or one of an unhandled type, gets an empty array. Address book records
        /// get an edit-mode show action and two ticket-creation actions. Tickets get a show action.
        /// Zendesk related records get show and edit actions only where the type supports them and
        /// a URL can be built. For address book and ticket records, the action is added even when
        /// the URL lookup fails and leaves it null.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord record)
        {
            List<AddinAction> result = new List<AddinAction>();
            if (null != record)
            {
                var abr = record as AddressBookRecord;
                if (null != abr)
                {
                    TryGetPopUrl(record, true, out string popInEditMode);
                    result.Add(new AddinAction(record, "ShowRecordInEditMode", AddinActionKind.Default, popInEditMode)
                    {
                        DisplayText = $"Show {abr.Type.Name} in edit mode",
                        ImageSet = GetImage(abr.Type.Name),
                    });
                    result.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction, null)
                    {
                        DisplayText = "Create ticket",
                        ImageSet = GetImage("Ticket"),
                    });
                    result.Add(new AddinAction(record, "CreatePhoneActivityAndShow", AddinActionKind.CallAction, null)
                    {
                        DisplayText = "Create and show ticket",
                        ImageSet = GetImage("Ticket"),
                    });
                }
                else if (record is TicketRecord)
                {
                    TryGetPopUrl(record, true, out string popInEditMode);
                    result.Add(new AddinAction(record, "ShowRecordInEditMode", AddinActionKind.Default, popInEditMode)
                    {
                        DisplayText = $"Show Ticket",
                        ImageSet = GetImage("Ticket"),
                    });
                }
                else
                {
                    var rric = record as RelatedDataRecord;
                    if (null != rric)
                    {
                        var rdt = rric.Type as ZendeskRelatedRecordType;
                        if (null != rdt)
                        {
                            if (rdt.SupportsShow && TryGetPopUrl(record, false, out string popUrl))
                            {
                                result.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, popUrl)
                                {
                                    DisplayText = $"Show {rdt.Name}",
                                    ImageSet = rric.Icon,
                                });
                            }
                            if (rdt.SupportsEdit && TryGetPopUrl(record, true, out string popUrlInEditMode))
                            {
                                result.Add(new AddinAction(record, "ShowRecordInEditMode", AddinActionKind.Default, popUrlInEditMode)
                                {
                                    DisplayText = $"Show {rdt.Name} in edit mode",
                                    ImageSet = rric.Icon,
                                });
                            }
                        }
                    }
                }
            }
            return result.ToArray();
        }

        public Task DoAction(AddinAction addinAction) // Just "ShowRecord" in Zendesk's case
        {
            // Any action name starting with "ShowRecord" is handled. Only the exact name
            // "ShowRecordInEditMode" selects edit mode, and every other action throws.
            if (addinAction?.Action?.StartsWith("ShowRecord", StringComparison.Ordinal) == true)
            {
                return ShowRecord(addinAction.Record, addinAction.Action == "ShowRecordInEditMode");
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// The URL is built before branching. A record that GetPopUrl rejects therefore throws here
        /// even when a partner pop would not use the URL.
        /// </summary>
        public async Task ShowRecord(AddinRecord addinRecord, bool editMode)
        {
            if (null == addinRecord)
            {
                throw new ArgumentNullException(nameof(addinRecord));
            }
            var url = GetPopUrl(addinRecord, editMode);
            if (addinRecord is AddressBookRecord)
            {
                if (Settings.PartnerPop)
                {
                    // Let the server get the agent's current URL so the agent's UI session is told to visit
                    await Client.PopAsync(_myUser.Id, ulong.Parse(addinRecord.Id, CultureInfo.InvariantCulture)).ConfigureAwait(false);
                }
                else
                {
                    // Just show the user's profile using our browser
                    Platform.Current.OpenUrlInBrowser(url);
                }
            }
            else if (addinRecord is TicketRecord)
            {
                if (Settings.PartnerPop)
                {
                    // Let the server get the agent's current URL so the agent's UI session is told to visit
                    await Client.PopTicketAsync(_myUser.Id, addinRecord.Id).ConfigureAwait(false);
                }
                else
                {
                    Platform.Current.OpenUrlInBrowser(url);
                }
            }
            else
            {
                Platform.Current.OpenUrlInBrowser(url);
            }
        }

        /// <summary>
        /// Returns false for a null record or null Id. An exception from GetPopUrl is logged as a
        /// warning and also turns into false rather than reaching the caller.
        /// </summary>
        private bool TryGetPopUrl(AddinRecord record, bool editMode, out string popUrl)
        {
            popUrl = null;
            try
            {
                if (record?.Id != null)
                {
                    popUrl = GetPopUrl(record, editMode);
                }
            }
            catch(Exception ex)
            {
                Logger.Warning("Failed to get pop url for record with id '" + record?.Id + "': " + ex.Message);
            }
            return popUrl != null;
        }
        /// <summary>
        /// Users and tickets get agent URLs only in edit mode. Related records follow their type's
        /// ResponseProperty, and any other combination throws NotSupportedException.
        /// </summary>
        private string GetPopUrl(AddinRecord addinRecord, bool editMode)
        {
            if (addinRecord is AddressBookRecord && editMode)
            {
                return "https://" + Settings.Subdomain + ".zendesk.com/agent/users/" + addinRecord.Id;
            }
            else if (addinRecord is TicketRecord && editMode)
            {
                return $"https://{Settings.Subdomain}.zendesk.com/agent/tickets/{addinRecord.Id}";
            }
            else if (addinRecord is RelatedDataRecord rec)
            {
                if (rec.Type is ZendeskRelatedRecordType rt)
                {
                    if (rt.ResponseProperty == "articles")
                    {
                        // Article and post Ids hold the record Id, a colon, then the record's HTML
                        // URL. The first colon splits them, so "123:" followed by a URL yields the
                        // URL when viewing and "123" in the edit path.
                        int dash = rec.Id.IndexOf(':');
                        if(!editMode)
                        {
                            // An Id ending right after the colon has no HTML URL, so the code logs
                            // a warning and falls through to the edit URL.
                            if(dash < rec.Id.Length - 1)
                            {
                                return rec.Id.Substring(dash + 1);
                            }
                            else
                            {
                                Logger.Warning("Article pop will be in edit mode as it has no HTML URL.");
                            }
                        }
                        return $"https://{Settings.Subdomain}.zendesk.com/knowledge/articles/{rec.Id.Substring(0, dash)}/{DefaultLocale}";
                    }
                    else if (rt.ResponseProperty == "posts")
                    {
                        int dash = rec.Id.IndexOf(':');
                        // Posts can only be shown through their HTML URL. Edit mode, or an Id with
                        // nothing after the colon, throws.
                        if (!editMode && dash < rec.Id.Length - 1)
                        {
                            return rec.Id.Substring(dash + 1);
                        }
                        throw new NotSupportedException("Post cannot be popped as it does not have an HTML URL.");
                    }
                    else if(editMode)
                    {
                        // The ResponseProperty is used as the path segment, so a type with
                        // property "tickets" and Id 7 gives .../agent/tickets/7.
                        return $"https://{Settings.Subdomain}.zendesk.com/agent/{rt.ResponseProperty}/{rec.Id}";
                    }
                    throw new NotSupportedException($"Can only pop {rt.Name} in edit mode.");
                }
            }
            throw new NotSupportedException("Cannot pop that record type");
        }

        /// <summary>
        /// Requires a call activity on an address book record. Otherwise, or when the action name
        /// is neither ticket action, NotSupportedException is thrown.
        /// </summary>
        public Task<AddinRecord> DoActivityAction(AddinAction activityAction, ActivityObject activity)
        {
            if(!(activity is CallActivityObject call)
                || !(activityAction?.Record is AddressBookRecord abr))
            {
                throw new NotSupportedException();
            }
            if (StringComparer.Ordinal.Equals("CreatePhoneActivity", activityAction?.Action))
            {
                return CreatePhoneActivity(abr, call);
            }
            if (StringComparer.Ordinal.Equals("CreatePhoneActivityAndShow", activityAction?.Action))
            {
                return CreatePhoneActivity(abr, call, true);
            }
            throw new NotSupportedException();
        }

        /// <summary>
        /// With createAndShow and PartnerPop, one server call creates the ticket and pops it.
        /// Otherwise the ticket is created, and if it should be shown, PartnerPop is off in this
        /// branch, so ShowRecord opens the agent ticket URL in the browser. _myUser.Id.Value cannot
        /// be null here, because Load throws when the Id is missing.
        /// </summary>
        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call, bool createAndShow = false)
        {
            var ticket = BuildTicket(record, call);
            TicketRecord newRecord;
            if (createAndShow && Settings.PartnerPop)
            {
                var created = await Client.CreateTicketAndPopAsync(_myUser.Id.Value, ticket).ConfigureAwait(false);
                newRecord = new TicketRecord(this, created.Id.ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                var created = await Client.CreateTicketAsync(ticket).ConfigureAwait(false);
                newRecord = new TicketRecord(this, created.Id.ToString(CultureInfo.InvariantCulture));
                if (createAndShow)
                {
                    await ShowRecord(newRecord, true).ConfigureAwait(false);
                }
            }
            return newRecord;
        }

        private Ticket BuildTicket(AddressBookRecord user, CallActivityObject call)
        {
            // The dial string is preferred over the display number. Each number is converted to
            // E.164 when the host can parse it as valid, and the raw text is kept otherwise.
            string callerNumber = call.Caller?.DialString ?? call.Caller?.DisplayTel;
            if (null != _host && (callerNumber ?? "").Length > 0)
            {
                var parsed = _host.ParseNumber(callerNumber);
                callerNumber = parsed?.IsValid == true ? parsed.E164 : callerNumber;
            }
            string calledNumber = call.Called?.DialString ?? call.Called?.DisplayTel;
            if (null != _host && (calledNumber ?? "").Length > 0)
            {
                var parsed = _host.ParseNumber(calledNumber);
                calledNumber = parsed?.IsValid == true ? parsed.E164 : calledNumber;
            }
            // The configured status category wins. Without one, completed calls become closed
            // tickets and others stay open. The duration is cut to whole seconds, so 90.7 s gives
            // 90. A non-numeric user Id leaves the requester unset.
            var ticket = new Ticket()
            {
                AssigneeId = _myUser.Id,
                Comment = new TicketComment()
                {
                    Body = call.Description,
                    Public = Settings.PublicTicketComment,
                },
                ExternalId = call.CallId,
                VoiceComment = new VoiceComment
                {
                    StartedAt = call.Start,
                    CallDuration = (int)call.Duration.TotalSeconds,
                    From = callerNumber,
                    To = calledNumber,
                },
                Priority = "normal",
                RequesterId = ulong.TryParse(user.Id, out ulong cId) ? cId : (ulong?)null,
                Status = string.IsNullOrEmpty(Settings.TicketStatusCategory) ? (call.Completed ? "closed" : "open") : Settings.TicketStatusCategory,
                CustomStatusId = Settings.TicketCustomStatusId,
                Subject = call.Subject,
                Type = "task",
                ViaId = call.Direction == CallDirection.Outgoing
                            ? 45 // outbound call
                            : (call.Direction == CallDirection.Incoming
                            ? 46 // inbound call
                            : 0), // web
            };
            return ticket;
        }
        /// <summary>
        /// Only the user type is supported. The template fields come from converting a blank
        /// UserRecord, with the picture field removed, and the record has a null Id.
        /// </summary>
        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            if (typeId != UserRecordType.Id)
            {
                throw new NotSupportedException();
            }
            // Make templates for fields
            return new AddressBookRecord(UserRecordType, null, new UserRecord()
                .AsAddressBookRecord(UserRecordType).Fields.Where(f => !ReferenceEquals(f.Descriptor, AddressBookFieldDescriptor.Picture))
                .ToArray());
        }

        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (null == addressBookRecord)
            {
                throw new ArgumentNullException(nameof(addressBookRecord));
            }
            // NOTE: may not alter assignments for an existing user
            string role = null;
            // Matching ignores case, so "End User", "end-user" and "user" all map to end-user. Any
            // other value leaves the role null.
            switch (addressBookRecord.ContactType?.ToUpperInvariant() ?? "")
            {
                case "END USER":
                case "END-USER":
                case "USER":
                    role = "end-user";
                    break;
                case "AGENT":
                    role = "agent";
                    break;
                case "ADMIN":
                    role = "admin";
                    break;
                default:
                    break;
            }
            var ur = new UserRecord
            {
                Id = ulong.TryParse(addressBookRecord.Id, NumberStyles.Any, CultureInfo.InvariantCulture, out ulong theirId) ? theirId : (ulong?)null,
                Email = addressBookRecord.Email,
                Name = addressBookRecord.ContactName,
                Notes = addressBookRecord.Notes,
                Phone = addressBookRecord.GetValue<string>(AddressBookFieldDescriptor.Phone),
                Role = role,
                Organization = new OrganizationRecord
                {
                    Name = addressBookRecord.CompanyName
                },
            };
            var result = await Client.InsertUserAsync(ur).ConfigureAwait(false);
            var abr = result.AsAddressBookRecord(UserRecordType);
            // No picture download is started here, so only picture fields that already hold a
            // download task are awaited.
            await FinishDownloadingPicturesAsync(new[] { abr }).ConfigureAwait(false);
            return abr;
        }

        public Task Delete(AddressBookRecord addressBookRecord)
        {
            // Deletion is always refused, whatever record is passed.
            throw new NotSupportedException("Records cannot be deleted");
        }
        public ICursor GetCursor(CursorParameters parameters)
        {
            // A null parameter set throws before a cursor is created.
            return new ZendeskCursor(this, parameters ?? throw new ArgumentNullException(nameof(parameters)));
        }
        /// <summary>
        /// Guards Dispose so the client is released only once.
        /// </summary>
        private bool disposedValue = false;

        private void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Client?.Dispose();
                    Client = null;
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The page size is capped at offset+limit, so offset 20 and limit 10 give 30 per page. The
        /// records list is shared across all types, so once earlier types fill offset+limit, later
        /// types fetch nothing. Skip and Take then apply to the combined list. A type that is not a
        /// ZendeskRelatedRecordType makes Cast throw.
        /// </summary>
        public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
        {
            var records = new List<RelatedDataRecord>();
            int perPage = Math.Min(100, offset + limit);
            foreach (ZendeskRelatedRecordType relatedType in relatedDataTypes.Cast<ZendeskRelatedRecordType>())
            {
                int page = 1;
                while (records.Count < (offset + limit))
                {
                    // The ":user_id" placeholder in the type Id is replaced with the record's Id
                    // to form the request path.
                    var results = await Client.GetRelatedAsync(
                        relatedType.Id.Replace(":user_id", record.Id),
                        relatedType.ResponseProperty, perPage, page++)
                        .ConfigureAwait(false);
                    records.AddRange(results.Select(j => relatedType.GetRelatedDataRecordFromJson(j)));
                    // A page shorter than the page size means the type has no more records.
                    if(results.Length < perPage)
                    {
                        break;
                    }
                }
            }
            return records.Skip(offset).Take(limit).ToArray();
        }

        public Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes)
        {
            // Always returns an empty array, whatever search parameters are passed.
            return Task.FromResult(Array.Empty<AddinRecord>());
        }
    }
}
