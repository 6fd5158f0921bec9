/*
 * Connects the host's CRM add-in framework to a GoldMine client. Load reads the stored
 * credentials, upgrades their version, registers the single CONTACT1 record type and opens a
 * GoldmineClient, and Unload disposes that client. Search turns the framework's search parameters
 * into a SQL WHERE clause and runs it through the client. It then maps each row to an address book
 * record and filters, sorts and pages the results in memory. Record ids are JSON objects holding
 * AccountNo and RecId: queries and history entries use the account number, while opening a contact
 * uses the record id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using CrmAddin.Goldmine.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Goldmine
{
    /// <summary>
    /// The modify flags allow adding but not editing contacts, which matches Save rejecting any
    /// record that already has an id.
    /// </summary>
    [CrmAddinDescription(Author = "DEV", Description = AddinDescription)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
    public sealed class GoldmineAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ICursorFeature, IModifyFeature, ISearchFeature
    {
        private const string AddinDescription = "GoldMine";
        
        public override string Description => AddinDescription;

        /// <summary>
        /// Null until Load runs, and replaced on every Load.
        /// </summary>
        internal GoldmineSettings Settings { get; private set; }

        /// <summary>
        /// Created in Load from the stored credentials and disposed in Unload; searches, actions,
        /// Save and cursors all go through it.
        /// </summary>
        internal GoldmineClient ApiClient { get; private set; }

        public override ICrmConfiguration CreateConfiguration() => new GoldmineConfig(this);

        public GoldmineAddin(string id) : base(id) { }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // With no storage the defaults are used, and they already carry CurrentVersion, so the
            // upgrade step that follows does nothing.
            Settings = storage==null? new GoldmineSettings() : await GoldmineSettings.LoadAsync(storage).ConfigureAwait(false);
        }
        
        private async Task UpgradeSettingsAsync()
        {
            // if we have a future version of the config, upgrade. Place future upgrade tasks in this function.
            if (GoldmineSettings.CurrentVersion > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                // Only settings read from an existing stored entry can carry a lower Version, and
                // LoadAsync records their storage, so Save has somewhere to write.
                Settings.Version = GoldmineSettings.CurrentVersion;
                await Settings.Save().ConfigureAwait(false);
            }
        }
        
        internal Contact1RecordType Contact1RecordType { get; private set; }

        public override async Task Load(IKeyValueStorage storage)
        {
            // Settings must be in place first, because the upgrade step and the client constructor
            // both read them.
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);
            Contact1RecordType = new Contact1RecordType(this);
            RecordTypes = new[] {Contact1RecordType};
            
            // The credentials are copied at load time, so later edits on the settings page take
            // effect only after Load runs again.
            ApiClient = new GoldmineClient(Settings.User, Settings.Password);
        }

        public override Task Unload()
        {
            // ApiClient is left null, so Load has to run again before any call that uses the
            // client.
            ApiClient?.Dispose();
            ApiClient = null;
            return Task.CompletedTask;
        }
        
        /// <summary>
        /// Image fields may hold a pending Task&lt;RawImage&gt;; each one is awaited in turn and
        /// replaced by its finished image, so callers see plain values.
        /// </summary>
        internal static async Task AwaitPhotosAsync(AddressBookRecord abr)
        {
            foreach (var field in abr.Fields.Where(f => f.Descriptor.FieldType == FieldType.Image))
            {
                if (field.Value is Task<RawImage> bitmapOperation)
                {
                    var bitmap = await bitmapOperation.ConfigureAwait(false);
                    field.Value = bitmap;
                }
            }
        }

        public Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            // A null search yields an empty result instead of an unfiltered query over all
            // contacts.
            if (searchParameters == null)
                return Task.FromResult(Array.Empty<AddressBookRecord>());

            var sql = BuildSql(searchParameters);

            // Every row matching the SQL is fetched, and paging happens only after the phone check
            // and the sort by contact name; with Offset 20 and Count 10, results 21 to 30 of the
            // sorted list are returned.
            return Task.FromResult(ApiClient.QueryAndFetchAll(sql)
                .Select(row => Contact1RecordType.AbrFromContact(row))
                .Where(abr => abr.PhoneNumbersMatchSearchParameters(searchParameters))
                .OrderBy(abr => abr.ContactName)
                .Skip(searchParameters.Offset)
                .Take(searchParameters.Count)
                .ToArray());
        }
        
        private static (string AccountNo, string RecId) ParseJsonId(string id)
        {
            // ID format is:
            // {
            //   "AccountNo": "...",
            //   "RecId": "..."
            // }
            var jObject = JObject.Parse(id);
            // A key missing from the JSON comes back as null; input that is not valid JSON makes
            // JObject.Parse throw.
            return ((string) jObject["AccountNo"], (string) jObject["RecId"]);
        }
        
        /// <summary>
        /// Every condition ends in " AND " and the tail is trimmed at the end; with no conditions
        /// the trailing "WHERE " is removed as well.
        /// </summary>
        private static string BuildSql(SearchParameters searchParameters)
        {
            var sql = new StringBuilder(Constants.SelectContact1);

            sql.Append("WHERE ");

            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                var (accountNo, _) = ParseJsonId(searchParameters.Id);
                // Only the account number narrows the query, and the RecId part is ignored; single
                // quotes are doubled so the value stays inside its SQL literal.
                sql.Append($"ACCOUNTNO = '{accountNo.Replace("'", "''")}' AND ");
            }

            if (!String.IsNullOrWhiteSpace(searchParameters.EmailAddress?.Trim()))
            {
                // Matches any primary e-mail address that contains the trimmed text.
                sql.Append($"PRIMARYEMAIL.EMAILADDRESS LIKE '%{searchParameters.EmailAddress.Trim().Replace("'", "''")}%' AND ");
            }

            if (!string.IsNullOrEmpty(searchParameters.TelephoneNumber?.SearchDigits))
            {
                // Search digits "123" become "1%2%3", so the LIKE pattern '%1%2%3%' also matches
                // numbers stored with spaces, dashes or brackets between the digits.
                var digits = string.Join("%", searchParameters.TelephoneNumber.SearchDigits.AsEnumerable()).Replace("'", "''");
                sql.Append("(");
                // A number matches if any of the contact's phone fields matches, so those fields
                // are joined by OR inside one bracket.
                foreach (var field in Constants.Contact1PhoneFields)
                {
                    sql.Append($"{field} LIKE '%{digits}%' OR ");
                }

                // remove last OR if it was added
                if(sql.ToString(sql.Length - 4, 4) == " OR ")
                    sql.Remove(sql.Length - 4, 4);
                
                sql.Append(") AND ");
            }

            // Each name adds its own AND group, so every given name must appear in either the
            // contact or the company; "Smith" yields (CONTACT1.CONTACT LIKE '%Smith%' OR
            // CONTACT1.COMPANY LIKE '%Smith%').
            foreach (var n in searchParameters.Names?.Where(n => !string.IsNullOrWhiteSpace(n)).Select(n => n.Trim().Replace("'", "''")) ?? Enumerable.Empty<string>())
            {
                sql.Append($"(CONTACT1.CONTACT LIKE '%{n}%' OR CONTACT1.COMPANY LIKE '%{n}%') AND ");
            }

            // Each place must appear in at least one address field, and every given place must
            // match.
            foreach (var p in searchParameters.Places?.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim().Replace("'", "''")) ?? Enumerable.Empty<string>())
            {
                sql.Append("(");
                foreach (var field in Constants.Contact1AddressFields)
                {
                    sql.Append($"{field} LIKE '%{p}%' OR ");
                }
 
                // remove last OR if it was added
                if(sql.ToString(sql.Length - 4, 4) == " OR ")
                    sql.Remove(sql.Length - 4, 4);
                
                sql.Append(") AND ");
            }

            foreach (var w in searchParameters.Others?.Where(w => !string.IsNullOrWhiteSpace(w)).Select(w => w.Trim().Replace("'", "''")) ?? Enumerable.Empty<string>())
            {
                // Other terms are matched against department, title and primary web address.
                sql.Append($"(DEPARTMENT LIKE '%{w}%' OR TITLE LIKE '%{w}%' OR PRIMARYWEB.WEBSITEADDRESS LIKE '%{w}%') AND ");
            }

            // remove last AND if it was added
            if (sql.ToString(sql.Length - 5, 5) == " AND ") 
                sql.Remove(sql.Length - 5, 5);

            // remove WHERE if no condition was added
            if (sql.ToString(sql.Length - 6, 6) == "WHERE ")
                sql.Remove(sql.Length - 6, 6);

            // With only the name "Smith" given, the result is the base select, then "WHERE " and
            // the single name group, with no trailing AND.
            return sql.ToString();
        }

        public Task ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord == null)
                throw new ArgumentNullException(nameof(addinRecord));

            if (addinRecord is AddressBookRecord abr)
            {
                var (_, recId) = ParseJsonId(addinRecord.Id);
                
                // A record with a null type or any type other than CONTACT1 falls through to the
                // NotSupportedException below.
                switch (abr.Type?.Id)
                {
                    case "CONTACT1":
                        ApiClient.OpenContact(recId);
                        return Task.CompletedTask;
                }
            }
            
            throw new NotSupportedException("Cannot show the given type of record.");
        }

        public AddinAction[] GetActions(AddinRecord record)
        {
            List<AddinAction> l = new List<AddinAction>();
            if (record != null)
            {
                if (record is AddressBookRecord abr)
                {
                    // Only CONTACT1 records get actions; any other record, or null, yields an
                    // empty array.
                    if ("CONTACT1" != abr.Type.Id) return l.ToArray();
                    l.Add(new AddinAction(record, nameof(ShowRecord))
                        {DisplayText = "Show " + abr.Type.Name, ImageSet = ImageSet.FromResourcesOfCallingAssembly("GoldmineContact")});
                    l.Add(new AddinAction(record, nameof(CreatePhoneActivity), AddinActionKind.CallAction)
                    {
                        DisplayText = $"Create phone activity",
                        ImageSet = ImageSet.FromResourcesOfCallingAssembly("GoldmineCall")
                    });
                    // This action uses the shared action name, which DoActivityAction matches by
                    // its literal string "CreatePhoneActivityAndShow".
                    l.Add(new AddinAction(record, AddinAction.CommonActions.CreatePhoneActivityAndShow, AddinActionKind.CallAction)
                    {
                        DisplayText = $"Create and show phone activity",
                        ImageSet = ImageSet.FromResourcesOfCallingAssembly("GoldmineCall")
                    });
                }
            }
            return l.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            // Only ShowRecord is handled here; the phone actions need call data and arrive through
            // DoActivityAction instead.
            if (nameof(ShowRecord).Equals(addinAction?.Action, StringComparison.Ordinal))
                return ShowRecord(addinAction.Record);
            throw new NotSupportedException();
        }

        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            // Both an actual call and an address book record are required, because the history
            // entry needs the call's direction, duration and text as well as the contact's account
            // number.
            if (!(call is CallActivityObject callActivityObject) || !(addinAction?.Record is AddressBookRecord record))
                throw new NotSupportedException();

            if (nameof(CreatePhoneActivity).Equals(addinAction?.Action, StringComparison.Ordinal))
                return CreatePhoneActivity(record, callActivityObject);
            
            if ("CreatePhoneActivityAndShow".Equals(addinAction?.Action, StringComparison.Ordinal))
                return CreatePhoneActivity(record, callActivityObject, true);

            throw new NotSupportedException();
        }

        internal Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call, bool showAfterCreate = false)
        {
            // Calls whose direction is neither incoming nor outgoing keep the plain "C" code and
            // the subject "Call".
            var codeType = "C";
            var subject = "Call";
            if (CallDirection.Incoming == call.Direction)
            {
                codeType = "CI";
                subject = "Incoming call";
            }
            else if (CallDirection.Outgoing == call.Direction)
            {
                codeType = "CO";
                subject = "Outgoing call";
            }
            
            var oc = $" (oc:{record.ContactName})";
            if(string.IsNullOrWhiteSpace(record.ContactName))
                oc = String.Empty;
            // The suffix adds 6 characters to the name, so "Incoming call" (13) with a
            // 62-character name gives 81 and falls back to plain "Call"; a 61-character name still
            // fits.
            if(subject.Length + oc.Length > 80)
                subject = "Call";
            else
                subject += oc;
            
            var (accountNo, _) = ParseJsonId(record.Id);
            
            var histId = ApiClient.InsertHistory(
                accountNo,
                codeType,
                call.Duration,
                subject,
                $"<HTML><BODY><DIV>{HttpUtility.HtmlEncode(call.Description).Replace(Environment.NewLine, "<BR>")}</DIV></BODY></HTML>");

            if (showAfterCreate)
                ApiClient.OpenHistoryItem(histId);

            // The history entry is not handed back as a record; callers always receive null.
            return Task.FromResult<AddinRecord>(null);
        }

        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            if (typeId != Contact1RecordType.Id)
                throw new NotSupportedException("Cannot create records of the given type.");
            // An empty record is built by mapping a null contact row.
            return Contact1RecordType.AbrFromContact(null);
        }

        public Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
                throw new ArgumentNullException(nameof(addressBookRecord));

            // Only new records, with no id, can be saved.
            if (!String.IsNullOrEmpty(addressBookRecord.Id))
                throw new NotSupportedException(); //adds only for now

            var contact = Contact1RecordType.AbrToContact(addressBookRecord);
            var newContact = ApiClient.WriteContact(contact);
            // The contact returned by WriteContact is mapped back, so the caller receives the
            // record as GoldMine stored it.
            return Task.FromResult(Contact1RecordType.AbrFromContact(newContact));
        }

        public Task Delete(AddressBookRecord addressBookRecord)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// No change tracking is offered, so the framework has to read all contacts through
        /// GetCursor.
        /// </summary>
        public bool SupportsDelta => false;

        /// <summary>
        /// Each call starts a new cursor, whose background read of all contacts begins at once.
        /// </summary>
        public ICursor GetCursor(CursorParameters p) => 
            new GoldmineCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
    }
}
