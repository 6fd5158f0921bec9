/*
 * Exposes a configurable SQL Server, OLE DB or ODBC table as a searchable address book, with a
 * record action that opens a configured URI. Load reads and upgrades the settings, test-runs the
 * configured query on a new connection, then sorts the configured columns into email, phone, name,
 * address and other descriptor groups. Search runs BuildSearchCommand through a provider-specific
 * adapter, pages through the rows 100 at a time and turns each row into a record with CreateAbr.
 * The connection field is shared by every query and is closed after each one unless the settings
 * ask to stay connected.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;


using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using CrmAddin.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Generic.GenericDB
{
    [CrmAddinDescription(Author = "XYZ", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = false, CanShowActivity = false, CanShowRecord = true)]
    public sealed class GenericDBAddin : CrmAddinBase, IActionFeature, ICursorFeature, ISearchFeature
    {
        /// <summary>
        /// Image sets keyed by record type name, built on first request and shared by all
        /// instances.
        /// </summary>
        static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

        const string AddinDescription = "Generic Data Source";
        DbConnection _connection;

        internal static ImageSet GetImage(string type)
        {
            // Looks for a resource named "GenericDB" plus the type; if none is found or it has no
            // images, it falls back to the resource named after this class.
            return _cachedImages.GetOrAdd(type, key =>
            {
                var imageSet = ImageSet.FromResourcesOfCallingAssembly("GenericDB" + key);
                if (imageSet?.Images?.Any() != true)
                    imageSet = ImageSet.FromResourcesOfCallingAssembly(nameof(GenericDBAddin));
                return imageSet;
            });
        }

        /// <summary>
        /// Builds an unopened connection of the provider named in the settings. The provider name
        /// must match one of the three case labels exactly; any other non-empty name throws
        /// NotSupportedException.
        /// </summary>
        internal static DbConnection CreateConnection(GenericDBSettings settings)
        {
            if (string.IsNullOrEmpty(settings.Provider))
                throw new ArgumentException(@"Provider has not been set.");

            // The ##USERNAME## and ##PASSWORD## placeholders let the credentials live in their own
            // settings fields instead of in the connection string text.
            var connectionString = settings.ConnectionString
                .Replace("##USERNAME##", settings.Username)
                .Replace("##PASSWORD##", settings.Password);

            switch (settings.Provider)
            {
                case "SQL Server":
                    return new SqlConnection(connectionString);
                case "OLE DB":
                    return new OleDbConnection(connectionString);
                case "ODBC":
                    return new OdbcConnection(connectionString);
                default:
                    throw new NotSupportedException("Provider not supported: " + settings.Provider);
            }
        }

        public override string Description => AddinDescription;

        internal GenericDBSettings Settings { get; private set; }

        /// <summary>
        /// Column named by the field whose descriptor type is "Id"; if several fields have that
        /// type, the last one wins. It is the key for Id searches and for each record's Id.
        /// </summary>
        internal string IdColumn { get; private set; }

        /// <summary>
        /// All non-Id descriptors in settings order; CreateAbr reads exactly these columns from
        /// each row.
        /// </summary>
        internal AddressBookFieldDescriptor[] Descriptors { get; private set; }

        internal AddressBookFieldDescriptor[] EmailDescriptors { get; private set; }

        internal AddressBookFieldDescriptor[] PhoneDescriptors { get; private set; }

        internal AddressBookFieldDescriptor[] NameDescriptors { get; private set; }

        internal AddressBookFieldDescriptor[] AddressDescriptors { get; private set; }

        internal AddressBookFieldDescriptor[] OtherDescriptors { get; private set; }

        public GenericDBAddin(string id) : base(id) { }

        public override ICrmConfiguration CreateConfiguration() => new GenericDBConfig(this);

        /// <summary>
        /// The order matters: settings must exist before the connection can be built, and
        /// RecordTypes and the descriptor arrays, which Search and CreateAbr read, are set only
        /// after the test query.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            await InitializeConnectionAsync().ConfigureAwait(false);

            RecordTypes = new[] { new AddressBookRecordType(this, "GenericDBRecord", "Record", false) };

            InitializeDescriptors();
        }

        async Task InitializeConnectionAsync()
        {
            // The handler only traces state changes, which shows when
            // CloseConnectionIfNotStayingConnected and CreateAdapterAsync close and reopen the
            // connection.
            _connection = CreateConnection(Settings);
            _connection.StateChange += (sender, e) => Logger.Trace($"Connection was {e.OriginalState}, now {e.CurrentState}.");

            // The "Test" caller name labels this query in the trace and fill-error logs. Filling
            // at most one row checks that the connection string and query work, so a bad
            // configuration fails Load.
            using var adapter = await CreateAdapterAsync(new SearchParameters(), "Test").ConfigureAwait(false);
            using var testResult = new DataTable();
            adapter.Fill(0, 1, testResult);
            Logger.Info($"Successfully opened connection and executed query for {testResult.Columns.Count} columns.");

            CloseConnectionIfNotStayingConnected();
        }

        async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // A null storage gives default settings, which are never loaded from or saved to a
            // store.
            if (storage == null)
                Settings = new GenericDBSettings();
            else
                Settings = await GenericDBSettings.LoadAsync(storage).ConfigureAwait(false);
        }

        async Task UpgradeSettingsAsync()
        {
            // Settings below version 1 are stamped as version 1 and saved, so this runs only once
            // per store.
            if (Settings.Version < 1)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");

                Settings.Version = 1;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        void InitializeDescriptors()
        {
            var emailDescriptors = new List<AddressBookFieldDescriptor>();
            var phoneDescriptors = new List<AddressBookFieldDescriptor>();
            var nameDescriptors = new List<AddressBookFieldDescriptor>();
            var addressDescriptors = new List<AddressBookFieldDescriptor>();
            var otherDescriptors = new List<AddressBookFieldDescriptor>();
            var allDescriptors = new List<AddressBookFieldDescriptor>();
            // Each configured field becomes one descriptor, except the Id field, which only sets
            // IdColumn.
            foreach (var field in Settings.Fields)
            {
                if (field.DescriptorTypeName == "Id")
                {
                    IdColumn = field.ColumnName;
                    continue;
                }

                var fieldType = FieldType.Text;
                // Spaces are removed and case is ignored, so a value written as "X Y" matches the
                // enum name XY. Names that don't parse become Custom.
                if (!Enum.TryParse<FieldWellKnownName>(field.DescriptorTypeName.Replace(" ", ""),
                    true, out var fowkn))
                {
                    fowkn = FieldWellKnownName.Custom;
                }
                switch (fowkn)
                {
                    case FieldWellKnownName.Email:
                        fieldType = FieldType.Email;
                        break;
                    case FieldWellKnownName.Phone:
                    case FieldWellKnownName.Fax:
                        fieldType = FieldType.Phone;
                        break;
                    case FieldWellKnownName.Picture:
                        fieldType = FieldType.Image;
                        break;
                }

                var descriptor = new AddressBookFieldDescriptor(field.ColumnName, fieldType, fowkn,
                    field.DescriptorName);
                allDescriptors.Add(descriptor);
                // Email-typed descriptors go into the local phoneDescriptors list and Phone or Fax
                // ones into emailDescriptors. The assignments at the end pair them back, so
                // EmailDescriptors gets the Email ones and PhoneDescriptors the Phone and Fax
                // ones.
                if (fieldType == FieldType.Email)
                    phoneDescriptors.Add(descriptor);
                else if (fieldType == FieldType.Phone)
                    emailDescriptors.Add(descriptor);
                else
                {
                    // Descriptors whose well-known name is in none of the three helper sets and
                    // isn't Custom stay in Descriptors only: they appear in records but no search
                    // criterion matches on them.
                    if (CrmAddin.Common.Helpers.NameFwkns.Contains(fowkn))
                        nameDescriptors.Add(descriptor);
                    else if (CrmAddin.Common.Helpers.AddressFwkns.Contains(fowkn))
                        addressDescriptors.Add(descriptor);
                    else if (CrmAddin.Common.Helpers.OtherFwkns.Contains(fowkn) || fowkn == FieldWellKnownName.Custom)
                        otherDescriptors.Add(descriptor);
                }
            }

            Descriptors = allDescriptors.ToArray();
            EmailDescriptors = phoneDescriptors.ToArray();
            PhoneDescriptors = emailDescriptors.ToArray();
            NameDescriptors = nameDescriptors.ToArray();
            AddressDescriptors = addressDescriptors.ToArray();
            OtherDescriptors = otherDescriptors.ToArray();
        }

        public override Task Unload() => Task.CompletedTask;

        /// <summary>
        /// Returns at most Count records after skipping the first Offset matches. The connection is
        /// closed in the finally block unless StayConnected is set.
        /// </summary>
        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            try
            {
                var results = new List<AddressBookRecord>();
                if (searchParameters == null)
                    return results.ToArray();

                using var resultSet = new DataTable();
                using var adapter = await CreateAdapterAsync(searchParameters).ConfigureAwait(false);
                // BuildSearchCommand returns null when a criterion is given but no column of that
                // kind is configured, and that search then yields no records.
                if (adapter.SelectCommand == null)
                    return Array.Empty<AddressBookRecord>();

                // start counts the rows fetched so far and is the offset of the next page.
                var start = adapter.Fill(0, 100, resultSet);
                Logger.Trace($"Checking {start} potential results");
                var numberOfRecordsNotConsidered = 0;
                // With a Count of zero or less the loop never runs and the result is empty.
                while (0 < resultSet.Rows.Count && results.Count < searchParameters.Count)
                {
                    for (var row = 0; row < resultSet.Rows.Count; ++row)
                    {
                        var abr = CreateAbr(resultSet.Rows[row], searchParameters.WithPictures);
                        // Offset counts only rows that pass the phone check. For example, with
                        // Offset 5 and Count 10, the first 5 passing rows are skipped and the next
                        // 10 are returned.
                        if (!abr.PhoneNumbersMatchSearchParameters(searchParameters))
                            continue;
                        if (numberOfRecordsNotConsidered < searchParameters.Offset)
                        {
                            ++numberOfRecordsNotConsidered;
                            continue;
                        }
                        results.Add(abr);
                        if (results.Count >= searchParameters.Count)
                            return results.ToArray();
                    }

                    // A page shorter than 100 rows means the query has no more rows, so no further
                    // Fill is made.
                    if (resultSet.Rows.Count < 100)
                        break;
                    // Rows are cleared so the next Fill loads only the new page into the table.
                    resultSet.Rows.Clear();
                    Logger.Trace("Next page...");
                    start += adapter.Fill(start, 100, resultSet);
                }

                return results.ToArray();
            }
            finally
            {
                CloseConnectionIfNotStayingConnected();
            }
        }

        /// <summary>
        /// Returns an adapter whose SelectCommand comes from BuildSearchCommand. caller defaults to
        /// the calling member's name and labels the trace and fill-error logs.
        /// </summary>
        internal async Task<DbDataAdapter> CreateAdapterAsync(SearchParameters searchParameters, [CallerMemberName] string caller = "")
        {
            // A broken connection is closed first, so the following check reopens it.
            if (_connection.State == ConnectionState.Broken)
                _connection.Close();
            if (_connection.State == ConnectionState.Closed)
                await _connection.OpenAsync().ConfigureAwait(false);

            // The command builder is used only for QuoteIdentifier, which gives each provider its
            // own quoting of column names.
            DbDataAdapter adapter;
            DbCommandBuilder builder;
            if (_connection is SqlConnection sqlConnection)
            {
                adapter = new SqlDataAdapter(string.Empty, sqlConnection);
                builder = new SqlCommandBuilder((SqlDataAdapter)adapter);
            }
            else if (_connection is OleDbConnection oleDbConnection)
            {
                adapter = new OleDbDataAdapter(string.Empty, oleDbConnection);
                builder = new OleDbCommandBuilder((OleDbDataAdapter)adapter);
            }
            else if (_connection is OdbcConnection odbcConnection)
            {
                adapter = new OdbcDataAdapter(string.Empty, odbcConnection);
                builder = new OdbcCommandBuilder((OdbcDataAdapter)adapter);
            }
            else
                return null;
            adapter.SelectCommand = BuildSearchCommand(searchParameters, builder);
            TraceCommand(adapter.SelectCommand, caller);

            // Rows that fail to convert are logged with their values and skipped (Continue), so
            // one bad row doesn't abort the whole page.
            adapter.FillError += (sender, e) =>
            {
                Logger.Exception(e.Errors, caller + ": " + string.Join("; ", e.Values.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture))));
                e.Continue = true;
            };

            return adapter;
        }

        /// <summary>
        /// Converts the text id to the CLR type matching the Id column's DbType using the current
        /// culture; for example, "42" with Int32 gives int 42. A non-numeric id for a numeric type
        /// throws, and any type not listed is passed through as the string.
        /// </summary>
        static object GetIdAs(string id, DbType dbType)
        {
            switch (dbType)
            {
                case DbType.Byte:
                    return byte.Parse(id);
                case DbType.Decimal:
                    return decimal.Parse(id);
                case DbType.Double:
                    return double.Parse(id);
                case DbType.Guid:
                    return Guid.Parse(id);
                case DbType.Int16:
                    return short.Parse(id);
                case DbType.Int32:
                    return int.Parse(id);
                case DbType.Int64:
                    return long.Parse(id);
                case DbType.SByte:
                    return sbyte.Parse(id);
                case DbType.Single:
                    return float.Parse(id);
                case DbType.UInt16:
                    return ushort.Parse(id);
                case DbType.UInt32:
                    return uint.Parse(id);
                case DbType.UInt64:
                    return ulong.Parse(id);
                case DbType.VarNumeric:
                    return long.Parse(id);
                default:
                    return id;
            }
        }

        /// <summary>
        /// Builds a parameterized command from the configured query. Each criterion group adds a
        /// clause ORing its columns, the groups are joined with AND, and a group given with no
        /// matching descriptors makes the method return null.
        /// </summary>
        internal DbCommand BuildSearchCommand(SearchParameters searchParameters, DbCommandBuilder builder)
        {
            var command = _connection.CreateCommand();

            var filter = new StringBuilder();

            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                if (string.IsNullOrEmpty(IdColumn))
                    return null;
                // An IdColumnType that isn't a DbType name makes both the parameter type String
                // and the value the raw id string.
                if (!Enum.TryParse(Settings.IdColumnType, out DbType paramType))
                    paramType = DbType.String;
                var value = Enum.TryParse(Settings.IdColumnType, out DbType dbType)
                    ? GetIdAs(searchParameters.Id, dbType)
                    : searchParameters.Id;

                var idColumn = Settings.AutomaticallyQuoteIdentifiers ? builder.QuoteIdentifier(IdColumn) : IdColumn;

                AddCondition(command, filter, new[] { idColumn }, "{0} = {1} OR ", new[] { value },
                    paramType);
            }

            // CaseInsensitiveLike can supply its own format, with {0} as the column and {1} as the
            // parameter. The trailing " OR " is required, because AddCondition strips the last
            // four characters of each clause.
            var opFormatString = $"{Settings.CaseInsensitiveLike.OrDefaultIfNullOrWhiteSpace("{0} LIKE {1}")} OR ";

            if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
            {
                if (EmailDescriptors.Length == 0)
                    return null;

                var idColumns = EmailDescriptors.Select(d => Settings.AutomaticallyQuoteIdentifiers ? builder.QuoteIdentifier(d.Id) : d.Id);
                AddCondition(command, filter, idColumns, opFormatString,
                    new[] { "%" + searchParameters.EmailAddress.ToUpper() + "%" });
            }

            if (!string.IsNullOrEmpty(searchParameters.TelephoneNumber?.SearchDigits))
            {
                if (PhoneDescriptors.Length == 0)
                    return null;

                var idColumns = PhoneDescriptors.Select(d => Settings.AutomaticallyQuoteIdentifiers ? builder.QuoteIdentifier(d.Id) : d.Id);
                if (Settings.FuzzyTelSearch)
                {
                    // Puts a wildcard between the digits so formatting characters stored in the
                    // column are skipped; for example, digits "123" give the pattern "%1%2%3%".
                    var digits = string.Join("%", searchParameters.TelephoneNumber.SearchDigits.ToCharArray());
                    AddCondition(command, filter, idColumns, opFormatString, new[] { "%" + digits + "%" });
                }
                else
                {
                    // Without fuzzy search the E164 form must equal the stored value exactly.
                    AddCondition(command, filter, idColumns,
                        "{0} = {1} OR ", new[] { searchParameters.TelephoneNumber.E164 });
                }
            }

            // Names and places are prefix matches ("SMI" becomes "SMI%"), while email and other
            // words match anywhere in the column.
            var names = searchParameters.Names
                .SelectNonEmptyAndTrim()
                .Select(n => n.ToUpper() + "%")
                .ToArray();
            if (names.Length > 0)
            {
                if (NameDescriptors.Length == 0)
                    return null;

                var idColumns = NameDescriptors.Select(d => Settings.AutomaticallyQuoteIdentifiers ? builder.QuoteIdentifier(d.Id) : d.Id);
                AddCondition(command, filter, idColumns, opFormatString, names);
            }

            var places = searchParameters.Places
                .SelectNonEmptyAndTrim()
                .Select(p => p.ToUpper() + "%")
                .ToArray();
            if (places.Length > 0)
            {
                if (AddressDescriptors.Length == 0)
                    return null;

                var idColumns = AddressDescriptors.Select(d => Settings.AutomaticallyQuoteIdentifiers ? builder.QuoteIdentifier(d.Id) : d.Id);
                AddCondition(command, filter, idColumns, opFormatString, places);
            }

            var others = searchParameters.Others
                .SelectNonEmptyAndTrim()
                .Select(w => "%" + w.ToUpper() + "%")
                .ToArray();
            if (others.Length > 0)
            {
                if (OtherDescriptors.Length == 0)
                    return null;

                var idColumns = OtherDescriptors.Select(d => Settings.AutomaticallyQuoteIdentifiers ? builder.QuoteIdentifier(d.Id) : d.Id);
                AddCondition(command, filter, idColumns, opFormatString, others);
            }

            // Removes the " AND " left after the last clause by AddCondition.
            if (filter.Length > 5 && filter.ToString(filter.Length - 5, 5) == " AND ")
                filter.Remove(filter.Length - 5, 5);
            var query = Settings.Query;
            // A ##FILTER## placeholder is always replaced, with an empty string when there are no
            // criteria. Otherwise the filter is appended with AND if the query already contains "
            // WHERE " (with spaces on both sides), or with WHERE if it doesn't.
            if (query.Contains("##FILTER##"))
            {
                query = query.Replace("##FILTER##", filter.ToString());
            }
            else if (filter.Length > 0)
            {
                if (query.Contains(" WHERE "))
                    query += " AND " + filter.ToString();
                else
                    query += " WHERE " + filter.ToString();
            }
            command.CommandText = query;

            return command;
        }

        void AddCondition(DbCommand command, StringBuilder query, IEnumerable<string> columns, string opFormatString, object[] values, DbType paramType = DbType.String)
        {
            for (var valueIndex = 0; valueIndex < values.Length; ++valueIndex)
            {
                var paramName = Settings.ParameterName;
                // Named parameters get the current parameter count as a suffix, so each value gets
                // a distinct name that all of its columns share.
                if (!Settings.UsePositionalParameters)
                    paramName += command.Parameters.Count;

                query.Append('(');
                foreach (var column in columns)
                {
                    query.AppendFormat(opFormatString, column, paramName);
                    // Positional placeholders are filled in order of appearance, so one parameter
                    // with the same value is added for each column occurrence.
                    if (Settings.UsePositionalParameters)
                    {
                        var param = command.CreateParameter();
                        param.ParameterName = paramName;
                        param.Value = values[valueIndex];
                        param.DbType = paramType;
                        command.Parameters.Add(param);
                    }
                }

                if (!Settings.UsePositionalParameters)
                {
                    var param = command.CreateParameter();
                    param.ParameterName = paramName;
                    param.Value = values[valueIndex];
                    param.DbType = paramType;
                    command.Parameters.Add(param);
                }

                // Drops the final " OR " (four characters) and closes the clause.
                query.Remove(query.Length - 4, 4).Append(") AND ");
            }
        }

        /// <summary>
        /// Logs the command text, every parameter with its type and value, and the connection state
        /// and data source; each null part is reported as such instead of throwing.
        /// </summary>
        static void TraceCommand(DbCommand cmd, [CallerMemberName] string memberName = "")
        {
            var sb = new StringBuilder("About to execute ");
            sb.Append(cmd?.CommandText != null ? $"'{cmd.CommandText}'" : "null command");
            sb.Append(" with ");
            if (cmd?.Parameters != null)
            {
                sb.Append($"{cmd.Parameters.Count} parameters: [");
                foreach (DbParameter p in cmd.Parameters)
                {
                    sb.Append($"{p.ParameterName} ({p.DbType}) = {p.Value}; ");
                }

                sb.Append(']');
            }
            else
            {
                sb.Append("null parameters");
            }

            sb.Append(" on ");
            sb.Append(cmd?.Connection != null
                ? $"{cmd.Connection.State} connection to '{cmd.Connection.DataSource}'"
                : "null connection");
            sb.Append("...");
            Logger.Trace(sb.ToString(), memberName);
        }

        /// <summary>
        /// Builds a record from one row, reading only image columns when pictures are asked for. A
        /// column that fails to read is logged and left out, and the record is still built from the
        /// remaining fields.
        /// </summary>
        internal AddressBookRecord CreateAbr(DataRow row, bool withPictures)
        {
            var fields = new List<AddressBookField>();
            foreach (var d in Descriptors.Where(d => d.FieldType != FieldType.Image || withPictures))
            {
                try
                {
                    var value = row[d.Id];
                    if (d.FieldType == FieldType.Image)
                    {
                        RawImage image = null;
                        // Images come as raw bytes or as base64 text. An empty value or an
                        // absolute URL adds the field with a null image.
                        if (value is byte[] imageAsBytes && imageAsBytes.Length > 0)
                        {
                            image = new RawImage(imageAsBytes);
                        }
                        else if (value is string imageAsString && imageAsString.Length > 0)
                        {
                            if (Uri.TryCreate(imageAsString, UriKind.Absolute, out _))
                            {
                                Logger.Warning("Getting image from URL is not supported.");
                            }
                            else
                            {
                                // A data URI keeps only the part after the first comma; for
                                // example, "data:image/png;base64,AAAA" is decoded from "AAAA".
                                if (imageAsString.StartsWith("data:image"))
                                    imageAsString = imageAsString.Substring(imageAsString.IndexOf(',') + 1);

                                image = new RawImage(Convert.FromBase64String(imageAsString));
                            }
                        }

                        fields.Add(new AddressBookField(d, image));
                    }
                    else
                        fields.Add(new AddressBookField(d, Convert.ToString(value)));
                }
                catch (Exception ex)
                {
                    Logger.Error($"Failed to read column: {d.Id}: {ex}".AddSuffix("."));
                }
            }

            // The record id is the IdColumn value as text and the record takes the first record
            // type.
            return new AddressBookRecord(RecordTypes.First(), Convert.ToString(row[IdColumn]), fields.ToArray());
        }

        /// <summary>
        /// Offers a single ShowRecord action for address book records and none for any other record
        /// type. The URL argument is set only when PopUri, with ##ID## replaced, parses as an
        /// absolute URI that isn't a file.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();
            if (record != null)
            {
                var abr = record as AddressBookRecord;
                if (abr != null)
                {
                    var uri = Settings.PopUri?.Replace("##ID##", record.Id);
                    if (!string.IsNullOrEmpty(uri) && Uri.TryCreate(uri, UriKind.RelativeOrAbsolute, out var parsedUri))
                        actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, parsedUri.IsAbsoluteUri && !parsedUri.IsFile ? parsedUri.ToString() : null)
                        {
                            DisplayText = "Show " + abr.Type.Name,
                            ImageSet = GetImage(abr.Type.Name)
                        });
                    else
                        actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default)
                        {
                            DisplayText = "Show " + abr.Type.Name,
                            ImageSet = GetImage(abr.Type.Name)
                        });
                }
            }

            return actions.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            // Repeats the ##ID## substitution of GetActions. A URI that can't be parsed gives
            // NotSupportedException.
            var uri = Settings.PopUri.Replace("##ID##", addinAction.Record.Id);
            if (string.IsNullOrEmpty(uri) || !Uri.TryCreate(uri, UriKind.RelativeOrAbsolute, out var parsedUri))
            {
                throw new NotSupportedException();
            }
            // Absolute web URIs open in the browser. Relative or file URIs are started through the
            // shell, so the operating system's handler for that path or command opens them.
            if (parsedUri.IsAbsoluteUri && !parsedUri.IsFile)
                Platform.Current.OpenUrlInBrowser(uri);
            else
                Process.Start(new ProcessStartInfo(uri) { UseShellExecute = true });

            return Task.CompletedTask;
        }

        public bool SupportsDelta => false;

        /// <summary>
        /// Each cursor gets this addin and its parameters; a null parameter object throws.
        /// </summary>
        public ICursor GetCursor(CursorParameters p)
        {
            return new GenericDBCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
        }

        /// <summary>
        /// Leaving the connection open when StayConnected is set lets later queries reuse it.
        /// Otherwise CreateAdapterAsync reopens it on the next query.
        /// </summary>
        internal void CloseConnectionIfNotStayingConnected()
        {
            if (!Settings.StayConnected)
                _connection?.Close();
        }
    }
}
