/*
 * Connects the host CRM framework to Exact Online. Load reads settings from key-value storage and
 * builds the REST client, which writes refreshed tokens back into the settings. Load then
 * registers the related-data types and turns the enabled entity names into address book record
 * types. Actions open web pages built by GetPopUrl or post communication notes through RestClient.
 * Save only creates new contacts or accounts, and GetRelatedData queries the requested related
 * types in parallel before paging the merged rows. Settings, RestClient, _relatedTypes and
 * RecordTypes are set in Load, so members that read them need Load to have run first.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Platform;

namespace CrmAddin.ExactOnline
{
    [CrmAddinDescription(Author = "DEV", Description = AddinDescription)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
    public sealed class ExactOnlineAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ICursorFeature, IModifyFeature, IRelatedDataFeature
    {
        private const string AddinDescription = "Exact Online";
        /// <summary>
        /// Shared by all instances and keyed by image type, so each resource lookup runs once per
        /// key per process. Whatever the lookup returns is cached, including null.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();
        internal const string OAuthRedirectUri = "https://callback.galnotec.net:21049/ExactOnline/";
        /// <summary>
        /// Maps each related-data record type to the class its JSON rows are deserialized into. It
        /// is filled in Load and read by GetRelatedData.
        /// </summary>
        private Dictionary<RelatedDataRecordType, Type> _relatedTypes;

        /// <summary>
        /// Regional entry hosts offered as server choices. Being expression-bodied, it returns a
        /// new array on every read.
        /// </summary>
        internal static IEnumerable<string> DefaultServers => new[]
        {
            "https://start.exactonline.be",
            "https://start.exactonline.co.uk",
            "https://start.exactonline.com",
            "https://start.exactonline.de",
            "https://start.exactonline.es",
            "https://start.exactonline.fr",
            "https://start.exactonline.nl"
        };

        internal static ImageSet GetImage(string type) =>
            _cachedImages.GetOrAdd(type, key =>
            {
                // For example, key "Task" loads the "ExactOnlineTask" resource set.
                var imageSet = ImageSet.FromResourcesOfCallingAssembly("ExactOnline" + key);
                // Falls back to the generic add-in image only when a set was found with zero
                // images. A null set makes the null-conditional comparison yield false, so null is
                // kept.
                if (imageSet?.Images?.Any() == false)
                    imageSet = ImageSet.FromResourcesOfCallingAssembly(nameof(ExactOnlineAddin));
                return imageSet;
            });

        // IRelatedDataFeature
        public bool SupportsDelta => true;

        // CrmAddinBase
        public override string Description => AddinDescription;

        /// <summary>
        /// Null until Load runs.
        /// </summary>
        internal ExactOnlineSettings Settings { get; private set; }
        /// <summary>
        /// Null until Load runs. Unload sets it back to null.
        /// </summary>
        internal ExactRestClient RestClient { get; private set; }

        public override ICrmConfiguration CreateConfiguration()
        {
            // Each call creates a new configuration object bound to this add-in instance.
            return new ExactOnlineConfig(this);
        }

        public ExactOnlineAddin(string id) : base(id)
        {
        }

        private async Task InitializeSettingsAsync(IXRIRIX.Common.Storage.IKeyValueStorage storage)
        {
            // Without storage, default settings are used and nothing is read.
            Settings = storage != null ? await ExactOnlineSettings.LoadAsync(storage).ConfigureAwait(false) : new ExactOnlineSettings();
        }

        public override async Task Load(IXRIRIX.Common.Storage.IKeyValueStorage storage)
        {
            // Order matters: the REST client is built from the server, client credentials, tokens
            // and division code in Settings, so the settings must be loaded first.
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await InitializeRestClientAsync().ConfigureAwait(false);

            // The Contacts record type below drops the last two keys in enumeration order. With
            // this insertion order those are Contact and Project, so both entries must stay last.
            _relatedTypes = new Dictionary<RelatedDataRecordType, Type>
            {
                [new RelatedDataRecordType(this, "activities/Tasks", "Task", RelatedDataKind.Activity)] = typeof(Types.RelatedTask),
                [new RelatedDataRecordType(this, "activities/CommunicationNotes", "Communication Note", RelatedDataKind.Activity)] = typeof(Types.RelatedCommNote),
                [new RelatedDataRecordType(this, "read/crm/Documents", "Document", RelatedDataKind.Child)] = typeof(Types.RelatedDocument),
                [new RelatedDataRecordType(this, "crm/Opportunities", "Opportunity", RelatedDataKind.Activity)] = typeof(Types.RelatedOpportunity),
                [new RelatedDataRecordType(this, "crm/Quotations", "Quotation", RelatedDataKind.Activity)] = typeof(Types.RelatedQuotation),
                [new RelatedDataRecordType(this, "crm/Contacts", "Contact", RelatedDataKind.Child)] = typeof(Types.RelatedContact),
                [new RelatedDataRecordType(this, "project/Projects", "Project", RelatedDataKind.Activity)] = typeof(Types.RelatedProject),
            };

            // Each enabled name becomes a creatable record type whose display name drops the last
            // character, e.g. "Contacts" becomes "Contact" and "Customers" becomes "Customer". An
            // empty name would make Substring throw.
            RecordTypes = Settings.EnabledEntityTypeNames.Select(name =>
                new AddressBookRecordType(this, name, name.Substring(0, name.Length - 1), canCreate: true, canShowInEditMode: false,
                    relatedDataRecordTypes: name != "Contacts" ?
                        _relatedTypes.Keys.ToArray() :
                        _relatedTypes.Keys.Take(_relatedTypes.Count - 2).ToArray())).ToArray();
        }

        private async Task InitializeRestClientAsync()
        {
            // The callback receives new token values from the client, stores them in Settings and
            // saves them, so the next Load starts from those tokens.
            RestClient = await ExactRestClient.CreateAsync(this, Settings.Server, Settings.ClientId, Settings.ClientSecret, Settings.Tokens, async newTokens =>
            {
                Settings.Tokens = newTokens;
                await Settings.Save().ConfigureAwait(false);
            }, Settings.DivisionCode).ConfigureAwait(false);
        }

        /// <summary>
        /// Contacts map to "Contacts". Suppliers map to "Suppliers" whatever their status. Other
        /// accounts map by status letter: S, P or C, in any case. Any other entity or status, or a
        /// type that is not enabled, returns null.
        /// </summary>
        internal AddressBookRecordType GetRecordType(Types.Entity entity)
        {
            string rtid = "";
            if (entity is Types.Contact)
            {
                rtid = "Contacts";
            }
            else if (entity is Types.Account account)
            {
                if (account.IsSupplier)
                    rtid = "Suppliers";
                else
                {
                    // A null status becomes "" and matches no case.
                    switch (account.Status?.ToUpperInvariant() ?? "")
                    {
                        case "S": rtid = "Suspects"; break;
                        case "P": rtid = "Prospects"; break;
                        case "C": rtid = "Customers"; break;
                    }
                }
            }

            if (string.IsNullOrEmpty(rtid))
                return null;

            return RecordTypes.FirstOrDefault(rt => rtid.Equals(rt.Id, StringComparison.Ordinal));
        }

        public override Task Unload()
        {
            // Calling this before Load, or a second time, does nothing because of the null check.
            RestClient?.Dispose();
            RestClient = null;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Address book records get three actions: show, create communication activity, and
        /// create-and-edit. Communication note records get show only, and other related records get
        /// show with their own icon. A null record gives an empty array.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord addinRecord)
        {
            var actions = new List<AddinAction>();

            if (addinRecord != null)
            {
                if (addinRecord is AddressBookRecord addressBookRecord)
                {
                    // The Default action carries a URL built now, which includes the client's
                    // current division.
                    actions.Add(new AddinAction(addinRecord, nameof(ShowRecord), AddinActionKind.Default, GetPopUrl(addinRecord))
                    { DisplayText = "Show " + addressBookRecord.Type.Name, ImageSet = ImageSet.FromResourcesOfCallingAssembly("ExactOnlineAddin") });

                    actions.Add(new AddinAction(addinRecord, nameof(CreatePhoneActivity), AddinActionKind.CallAction)
                    { DisplayText = "Create Communication Activity", ImageSet = ImageSet.FromResourcesOfCallingAssembly("ExactOnlineTask") });

                    actions.Add(new AddinAction(addinRecord, nameof(AddinAction.CommonActions.CreatePhoneActivityAndEdit), AddinActionKind.CallAction)
                    { DisplayText = "Create and edit Communication Activity", ImageSet = ImageSet.FromResourcesOfCallingAssembly("ExactOnlineTask") });
                }
                else
                if (addinRecord is Types.CommNoteRecord _)
                {
                    actions.Add(new AddinAction(addinRecord, nameof(ShowRecord), AddinActionKind.Default, GetPopUrl(addinRecord))
                    { DisplayText = "Show Communication Activity", ImageSet = ImageSet.FromResourcesOfCallingAssembly("ExactOnlineTask") });
                }
                else
                if (addinRecord is RelatedDataRecord relatedData)
                {
                    actions.Add(new AddinAction(addinRecord, nameof(ShowRecord), AddinActionKind.Default, GetPopUrl(addinRecord))
                    { DisplayText = "Show " + relatedData.Type.Name, ImageSet = relatedData.Icon });
                }
            }

            return actions.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            // Only ShowRecord is handled here; the call actions go through DoActivityAction.
            // Anything else, including a null action, throws NotSupportedException.
            if (nameof(ShowRecord).Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinAction.Record);
            }

            throw new NotSupportedException();
        }

        public Task ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord == null)
                throw new ArgumentNullException(nameof(addinRecord));

            var popUrl = GetPopUrl(addinRecord);
            Platform.Current.OpenUrlInBrowser(popUrl);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Builds a link into the Exact Online web UI. The host comes from Settings.Server, and the
        /// query always starts with the division. A page and an id parameter are then chosen by
        /// record kind. For example, a Customers record with id X gives /docs/CrmAccountCard.aspx
        /// with _Division_=&lt;division&gt;&amp;AccountID=X.
        /// </summary>
        private string GetPopUrl(AddinRecord addinRecord)
        {
            if (addinRecord?.Id == null)
                return null;

            // The collection from ParseQueryString URL-encodes its values in ToString, so ids and
            // the division are escaped when assigned to Query below.
            var q = HttpUtility.ParseQueryString($"_Division_={RestClient.Division}");

            // Settings.Server must be an absolute URI, or the UriBuilder constructor throws.
            var urlBuilder = new UriBuilder(Settings.Server);
            if (addinRecord is AddressBookRecord ar)
            {
                // Only Contacts open the contact card. Every other address book type is an
                // account.
                if ("Contacts".Equals(ar.Type.Id, StringComparison.Ordinal))
                {
                    urlBuilder.Path = "/docs/CrmContactCard.aspx";
                    q["_ID"] = ar.Id;
                }
                else
                {
                    urlBuilder.Path = "/docs/CrmAccountCard.aspx";
                    q["AccountID"] = ar.Id;
                }
            }
            else if (addinRecord is RelatedDataRecord rr)
            {
                // Matches on the display name, ignoring case, so these labels must stay in step
                // with the names registered in Load. An unknown name keeps the server's path and
                // adds only the division parameter.
                switch (rr.Type.Name.ToUpperInvariant())
                {
                    case "TASK":
                    case "COMMUNICATION NOTE":
                        urlBuilder.Path = "/docs/WflRequest.aspx";
                        q["ID"] = rr.Id;
                        break;
                    case "DOCUMENT":
                        urlBuilder.Path = "/docs/DocEdit.aspx";
                        q["ID"] = rr.Id;
                        break;
                    case "OPPORTUNITY":
                        urlBuilder.Path = "/docs/SFAOpportunityCard.aspx";
                        q["RecordID"] = rr.Id;
                        break;
                    case "QUOTATION":
                        urlBuilder.Path = "/docs/QuoEntryQuotation.aspx";
                        q["EntryID"] = rr.Id;
                        break;
                    case "PROJECT":
                        urlBuilder.Path = "/docs/ProProjectCard.aspx";
                        q["Project"] = rr.Id;
                        break;
                    case "CONTACT":
                        urlBuilder.Path = "/docs/CrmContactCard.aspx";
                        q["_ID"] = rr.Id;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // Records of any other kind are opened as workflow requests.
                urlBuilder.Path = "/docs/WflRequest.aspx";
                q["ID"] = addinRecord.Id;
            }

            urlBuilder.Query = q.ToString();
            return urlBuilder.ToString();
        }

        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            // Needs both a call activity and an address book record. If either is missing, it
            // throws before the action name is checked.
            if (!(call is CallActivityObject callActivity) || !(addinAction?.Record is AddressBookRecord addressBookRecord))
                throw new NotSupportedException();

            if (nameof(CreatePhoneActivity).Equals(addinAction?.Action, StringComparison.Ordinal))
                return CreatePhoneActivity(addressBookRecord, callActivity);

            if (nameof(AddinAction.CommonActions.CreatePhoneActivityAndEdit).Equals(addinAction?.Action, StringComparison.Ordinal))
                return CreatePhoneActivity(addressBookRecord, callActivity, showAfterCreate: true);

            throw new NotSupportedException();
        }

        /// <summary>
        /// Posts a communication note built from the call's start, description and subject,
        /// assigned to the current user and linked to the record. It returns a record for the new
        /// note and can open it in the browser afterwards.
        /// </summary>
        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject activity, bool showAfterCreate = false)
        {
            var commNote = new Types.RelatedCommNote
            {
                Date = activity.Start,
                Notes = activity.Description,
                Subject = activity.Subject,
                User = RestClient.MyUserId,
            };

            // For a contact, the note is linked to both the contact and its account. The account
            // comes from the record's account field, or from a server lookup when that field is
            // empty. If the lookup finds nothing, Account stays null and the note is still
            // created.
            if ("Contacts".Equals(record.Type.Id, StringComparison.Ordinal))
            {
                commNote.Contact = record.Id;
                commNote.Account = record.GetValue<string>(Types.Contact.AccountAbfd);
                if (string.IsNullOrEmpty(commNote.Account))
                {
                    Logger.Warning("Contact passed to CreatePhoneActivity does not contain Account field. Searching for the Contact before creating CommunicationNote.");
                    var datatypeContactAccount = await RestClient.GetContactAccount(record.Id).ConfigureAwait(false);
                    commNote.Account = datatypeContactAccount?.Account;
                }
            }
            else
            {
                // For every account-based type, the record id is the account id.
                commNote.Account = record.Id;
            }

            var newComm = await RestClient.CreateCommNote(commNote).ConfigureAwait(false);
            var commNoteRecord = new Types.CommNoteRecord(this, newComm.ID);

            if (showAfterCreate)
                await ShowRecord(commNoteRecord).ConfigureAwait(false);

            return commNoteRecord;
        }

        // IModifyFeature

        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            // An unknown type id throws ArgumentException. This lookup is case-sensitive, while
            // the Contacts test below ignores case.
            var addressBookRecordType = RecordTypes.FirstOrDefault(rt => rt.Id == typeId) ?? throw new ArgumentException("Cannot create that record type");

            // The fields come from an empty entity's GetABFields, so the new record has exactly
            // the descriptors that entity defines.
            if ("Contacts".Equals(typeId, StringComparison.OrdinalIgnoreCase))
                return new AddressBookRecord(addressBookRecordType, null, new Types.Contact(null).GetABFields());
            return new AddressBookRecord(addressBookRecordType, null, new Types.Account(null).GetABFields());
        }

        /// <summary>
        /// Creates only; updates and deletes are refused. Contacts need both a contact name and a
        /// company name and are attached to an account found or created by name. Other types become
        /// accounts.
        /// </summary>
        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
                throw new ArgumentNullException(nameof(addressBookRecord));

            // A record with an id already exists on the server, so it is rejected.
            if (addressBookRecord.Id != null)
                throw new NotSupportedException("Records cannot be modified");

            if (RecordTypes.All(rt => rt.Id != addressBookRecord.Type.Id))
                throw new NotSupportedException("Unsupported record type");

            Types.Entity entity;
            if ("Contacts".Equals(addressBookRecord.Type.Id, StringComparison.OrdinalIgnoreCase))
            {
                if (string.IsNullOrEmpty(addressBookRecord.ContactName))
                    throw new ArgumentException("Contact name is required");

                if (string.IsNullOrEmpty(addressBookRecord.CompanyName))
                    throw new ArgumentException("Account name is required");

                // Finds the account by exact name. Single quotes are doubled for the OData string
                // literal, e.g. O'Brien becomes 'O''Brien'. If several accounts share the name,
                // the first one returned wins.
                var contact = new Types.Contact(addressBookRecord)
                {
                    Account = (await RestClient.AccountSearch("Name eq '" + addressBookRecord.CompanyName.Replace("'", "''") + "'").ConfigureAwait(false)).FirstOrDefault()?.ID
                };
                // With no match, a new account holding only the name is created before the
                // contact.
                if (contact.Account == null)
                {
                    Logger.Warning("Creating new account record named " + addressBookRecord.CompanyName + " for new contact named " + addressBookRecord.ContactName);
                    contact.Account = (await RestClient.CreateAccount(new Types.Account
                    {
                        Name = addressBookRecord.CompanyName
                    }).ConfigureAwait(false)).ID;
                }

                entity = await RestClient.CreateContact(contact).ConfigureAwait(false);

                // assign acount to record for caller's convenience
                var accountField = addressBookRecord.Fields.FirstOrDefault(f => Types.Contact.AccountAbfd == f.Descriptor);
                // Only set when the record has that field. CreatePhoneActivity reads the same
                // field and skips its account lookup when it is filled.
                if (accountField != null)
                    accountField.Value = contact.Account;
            }
            else
            {
                // Accounts need only a company name. The message uses the type's display name,
                // e.g. "Customer name is required".
                if (string.IsNullOrEmpty(addressBookRecord.CompanyName))
                    throw new ArgumentException(addressBookRecord.Type.Name + " name is required");

                var account = new Types.Account(addressBookRecord);
                entity = await RestClient.CreateAccount(account).ConfigureAwait(false);
            }

            // The result comes from AssignId with the id the server returned for the new entity.
            return addressBookRecord.AssignId(entity.ID);
        }

        public Task Delete(AddressBookRecord addressBookRecord)
        {
            throw new NotSupportedException("Records cannot be deleted");
        }

        // ICursorFeature

        public ICursor GetCursor(CursorParameters p) => new ExactOnlineCursor(this, p);

        // IRelatedDataFeature

        public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
        {
            // Only address book records have related data; anything else gives an empty array.
            if (!(record is AddressBookRecord abr))
                return Array.Empty<AddinRecord>();

            // ConcurrentBag, because the per-type lambdas run concurrently and add rows from
            // separate continuations.
            var records = new ConcurrentBag<RelatedDataRecord>();
            await Task.WhenAll(relatedDataTypes.Select(async rdt =>
            {
                // A type that was not registered in Load throws KeyNotFoundException, which fails
                // the whole WhenAll.
                var t = _relatedTypes[rdt];
                // Quotations are keyed by QuotationID; every other type is keyed by ID.
                var idField = rdt.Name == "Quotation" ? "QuotationID" : "ID";
                // The select list is the id field plus every public instance property name of the
                // mapped class, so adding a property requests one more field.
                var selectFields = idField + "," + string.Join(",", t.GetProperties(BindingFlags.Instance | BindingFlags.Public).Select(p => p.Name));
                // A quotation can reference the record in three roles, so the filter ORs the
                // delivery, invoice and order fields. For contacts each field gets a Contact
                // suffix, e.g. DeliveryAccountContact eq guid'<id>'. Other types filter on Contact
                // or Account.
                var filter = rdt.Name == "Quotation" ?
                    $"DeliveryAccount{(abr.Type.Id == "Contacts" ? "Contact" : "")} eq guid'{abr.Id}' or InvoiceAccount{(abr.Type.Id == "Contacts" ? "Contact" : "")} eq guid'{abr.Id}' or OrderAccount{(abr.Type.Id == "Contacts" ? "Contact" : "")} eq guid'{abr.Id}'" :
                    (abr.Type.Id == "Contacts" ? "Contact" : "Account") + " eq guid'" + abr.Id + "'";
                // Each type fetches offset + limit rows, because paging is applied only after
                // merging. For example, offset 20 and limit 10 ask each type for 30 rows.
                foreach (var entity in await RestClient.GetRelatedRecordsAsync(rdt.Id, selectFields, filter, offset + limit).ConfigureAwait(false))
                {
                    // The mapped class must derive from RelatedEntity, or this cast throws.
                    Types.RelatedEntity re = (Types.RelatedEntity)entity.ToObject(t);
                    // The icon key drops spaces, so "Communication Note" looks up the
                    // "ExactOnlineCommunicationNote" resource.
                    records.Add(new RelatedDataRecord(rdt, (string)entity[idField], GetImage(rdt.Name.Replace(" ", "")),
                        re.DateField, re.TitleField, re.DescriptionField, re.OtherFields));
                }
            })).ConfigureAwait(false);
            // Sorting by type id, then record id, gives the merged rows a fixed order, so skip and
            // take cut the same page on every call.
            var relatedData = records.OrderBy(r => r.Type.Id).ThenBy(r => r.Id).Skip(offset).Take(limit).ToArray();
            return relatedData;
        }

        public Task<AddinRecord[]> GetRelatedDataBySearchParameters(IXRIRIX.Common.Core.RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes)
        {
            // Search-based lookup is not supported and always returns an empty array.
            return Task.FromResult(Array.Empty<AddinRecord>());
        }
    }
}
