/*
 * Connects an address-book add-in to a PostgreSQL contacts table and to a registry key used for
 * call control. Load must run first: it loads and upgrades settings, builds the one shared
 * connection and test-opens it, sets the single record type, records the current Outgoing value
 * and starts the registry monitor. Search builds a parameterized WHERE clause and pulls pages from
 * a MerlinCursor until enough matching records are collected, while GetCursor streams the
 * unfiltered table. Showing a record writes its Id to the Incoming value, and a changed Outgoing
 * value makes the host place a call. Unload stops the monitor.
 */
using CrmAddin.Common;
using Microsoft.Win32;
using Newtonsoft.Json;
using Npgsql;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;
using IXRIRIX.Domain.Models;

namespace CrmAddin.Merlin
{
    [CrmAddinDescription(Author = "NN", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = false, CanShowActivity = false, CanShowRecord = true)]
    [CrmAddinModifyFeatureParameters(CanAddContact = false, CanEditContact = false)]
    public sealed class MerlinAddin : CrmAddinBase, IActionFeature, ICursorFeature, ISearchFeature
    {
        /// <summary>
        /// Lowercases first so that ToTitleCase, using the current thread culture, rewrites
        /// all-caps text, e.g. "NORTH OFFICE" becomes "North Office".
        /// </summary>
        internal static string FormatName(string name) => Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(name.ToLower());
        /// <summary>
        /// Maps one row of the SelectStatement columns to fields, trimming every value and
        /// title-casing only the contact and company names; "personal" becomes Notes.
        /// Convert.ToString turns DBNull into an empty string, so null columns are dropped by the
        /// final filter along with blank ones, and the record carries only populated fields.
        /// </summary>
        internal static AddressBookField[] GetAbrFields(DataRow row) => new List<AddressBookField>
        {
            new AddressBookField(AddressBookFieldDescriptor.ContactName, FormatName(Convert.ToString(row["contact"]).Trim())),
            new AddressBookField(AddressBookFieldDescriptor.CompanyName, FormatName(Convert.ToString(row["name"]).Trim())),
            new AddressBookField(AddressBookFieldDescriptor.Phone, Convert.ToString(row["telephone"]).Trim()),
            new AddressBookField(Mobile, Convert.ToString(row["mobile"]).Trim()),
            new AddressBookField(AddressBookFieldDescriptor.Fax, Convert.ToString(row["fax"]).Trim()),
            new AddressBookField(AddressBookFieldDescriptor.Email, Convert.ToString(row["email"]).Trim()),
            new AddressBookField(AddressBookFieldDescriptor.Notes, Convert.ToString(row["personal"]).Trim()),
        }.Where(f => !string.IsNullOrWhiteSpace(f.Value as string)).ToArray();

        /// <summary>
        /// Static, so image lookups are shared by every add-in instance and done once per record
        /// type name.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();
        /// <summary>
        /// A phone-number descriptor under the name "Mobile", used for the mobile column.
        /// </summary>
        internal static AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.ButWithName("Mobile");
        /// <summary>
        /// Looks up resources named by the description plus the type, e.g. "Contact" gives
        /// "MerlinContact". It falls back to resources named "MerlinAddin" when that set is null or
        /// empty, and the fallback is cached under the type key as well.
        /// </summary>
        internal static ImageSet GetImage(string type) => _cachedImages.GetOrAdd(type, key =>
        {
            var imageSet = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + key);
            if (imageSet?.Images?.Any() != true) imageSet = ImageSet.FromResourcesOfCallingAssembly(nameof(MerlinAddin));
            return imageSet;
        });

        internal IAddinHost Host { get; private set; }
        internal MerlinSettings Settings { get; private set; }

        private const string AddinDescription = "Merlin";
        public override string Description => AddinDescription;

        /// <summary>
        /// Base query whose columns GetAbrFields reads; callers append a WHERE clause and/or "
        /// ORDER BY key".
        /// </summary>
        private const string SelectStatement = "SELECT name, telephone, contact, personal, mobile, fax, email, key FROM phone.contacts";

        private NpgsqlConnection _conn;
        /// <summary>
        /// One key holds both values: Outgoing is read on every change and Incoming is written by
        /// ShowRecord.
        /// </summary>
        private const string registryKeyPath = @"HKEY_CURRENT_USER\SOFTWARE\Kes\TAPI";
        private const string registryValueNameOutgoing = "Outgoing";
        private const string registryValueNameIncoming = "Incoming";
        private RegistryMonitor _monitor;
        /// <summary>
        /// Last Outgoing value seen; Load seeds it so that a number already present at start-up is
        /// not dialled on the first change event.
        /// </summary>
        private string _lastOutgoingNumber = "";

        public MerlinAddin(string id, IAddinHost host) : base(id) => Host = host;

        public override ICrmConfiguration CreateConfiguration() => new MerlinConfig(this);

        public override async Task Load(IKeyValueStorage storage = null)
        {
            // Order matters: the upgrade works on the loaded settings, and the connection string
            // comes from them.
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);
            await InitializeConnectionAsync(Settings.ConnectionString).ConfigureAwait(false);

            RecordTypes = new[] { new AddressBookRecordType(this, "contact", "Contact") };

            _lastOutgoingNumber = (string)Registry.GetValue(registryKeyPath, registryValueNameOutgoing, "");

            StartRegistryMonitor();
        }

        private async Task InitializeConnectionAsync(string connectionString)
        {
            // ApplicationName carries the add-in and host versions so that the server's connection
            // list identifies this client.
            var builder = new NpgsqlConnectionStringBuilder(connectionString)
            {
                ApplicationName = $"{nameof(MerlinAddin)}/{GetType().Assembly.GetName().Version} ({UcEnvironment.AppName}/{UcEnvironment.Version} {UcEnvironment.ProductCodeOrOverride})"
            };
            _conn = new NpgsqlConnection(builder.ConnectionString);
            Logger.Info($"Connection details: {builder.Username}@{builder.Host}:{builder.Port}/{builder.Database} - {builder.ApplicationName}");
            _conn.Notice += (sender, e) => Logger.Debug("Postgres notice: " + e.Notice.MessageText);
            _conn.StateChange += (sender, e) => Logger.Debug($"Postgres connection state changed from {e.OriginalState} --> {e.CurrentState}.");
            // Opens once to check the settings; Open throws on failure, which aborts Load. The
            // connection is closed only when this call was the one that opened it.
            if (TryOpenConnection()) await TryCloseConnectionAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Returns true only when this call moved the connection from Closed to Open. If it is
        /// already open or busy, it returns false, so the caller knows it does not own the close.
        /// </summary>
        internal bool TryOpenConnection()
        {
            if (_conn.State == ConnectionState.Closed)
            {
                _conn.Open();
                return _conn.State == ConnectionState.Open;
            }

            return false;
        }

        /// <summary>
        /// Close failures are logged under the caller's member name and never rethrown.
        /// </summary>
        internal async Task TryCloseConnectionAsync([CallerMemberName] string memberName = null)
        {
            try
            {
                if (_conn.State != ConnectionState.Closed)
                {
                    await _conn.CloseAsync().ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                Logger.Exception(e, memberName);
            }
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            Settings = storage is null ? new MerlinSettings() : await MerlinSettings.LoadAsync(storage).ConfigureAwait(false);
        }

        private async Task UpgradeSettingsAsync()
        {
            // Settings below version 1 are raised to 1 and saved, so this branch runs only once
            // per stored settings.
            if (1 > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = 1;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        public override Task Unload()
        {
            StopRegistryMonitor();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Continue = true makes the adapter skip the failing row and keep filling, so one bad row
        /// does not end a page.
        /// </summary>
        private void DataFillError(object sender, FillErrorEventArgs e)
        {
            e.Continue = true;
            Logger.Exception(e.Errors);
        }

        private static NpgsqlCommand BuildSearchCommand(SearchParameters searchParameters)
        {
            var command = new NpgsqlCommand();
            var selectStatement = new StringBuilder(SelectStatement).Append(" WHERE ");

            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                selectStatement.Append("key = @id AND ");
                command.Parameters.Add(new NpgsqlParameter("id", searchParameters.Id));
            }

            if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
            {
                selectStatement.Append("email ILIKE @email AND ");
                command.Parameters.Add(new NpgsqlParameter("email", "%" + searchParameters.EmailAddress + "%"));
            }

            if (searchParameters.TelephoneNumber != null)
            {
                // Interleaves wildcards between the digits so that stored separators still match,
                // e.g. "123" becomes "%1%2%3%".
                var searchText = "%" + string.Join("%", searchParameters.TelephoneNumber.SearchDigits.ToCharArray()) + "%";
                selectStatement.Append($"(telephone ILIKE @tel OR mobile ILIKE @tel OR fax ILIKE @tel ) AND ");
                command.Parameters.Add(new NpgsqlParameter($"tel", searchText));
            }

            // Each name is a prefix match against company or contact, with its own parameter n0,
            // n1, …; every name must match.
            var nonEmptyNames = searchParameters.Names.SelectNonEmptyAndTrim().ToArray();
            for (int i = 0; i < nonEmptyNames.Length; i++)
            {
                selectStatement.Append($"(name ILIKE @n{i} OR contact ILIKE @n{i} ) AND ");
                command.Parameters.Add(new NpgsqlParameter($"n{i}", nonEmptyNames[i] + "%"));
            }

            var nonEmptyOthers = searchParameters.Others.SelectNonEmptyAndTrim().ToArray();
            for (int i = 0; i < nonEmptyOthers.Length; i++)
            {
                selectStatement.Append($"personal ILIKE @o{i} AND ");
                command.Parameters.Add(new NpgsqlParameter($"o{i}", nonEmptyOthers[i] + "%"));
            }

            // Rejects a search with no criteria; with no criteria the trim below would cut into "
            // WHERE " itself.
            if (command.Parameters.Count == 0) throw new UserFriendlyException("No search parameters were provided.");

            selectStatement.Remove(selectStatement.Length - 5, 5).Append(" ORDER BY key");
            command.CommandText = selectStatement.ToString();
            return command;
        }

        /// <summary>
        /// Collects matches page by page (50 rows per page) until Offset + Count records pass the
        /// stricter PhoneNumbersMatchSearchParameters check or an empty page ends the data. Offset
        /// is applied only afterwards. With Offset 10 and Count 5, at least 15 matches are
        /// gathered, and the 11th to 15th are returned.
        /// </summary>
        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            var results = new List<AddressBookRecord>();
            using (var select = BuildSearchCommand(searchParameters))
            {
                select.Connection = _conn;
                using (var data = new NpgsqlDataAdapter(select))
                {
                    data.FillError += DataFillError;
                    using (var cursor = new MerlinCursor(this, new CursorParameters { MaxPageSize = 50 }, data))
                    {
                        while (results.Count < searchParameters.Count + searchParameters.Offset)
                        {
                            var page = await cursor.MoveNext().ConfigureAwait(false);
                            results.AddRange(page.Select(op => op.AddressBookRecord).Where(abr => abr != null && abr.PhoneNumbersMatchSearchParameters(searchParameters)));
                            // end of cursor reached
                            if (page.Length == 0) break;
                        }
                        return results.Skip(searchParameters.Offset).Take(searchParameters.Count).ToArray();
                    }
                }
            }
        }

        #region IActionFeature

        /// <summary>
        /// Offers a single show action for an address book record that has a type; any other
        /// record, or null, gets an empty array.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord record)
        {
            var ret = new List<AddinAction>();
            if (record != null)
            {
                if (record is AddressBookRecord abr)
                {
                    var abrt = abr.Type;
                    if (abrt == null) return ret.ToArray();
                    ret.Add(new AddinAction(record, nameof(ShowRecord)) { DisplayText = "Show " + abrt.Name, ImageSet = GetImage(abrt.Name), });
                }
            }
            return ret.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            // Matches ordinally and case-sensitively; a null action or any other name reaches the
            // NotSupportedException.
            if (nameof(ShowRecord)?.Equals(addinAction?.Action, StringComparison.Ordinal) == true) return ShowRecord(addinAction.Record);
            throw new NotSupportedException("Unsupported action: " + addinAction?.Action);
        }
        /// <summary>
        /// Writes the record Id to the Incoming value. Registry failures are logged and swallowed,
        /// so the returned task always completes, but a null record throws.
        /// </summary>
        private Task ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord == null) throw new ArgumentNullException(nameof(addinRecord));
            try
            {
                SetRegvalue(registryValueNameIncoming, addinRecord.Id);
            }
            catch (Exception e)
            {
                Logger.Exception(e);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Any registry failure passes straight to the caller.
        /// </summary>
        private void SetRegvalue(string Keyname, string Id)
        {
            try
            {
                Registry.SetValue(registryKeyPath, Keyname, Id);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Subscribes before Start so that no change raised once monitoring begins goes unhandled.
        /// </summary>
        private void StartRegistryMonitor()
        {
            _monitor = new RegistryMonitor(registryKeyPath);
            _monitor.RegChanged += OnRegChanged;
            _monitor.Start();
            Logger.Trace("Started Registry Watcher...");
        }

        /// <summary>
        /// Stop failures are only logged, so Unload always completes.
        /// </summary>
        private void StopRegistryMonitor()
        {
            try
            {
                if (_monitor != null)
                {
                    _monitor.Stop();
                    Logger.Trace("Stopped Registry Watcher...");
                }
            }
            catch (Exception e)
            {
                Logger.Exception(e);
            }
        }

        /// <summary>
        /// Every change under the key fires this, including ShowRecord's own Incoming writes, but
        /// only a changed, non-blank Outgoing value triggers a call. Blank values still update
        /// _lastOutgoingNumber, so "123", then "", then "123" dials twice. All exceptions are
        /// caught, since nothing can observe them from an async void handler.
        /// </summary>
        private async void OnRegChanged(object sender, EventArgs e)
        {
            try
            {
                Logger.Trace("Registry key has changed");

                string currentOutgoingNumber = (string)Registry.GetValue(registryKeyPath, registryValueNameOutgoing, "");
                Logger.Trace("Registry value of REG_SZ Outgoing is " + currentOutgoingNumber);

                if (_lastOutgoingNumber != currentOutgoingNumber)
                {
                    _lastOutgoingNumber = currentOutgoingNumber;
                    if (currentOutgoingNumber.Trim() != "")
                    {
                        Logger.Trace("Awaiting MakeCall(\"" + currentOutgoingNumber + "\")...");
                        var makeCall = await Host.MakeCall(currentOutgoingNumber, false).ConfigureAwait(false);
                        Logger.Trace("MakeCall result = " + makeCall?.Id);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
        }

        #endregion IActionFeature

        /// <summary>
        /// Logs the command type, its text and one indented line per parameter giving its name,
        /// DbType and value; a null command is ignored.
        /// </summary>
        internal static void TraceCommand(DbCommand command, [CallerMemberName] string memberName = null)
        {
            if (command == null) return;
            var commandText = new StringBuilder("Executing ")
                .Append(command.CommandType)
                .Append(" command: '")
                .Append(command.CommandText)
                .Append("' with ")
                .Append(command.Parameters?.Count ?? 0)
                .Append(" parameters");
            for (int i = 0; i < (command.Parameters?.Count ?? 0); i++)
                commandText.AppendLine().Append("    ")
                    .Append(command.Parameters[i].ParameterName).Append(" (")
                    .Append(command.Parameters[i].DbType).Append(") = ")
                    .Append(command.Parameters[i].Value);
            Logger.Trace(commandText.ToString(), memberName);
        }

        #region ICursorFeature

        public bool SupportsDelta => true;

        /// <summary>
        /// Unlike Search, this uses the unfiltered query in key order on the shared connection,
        /// with paging left to MerlinCursor and p.
        /// </summary>
        public ICursor GetCursor(CursorParameters p)
        {
            var adapter = new NpgsqlDataAdapter(SelectStatement + " ORDER BY key", _conn);
            adapter.FillError += DataFillError;
            return new MerlinCursor(this, p, adapter);
        }

        #endregion ICursorFeature
    }
}
