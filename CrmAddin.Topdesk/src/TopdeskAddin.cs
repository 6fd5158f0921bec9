/*
 * Connects a host telephony and CRM application to TOPdesk. Load must run first: it reads and
 * upgrades settings, builds the enabled record types, creates the authenticated REST Client and
 * records the current operator's id and branch. Every later call relies on that state in Settings
 * and Client. The add-in offers record actions, activity actions, a cursor and related incident
 * data to the host. Show actions open a browser URL built by GetPopUrl from Settings.PopBaseUrl.
 * Create actions, and the GET route registered in the constructor, post a new incident through
 * Client and can then open it.
 */
namespace CrmAddin.Topdesk
{
    using CrmAddin.Topdesk.Api;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Text;
    using System.Threading.Tasks;
    using Newtonsoft.Json.Linq;
    using IXRIRIX.AddinHost;
    using IXRIRIX.Common;
    using IXRIRIX.Common.Core;
    using IXRIRIX.Common.CrmAddin;
    using IXRIRIX.Common.Extensibility.WebServer;
    using IXRIRIX.Common.Extensions;
    using IXRIRIX.Common.Graphics;
    using IXRIRIX.Common.Localization;
    using IXRIRIX.Common.Logging;
    using IXRIRIX.Common.Networking;
    using IXRIRIX.Common.Platform;
    using IXRIRIX.Common.Storage;
    using IXRIRIX.Domain.Models;

    [CrmAddinDescription(Author = "JD", Description = "TOPdesk")]
    [CrmAddinActionFeatureParameters(
        CanCreateActivity = true,
        CanShowActivity = true,
        CanShowRecord = true)]
    public sealed class TopdeskAddin
        : CrmAddinBase,
        IActionFeature,
        IActivityActionFeature,
        ICursorFeature,
        IRelatedDataFeature
    {
        private const string AddinDescription = "TOPdesk";

        /// <summary>
        /// Static, so one cache serves every add-in instance; each key resolves to one stored
        /// ImageSet even if the factory runs more than once under contention.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages =
            new ConcurrentDictionary<string, IXRIRIX.Common.Graphics.ImageSet>();

        private readonly Api.IncidentRelatedDataRecordType _incidentRelatedDataType;
        private readonly IAddinHost _telephony;

        /// <summary>
        /// Null until CreateApiClient runs during Load; anything that uses Client before then will
        /// fail.
        /// </summary>
        internal Client Client { get; private set; }

        /// <summary>
        /// Looks up resources named "Topdesk" plus the type, so GetImage("Call") searches
        /// "TopdeskCall". A missing or empty set falls back to the resources named after this
        /// class, and that fallback is cached under the requested key too.
        /// </summary>
        internal static ImageSet GetImage(string type)
        {
            return _cachedImages.GetOrAdd(type, (string key) =>
            {
                var imageSet = ImageSet.FromResourcesOfCallingAssembly($"Topdesk{key}");

                if (imageSet?.Images?.Any() != true)
                {
                    imageSet = ImageSet.FromResourcesOfCallingAssembly(typeof(TopdeskAddin).Name);
                }

                return imageSet;
            });
        }

        public override string Description => AddinDescription;

        internal IWebServerExtensibility _webServer { get; private set; }

        internal TopdeskSettings Settings { get; private set; }

        public TopdeskAddin(
            string id,
            IWebServerExtensibility webServer,
            IAddinHost telephony) : base(id)
        {
            // One instance is shared by the person record type, GetRdrActions and GetRelatedData,
            // so their Id comparisons all refer to the same related data type.
            _incidentRelatedDataType = new CrmAddin.Topdesk.Api.IncidentRelatedDataRecordType(this);
            _webServer = webServer;
            _telephony = telephony;
            // Only GET requests reach ProcessRequest, which creates an incident for the host's
            // current call.
            _webServer.RegisterHttpRoute("/topdesk/newincident", new DelegateHttpRouteHandler(ProcessRequest, new[] { "GET" }));
        }

        /// <summary>
        /// The default status is BadRequest, so callers that mean success or a server error must
        /// pass the status explicitly.
        /// </summary>
        private static PreparedHttpResponse ResponseFromString(string content, string contentType = "text/plain", HttpStatusCode statusCode = HttpStatusCode.BadRequest)
        {
            var responseBytes = Encoding.UTF8.GetBytes(content);
            return new PreparedHttpResponse(statusCode, contentType, responseBytes, Encoding.UTF8);
        }

        /// <summary>
        /// Takes only the first call the host reports. With no call it answers 500 with a plain
        /// text message. Otherwise it posts an incident, opens it in the browser and returns 200
        /// with no body; exceptions from the post or the browser step propagate.
        /// </summary>
        private async Task<PreparedHttpResponse> ProcessRequest(PreparedHttpRequest request)
        {
            Logger.Debug("ProcessRequest newincident");
            Logger.Debug($"Current Call count {_telephony.Calls?.Length}");
            var call = _telephony.Calls?.FirstOrDefault();
            Logger.Debug($"Current Call {call}");
            
            if (call != null)
            {
                // For incoming calls the caller is the other party; for every other direction the
                // called contact is used.
                var displayCallerParty = call.Direction == CallDirection.Incoming
                    ? call.CallerContact
                    : call.CalledContact;

                // The remote party's values win, then the chosen contact's, and an empty string is
                // used when neither is present.
                string number = call.RemoteParty?.E164 ?? displayCallerParty?.E164 ?? "";
                string displayName = call.RemoteParty?.DisplayName ?? displayCallerParty?.DisplayName ?? "";

                // JObject.FromObject turns the anonymous object's property names directly into the
                // JSON field names sent to the "incidents" endpoint, so renaming a property
                // changes the request.
                var packet = new
                {
                    request = new { number, displayName },
                    briefDescription = CallSubject(call),
                    caller = new
                    {
                        id = Settings.CurrentUserId ?? ""
                    },
                    request_attachment = CallSubject(call),
                };
                var json = JObject.FromObject(packet);

                Logger.Debug($"Incident packet {json}");
                
                var response = await Client.CreateEntityAsync("incidents", json).ConfigureAwait(false);
                // The new incident's id comes from the "id" field of the creation response.
                var newIncident = new IncidentRecordType(this, (string)response["id"]);

                await ShowRecord(newIncident, false).ConfigureAwait(false);
            }
            else
            {
                Logger.Debug("No current call to create an incident for.");
                return ResponseFromString("No current call to create an incident for.", "text/plain", HttpStatusCode.InternalServerError);
            }

            return new PreparedHttpResponse(HttpStatusCode.OK, null, null, null);
        }

        /// <summary>
        /// Builds "label: caller -&gt; called", where the label follows the call direction and each
        /// side is the contact's DisplayTel plus a bracketed DisplayName when one is set. For
        /// example, an incoming call from 100 named Desk to 200 with no name gives "Incoming call:
        /// 100 [Desk] -&gt; 200". A missing contact leaves its side blank, as in "Call:  -&gt; ".
        /// </summary>
        public string CallSubject(MergedCallModel call)
        {
            string action;
            switch (call.Direction)
            {
                case CallDirection.Incoming:
                    action = "Incoming call";
                    break;
                case CallDirection.Outgoing:
                    action = "Outgoing call";
                    break;
                case CallDirection.Internal:
                    action = "Internal call";
                    break;
                case CallDirection.Meeting:
                    action = "Meeting";
                    break;
                default:
                    action = "Call";
                    break;
            }
            // The label goes through the TranslatedString conversion before it is written into the
            // subject.
            var str = new StringBuilder((string)(TranslatedString)action);
            str.Append(": ");
            if (call.CallerContact != null)
            {
                str.Append(call.CallerContact.DisplayTel);
                if (!call.CallerContact.DisplayName.IsNullOrEmpty())
                    str.Append($" [{call.CallerContact.DisplayName}]");
            }
            str.Append(" -> ");
            if (call.CalledContact != null)
            {
                str.Append(call.CalledContact.DisplayTel);
                if (!call.CalledContact.DisplayName.IsNullOrEmpty())
                    str.Append($" [{call.CalledContact.DisplayName}]");
            }

            return str.ToString();
        }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new TopdeskConfig(this);
        }

        /// <summary>
        /// The order matters: settings must be loaded and upgraded before record types and the
        /// client are built from them. The client must exist before the current operator is
        /// fetched.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            // RecordTypes holds a deferred query, so each enumeration builds new record type
            // objects. Names are matched case-insensitively against the plural names, and
            // unrecognised names produce null and are filtered out.
            RecordTypes = Settings.EnabledRecordTypeNames
                .Select((string etn) =>
                {
                    if (etn.Equals(Api.BranchRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    {
                        return (CrmRecordType)new Api.BranchRecordType(this);
                    }

                    if (etn.Equals(Api.OperatorRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    {
                        return new Api.OperatorRecordType(this);
                    }

                    if (etn.Equals(Api.PersonRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    {
                        // Only persons carry the incident related data type, which lets person
                        // records list their incidents.
                        return new Api.PersonRecordType(this, new[] { _incidentRelatedDataType });
                    }

                    return null;
                })
                .Where(rt => rt != null);

            CreateApiClient();

            // CurrentUserId and CurrentUserBranch are set from the "operators/current" response;
            // incident creation later uses CurrentUserId as the caller id.
            var currentUserJson = await Client.GetAsync("operators/current").ConfigureAwait(false);
            Settings.CurrentUserBranch = (string)currentUserJson["branch"]["id"];
            Settings.CurrentUserId = (string)currentUserJson["id"];
            Logger.Debug("CurrentUserId=" + Settings.CurrentUserId);
        }

        /// <summary>
        /// Replaces Client with a new instance whose base address and Basic credentials come from
        /// the current Settings. The header value is the Base64 of the UTF-8 text
        /// "username:password".
        /// </summary>
        internal void CreateApiClient()
        {
            var httpClient = HttpClientFactory
                .Default
                .CreateHttpClient(callback: (HttpClientHandler inner) => CreateLoggingHttpHandler(inner));

            httpClient.BaseAddress = new Uri(Settings.ApiBaseUrl);
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                "Basic",
                Convert.ToBase64String(Encoding.UTF8.GetBytes(Settings.Username + ":" + Settings.Password)));
            Client = new Client(httpClient);
        }

        /// <summary>
        /// Without storage, default settings are used and nothing is read from or saved to a store.
        /// </summary>
        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                Settings = new TopdeskSettings();
                return;
            }

            TopdeskSettings settings = await TopdeskSettings.LoadAsync(storage).ConfigureAwait(false);
            Settings = settings;
        }

        /// <summary>
        /// Any settings version below 1 is raised to 1. Settings are saved only when such a change
        /// was made, so an up-to-date configuration is not rewritten on every load.
        /// </summary>
        private async Task UpgradeSettingsAsync()
        {
            bool upgraded = false;

            if (1 > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = 1;
                upgraded = true;
            }

            if (upgraded)
            {
                await Settings.Save().ConfigureAwait(false);
            }
        }

        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Image fields may hold a pending Task&lt;RawImage&gt;. Each such task is awaited in turn
        /// and the field is replaced by the finished image, while other values are left untouched.
        /// </summary>
        internal static async Task AwaitPhotosAsync(AddressBookRecord abr)
        {
            var fields = abr.Fields.Where(f => f.Descriptor.FieldType == FieldType.Image);
            foreach (var field in fields)
            {
                if (field.Value is Task<RawImage> taskForImage)
                {
                    var image = await taskForImage.ConfigureAwait(false);
                    field.Value = image;
                }
            }
        }

        /// <summary>
        /// A null record, or an address book record whose type is not a CrmRecordType, yields an
        /// empty array. Address book records get one action per feature flag on their record type,
        /// related data records are handled by GetRdrActions, and incident records get two show
        /// actions.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();

            if (record != null)
            {
                if (record is AddressBookRecord abr)
                {
                    if (!(abr.Type is CrmRecordType rt))
                    {
                        return actions.ToArray();
                    }

                    if (rt.SupportsShowRecord)
                    {
                        actions.Add(new AddinAction(record, action: "ShowRecord", kind: AddinActionKind.Default, url: GetPopUrl(record, false))
                        {
                            DisplayText = $"Show {rt.Name}",
                            ImageSet = GetImage(rt.Name),
                        });
                    }

                    if (rt.SupportsShowRecordInEditMode)
                    {
                        actions.Add(new AddinAction(record, action: "ShowRecordInEditMode", kind: AddinActionKind.Default, url: GetPopUrl(record, true))
                        {
                            DisplayText = $"Show {rt.Name} in edit mode",
                            ImageSet = GetImage(rt.Name),
                        });
                    }

                    if (rt.SupportsCreatePhoneActivity)
                    {
                        actions.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction)
                        {
                            DisplayText = "Create incident",
                            ImageSet = GetImage("Call")
                        });
                    }

                    if (rt.SupportsCreatePhoneActivityAndShow)
                    {
                        actions.Add(new AddinAction(record, "CreatePhoneActivityAndShow", AddinActionKind.CallAction)
                        {
                            DisplayText = "Create and show incident",
                            ImageSet = GetImage("Call")
                        });
                    }

                    if (rt.SupportsCreatePhoneActivityAndEdit)
                    {
                        actions.Add(new AddinAction(record, "CreatePhoneActivityAndEdit", AddinActionKind.CallAction)
                        {
                            DisplayText = "Create and edit incident",
                            ImageSet = GetImage("Call")
                        });
                    }
                }
                else if (record is RelatedDataRecord rdr)
                {
                    return GetRdrActions(rdr);
                }
                else if (record is Api.IncidentRecordType inc)
                {
                    // Both incident actions pass editMode true to GetPopUrl.
                    actions.Add(new AddinAction(record, action: "ShowRecord", kind: AddinActionKind.Default, url: GetPopUrl(inc, true))
                    {
                        DisplayText = "Show incident",
                        ImageSet = GetImage("Call")
                    });

                    actions.Add(new AddinAction(record, action: "ShowRecordInEditMode", kind: AddinActionKind.Default, url: GetPopUrl(inc, true))
                    {
                        DisplayText = "Create and edit incident",
                        ImageSet = GetImage("Call")
                    });
                }
            }

            return actions.ToArray();
        }


        /// <summary>
        /// Related data of any type other than the shared incident type gets no actions. A record
        /// without an Id still gets both actions, but with a null URL.
        /// </summary>
        private AddinAction[] GetRdrActions(RelatedDataRecord rdr)
        {
            if (rdr.Type.Id != _incidentRelatedDataType.Id)
            {
                return Array.Empty<AddinAction>();
            }

            return new[]
            {
                new AddinAction(rdr, "ShowRecord", AddinActionKind.Default, rdr.Id == null ? null : GetPopUrl(rdr, false) )
                {
                    DisplayText = "Show incident",
                    ImageSet = GetImage("Call"),
                },

                new AddinAction(rdr, "ShowRecordInEditMode", AddinActionKind.Default, rdr.Id == null ? null : GetPopUrl(rdr, true) )
                {
                    DisplayText = "Create and edit incident",
                    ImageSet = GetImage("Call"),
                }
            };
        }

        /// <summary>
        /// Only the two show actions are handled here; any other name, or a null action, throws
        /// NotImplementedException. Incident creation goes through DoActivityAction instead.
        /// </summary>
        public Task DoAction(AddinAction addinAction)
        {
            switch (addinAction?.Action)
            {
                case "ShowRecord":
                    return ShowRecord(addinAction.Record);

                case "ShowRecordInEditMode":
                    return ShowRecord(addinAction.Record, showInEditMode: true);
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws when GetPopUrl returns null, which happens for an empty Id or an unrecognised
        /// record kind, so callers see an exception rather than an unopened page.
        /// </summary>
        private Task ShowRecord(AddinRecord addinRecord, bool showInEditMode = false)
        {
            if (addinRecord == null)
            {
                throw new ArgumentNullException(nameof(addinRecord));
            }

            var url = GetPopUrl(addinRecord, showInEditMode);
            if (url == null)
            {
                throw new NotSupportedException($"Cannot determine url to show {addinRecord.GetType().Name} record with id {addinRecord.Id}");
            }
            Platform.Current.OpenUrlInBrowser(url);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Ids are expected as "prefix/id", and only the part after the first slash is used. A
        /// non-empty Id with no slash throws IndexOutOfRangeException. For example, Id
        /// "persons/abc" on a record type with Id "Person" gives PopBaseUrl +
        /// "person?action=show&amp;unid=abc". The editMode argument does not change the URL that is
        /// built.
        /// </summary>
        private string GetPopUrl(AddinRecord addinRecord, bool editMode)
        {
            if (string.IsNullOrEmpty(addinRecord.Id)) return null;
            string id = addinRecord.Id.Split('/')[1];

            if (addinRecord is AddressBookRecord abr)
            {
                string type = abr.Type.Id;
                return Settings.PopBaseUrl + $"{type.ToLower()}?action=show&unid={id}";
            }
            if (addinRecord is Api.IncidentRecordType)
            {
                return  Settings.PopBaseUrl + "incident?action=show&unid=" + id;
            }
            // Related data records are treated as incidents, whatever their type.
            if (addinRecord is RelatedDataRecord rdr)
            {
                return Settings.PopBaseUrl + "incident?action=show&unid=" + id;
            }
            return null;
        }

        /// <summary>
        /// Requires a CallActivityObject and an address book record, and otherwise throws
        /// NotSupportedException. The three create action names map to the show and edit flags of
        /// CreatePhoneActivity.
        /// </summary>
        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            if ((!(call is CallActivityObject callActivity))
                || !(addinAction?.Record is AddressBookRecord record))
            {
                throw new NotSupportedException();
            }

            switch (addinAction.Action)
            {
                case "CreatePhoneActivity":
                    return CreatePhoneActivity(record, callActivity);

                case "CreatePhoneActivityAndShow":
                    return CreatePhoneActivity(record, callActivity, showAfterCreate: true);

                case "CreatePhoneActivityAndEdit":
                    return CreatePhoneActivity(record, callActivity, showAfterCreate: true, showInEditMode: true);
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// The incident links the record through callerLookup, using the part of its Id after the
        /// slash. Its caller is the current operator, and its brief description and request come
        /// from the call's subject and description. The new incident is returned whether or not it
        /// is shown.
        /// </summary>
        internal async Task<AddinRecord> CreatePhoneActivity(
            AddressBookRecord record, CallActivityObject call, bool showAfterCreate = false, bool showInEditMode = false)
        {
            var incident = new
            {
                callerLookup = new
                {
                    id = record.Id.Split('/')[1]
                },
                briefDescription = call.Subject,
                caller = new
                {
                    id = Settings.CurrentUserId
                },
                request = call.Description,
            };

            var json = JObject.FromObject(incident);
            var response = await Client.CreateEntityAsync("incidents", json).ConfigureAwait(false);
            var newRecord = new IncidentRecordType(this, (string)response["id"]);

            if (showAfterCreate)
            {
                await ShowRecord(newRecord).ConfigureAwait(false);
            }

            return newRecord;
        }

        public bool SupportsDelta => true;

        /// <summary>
        /// A null parameter object throws before a cursor is created.
        /// </summary>
        public ICursor GetCursor(CursorParameters p)
        {
            return new TopdeskCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
        }

        /// <summary>
        /// Accepts only address book records and exactly one related data type, the shared incident
        /// type. It asks for offset plus limit incidents and then skips and takes locally, so
        /// offset 20 and limit 10 requests 30 and returns the last 10.
        /// </summary>
        public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
        {
            if (!(record is AddressBookRecord))
            {
                throw new NotSupportedException("Only related data of Address Book Records is supported.");
            }

            if ((relatedDataTypes == null)
                || (relatedDataTypes.Length != 1)
                || (relatedDataTypes[0].Id != _incidentRelatedDataType.Id))
            {
                throw new NotSupportedException($"The only related data type supported is Tickets.");
            }

            var personId = record.Id.Split('/')[1];
            var incidents = await this.Client.GetIncidentsAsync(personId, limit + offset).ConfigureAwait(false);

            AddinRecord[] tickets = incidents.Skip(offset).Take(limit).Select(
                (JObject j) => this._incidentRelatedDataType.GetRelatedDataRecordFromJson(j)).ToArray();

            return tickets;
        }

        /// <summary>
        /// Fetches every incident for the email address and keeps those whose time falls within
        /// StartDate and EndDate, both inclusive. Paging runs after the date filter, so Offset and
        /// Count apply to the filtered list.
        /// </summary>
        public async Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes)
        {
            if ((relatedDataTypes == null)
                || (relatedDataTypes.Length != 1)
                || (relatedDataTypes[0].Id != "IncidentRelated"))
            {
                throw new NotSupportedException("The only related data type supported is Tickets.");
            }

            var incidents = await Client.GetIncidentsByEmailAddressAsync(search.EmailAddress, int.MaxValue).ConfigureAwait(false);
            AddinRecord[] tickets = incidents.Select(
                (JObject j) => _incidentRelatedDataType.GetRelatedDataRecordFromJson(j))
                .Where((RelatedDataRecord t) => t.DateTimeUtc >= search.StartDate && t.DateTimeUtc <= search.EndDate)
                .Skip(search.Offset)
                .Take(search.Count)
                .ToArray();

            return tickets;
        }

        /// <summary>
        /// The plural names that Load recognises when it builds record types from
        /// Settings.EnabledRecordTypeNames.
        /// </summary>
        internal static string[] SupportedRecordTypeNames { get; } =
        {
            Api.BranchRecordType.PluralName,
            Api.OperatorRecordType.PluralName,
            Api.PersonRecordType.PluralName
        };
    }
}
