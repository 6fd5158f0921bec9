/*
 * Connects the host to Kustomer. Load reads and upgrades the stored settings, then builds an
 * authenticated HTTP client and the single customer record type that search, save and the cursor
 * all go through. GetActions offers two kinds of action: show actions, whose browser URLs are
 * built from the tenant subdomain, and call-logging actions. DoAction carries out the show
 * actions, and DoActivityAction logs a call by creating a conversation and adding the call
 * description to it as a note. Only new customers can be saved, while edits and deletes throw
 * NotSupportedException. Load must finish before other members are used, since Settings, Client
 * and Customers are only set there.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using CrmAddin.Kustomer.Api;
using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;
#pragma warning disable 1591

namespace CrmAddin.Kustomer
{
    [CrmAddinDescription(Author = "AB", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    public sealed class KustomerAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ICursorFeature, IModifyFeature, ISearchFeature
    {
        private const string AddinDescription = "Kustomer";

        /// <summary>
        /// Image sets keyed by type suffix, shared by every instance and filled lazily by GetImage.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages =
            new ConcurrentDictionary<string, ImageSet>();

        internal static ImageSet GetImage(string type)
        {
            // Under contention GetOrAdd may run the factory more than once, but only one result is
            // kept per key.
            return _cachedImages.GetOrAdd(type, key =>
            {
                var imgSet = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + key);
                // Falls back to the add-in's own image set only when a set exists but holds no
                // images; a null set is kept as it is.
                if (imgSet?.Images?.Any() == false)
                {
                    imgSet = ImageSet.FromResourcesOfCallingAssembly(nameof(KustomerAddin));
                }

                return imgSet;
            });
        }

        public override string Description => AddinDescription;

        internal KustomerSettings Settings { get; private set; }

        internal KustomerCustomerRecordType Customers { get; private set; }
        internal KustomerApiClient Client { get; private set; }

        /// <summary>
        /// Holds the host's number parser; the host itself is not kept.
        /// </summary>
        internal Func<string, PhoneNumber> ParseNumber { get; private set; }

        public KustomerAddin(string id, IAddinHost _host)
            : base(id)
        {
            ParseNumber = _host.ParseNumber;
        }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new KustomerConfig(this);
        }

        /// <summary>
        /// Order matters: settings must be loaded before the upgrade checks their Version, and both
        /// steps must run before InitializeClient reads UseProd2 and ApiKey.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);
            InitializeClient();

            // Customers is assigned inside the initializer, so the property and the single
            // registered record type are the same object.
            var types = new KustomerCustomerRecordType[]
            {
                Customers = new KustomerCustomerRecordType(this)
            };
            RecordTypes = types;
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // A fresh KustomerSettings starts at Version 1, which equals CurrentVersion, so
            // UpgradeSettingsAsync skips Save; that matters because Storage stays null here and
            // SaveTo throws ArgumentNullException on null storage.
            if (storage == null)
            {
                // config won't be saved if it doesn't exist
                Settings = new KustomerSettings();
            }
            else
            {
                Settings = await KustomerSettings.LoadAsync(storage).ConfigureAwait(false);
            }
        }

        private async Task UpgradeSettingsAsync()
        {
            // Only stored settings whose Version is missing (read as 0) or older reach this
            // branch; the upgrade just stamps the current version and writes it back.
            if (KustomerSettings.CurrentVersion > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = KustomerSettings.CurrentVersion;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        private void InitializeClient()
        {
            // The client captures UseProd2 (the EU data centre option) and ApiKey once, so later
            // changes to the settings do not affect this client.
            var client = HttpClientFactory.Default.CreateHttpClient(CreateLoggingHttpHandler);

            client.BaseAddress = new Uri(Settings.UseProd2
                ? KustomerSettings.ApiBaseProd2
                : KustomerSettings.ApiBaseDefault);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.ApiKey);

            Client = new KustomerApiClient(client);
        }


        public override Task Unload()
        {
            return Task.CompletedTask;
        }


        /// <summary>
        /// Image fields may hold a pending Task&lt;RawImage&gt;; each is replaced by its finished
        /// image so callers see plain values, and a failed task's exception reaches the caller.
        /// </summary>
        internal static async Task AwaitPhotosAsync(AddressBookRecord abr)
        {
            foreach (var field in abr.Fields.Where(f => f.Descriptor.FieldType == FieldType.Image))
            {
                if (field.Value is Task<RawImage> imageTask)
                {
                    var image = await imageTask.ConfigureAwait(false);
                    field.Value = image;
                }
            }
        }

        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            if (searchParameters == null)
            {
                return Array.Empty<AddressBookRecord>();
            }

            var records = await Customers.SearchAsync(searchParameters).ConfigureAwait(false);

            // Photos for all records are awaited in parallel, and each record's failure is logged
            // on its own, so one bad photo does not fail the whole search.
            if (searchParameters.WithPictures)
            {
                await Task.WhenAll(records
                    .Select(async abr =>
                    {
                        try
                        {
                            await AwaitPhotosAsync(abr).ConfigureAwait(false);
                        }
                        catch (Exception ex)
                        {
                            Logger.Exception(ex);
                        }
                    })).ConfigureAwait(false);
            }

            return records.ToArray();
        }

        /// <summary>
        /// Customer address book records get four actions and conversation records one; any other
        /// record, including address book records of another type, gets an empty array. Show URLs
        /// are computed here by GetPopUrl and may be null.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();
            if (record != null)
            {
                if (record is AddressBookRecord abr)
                {
                    if (!(abr.Type is KustomerCustomerRecordType t))
                    {
                        return actions.ToArray();
                    }

                    // The name of ShowRecord is the action key that DoAction matches on.
                    actions.Add(new AddinAction(record, nameof(ShowRecord), AddinActionKind.Default,
                            GetPopUrl(record, false))
                        {DisplayText = "Show " + t.Name, ImageSet = GetImage(t.Name)}
                    );

                    actions.Add(new AddinAction(record, AddinAction.CommonActions.ShowRecordInEditMode, AddinActionKind.Default,
                            GetPopUrl(record, true))
                        {DisplayText = "Show " + t.Name + " in edit mode", ImageSet = GetImage(t.Name)}
                    );

                    // The two conversation actions are carried out by DoActivityAction, not
                    // DoAction.
                    actions.Add(new AddinAction(record, nameof(CreatePhoneActivity), AddinActionKind.CallAction)
                        {DisplayText = "Create Conversation", ImageSet = GetImage("Conversation")}
                    );

                    actions.Add(new AddinAction(record, AddinAction.CommonActions.CreatePhoneActivityAndShow, AddinActionKind.CallAction)
                        {DisplayText = "Create and show Conversation", ImageSet = GetImage("Conversation")}
                    );
                }
                else if (record is KustomerConversationRecord conversation)
                {
                    actions.Add(new AddinAction(conversation, nameof(ShowRecord), AddinActionKind.Default,
                            GetPopUrl(conversation, false))
                        {DisplayText = "Show Conversation", ImageSet = GetImage("Conversation")}
                    );
                }
            }

            return actions.ToArray();
        }

        /// <summary>
        /// Only the two show actions are handled here; a null action or any other key throws
        /// NotSupportedException.
        /// </summary>
        public Task DoAction(AddinAction addinAction)
        {
            if (nameof(ShowRecord).Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinAction.Record);
            }
            else if (AddinAction.CommonActions.ShowRecordInEditMode.Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinAction.Record, true);
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Throws when GetPopUrl gives no URL, such as for a record with an empty Id or of an
        /// unsupported type; otherwise opens the browser and returns an already completed task.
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
                throw new NotSupportedException("Cannot determine url to show " + addinRecord.GetType().Name +
                                                " record with id " + addinRecord.Id);
            }

            Platform.Current.OpenUrlInBrowser(url);

            return Task.CompletedTask;
        }

        private string GetPopUrl(AddinRecord addinRecord, bool editMode)
        {
            // Null records and records without an Id get no URL, which ShowRecord turns into an
            // exception.
            if (string.IsNullOrEmpty(addinRecord?.Id))
            {
                return null;
            }

            if (addinRecord is AddressBookRecord abr && abr.Type is KustomerCustomerRecordType)
            {
                // Edit mode only appends /edit to the customer path; the subdomain is inserted
                // exactly as stored in settings.
                return $"https://{Settings.Subdomain}.kustomerapp.com/app/customers/{abr.Id}" +
                       (editMode ? "/edit" : "");
            }
            else if (addinRecord is KustomerConversationRecord)
            {
                // editMode has no effect for conversations.
                return $"https://{Settings.Subdomain}.kustomerapp.com/app/conversations/{addinRecord.Id}";
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The activity and the record are checked first, so a non-call activity, or a record that
        /// is not an address book record, throws before the action key is read.
        /// </summary>
        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            if (!(call is CallActivityObject) ||
                !((addinAction?.Record as AddressBookRecord) is AddressBookRecord abr))
            {
                throw new NotSupportedException();
            }

            if (nameof(CreatePhoneActivity).Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return CreatePhoneActivity(abr, (CallActivityObject) call);
            }
            else if (AddinAction.CommonActions.CreatePhoneActivityAndShow.Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return CreatePhoneActivity(abr, (CallActivityObject) call, true);
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Maps to Kustomer's direction strings; Unknown and any other value give a null Direction.
        /// </summary>
        private static string ConversationDirectionFromCallDirection(CallDirection direction)
        {
            switch (direction)
            {
                case CallDirection.Incoming:
                    return "in";
                case CallDirection.Outgoing:
                    return "out";
                case CallDirection.Unknown:
                    return null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds the conversation from the call and creates it on the given customer, then adds
        /// the call description as a note to the new conversation; the returned record carries only
        /// the new conversation id.
        /// </summary>
        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call, bool showAfterCreate = false)
        {
            var conv = new Api.Types.CreateCallConversationParams
            {
                Direction = ConversationDirectionFromCallDirection(call.Direction),
                Status = call.Completed ? "done" : "open",
                Name = call.Subject,
                Custom = new Api.Types.CallCustomParams
                {
                    StartedAt = call.Start,
                    DirectionStr = call.Direction.ToString(),
                    CalledStr = call.Called.DisplayTel,
                    CallerStr = call.Caller.DisplayTel,
                    DurationStr = call.Completed 
                        ? $"{(int)call.Duration.TotalHours}h {call.Duration.Minutes}m {call.Duration.Seconds}s"
                        : null
                }
            };

            var newConversationId = await Client.CreateConversationAsync(record.Id, conv).ConfigureAwait(false);
            await Client.TryAddNoteToConversationAsync(newConversationId, call.Description).ConfigureAwait(false);

            var newRecord = new KustomerConversationRecord(this, newConversationId);

            // The conversation already exists by the time it is shown, and nothing here removes it
            // if showing fails.
            if (showAfterCreate)
            {
                await ShowRecord(newRecord).ConfigureAwait(false);
            }
            
            return newRecord;
        }


        /// <summary>
        /// The cast throws InvalidCastException if typeId resolves to a type other than the
        /// Kustomer customer type.
        /// </summary>
        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            var type = (KustomerCustomerRecordType) FindAddressBookRecordTypeById(typeId);
            return type.GetEmptyRecord();
        }

        /// <summary>
        /// Only creating new customers is supported: a record with an Id (an edit) or of another
        /// type throws, in line with CanEditContact = false. The result is built from the customer
        /// returned by the API, not from the input record.
        /// </summary>
        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
            {
                throw new ArgumentNullException(nameof(addressBookRecord));
            }

            if (!string.IsNullOrEmpty(addressBookRecord.Id))
            {
                throw new NotSupportedException();
            }

            if (addressBookRecord.Type.Id != Customers.Id)
            {
                throw new NotSupportedException();
            }

            var customer = Customers.GetParamsFromAbr(addressBookRecord);
            var createdCustomer = await Client.CreateCustomerAsync(customer).ConfigureAwait(false);
            return Customers.GetAbrFromCustomer(false, createdCustomer);
        }

        public Task Delete(AddressBookRecord addressBookRecord)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Tells the host that the cursor delivers what changed since the stored sync time rather
        /// than always a full list.
        /// </summary>
        public bool SupportsDelta => true;

        /// <summary>
        /// Each call starts a new background fetch from the KustomerCursor constructor; a null
        /// parameter set throws.
        /// </summary>
        public ICursor GetCursor(CursorParameters p)
        {
            return new KustomerCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
        }
    }
}
