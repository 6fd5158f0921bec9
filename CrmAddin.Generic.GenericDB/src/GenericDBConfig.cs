/*
 * Builds and drives the settings form for a database-backed contact source: the constructor
 * creates every control once, LoadConfig copies stored settings into them, and SaveConfig copies
 * them back and persists them. UpdateSettings is the single path from controls to the shared
 * _currentSettings object, and the table and field listing helpers call it first so that each
 * connection they open reflects what is on screen. Listing fields fills the field map's column
 * list, and the GuessMaps handler then pairs unmapped descriptors with columns by name matching.
 * LoadConfig must run before any other member that reads or writes _currentSettings, because
 * nothing else creates it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Generic.GenericDB
{
    public class GenericDBConfig : CrmConfiguration
    {
        /// <summary>
        /// Choices for the provider list; the provider change handler compares the selection
        /// against the first entry to decide between named and positional parameters.
        /// </summary>
        internal static readonly string[] Providers = new[] { "SQL Server", "OLE DB", "ODBC", };

        /// <summary>
        /// Choices for the id column type; each string is a member name of System.Data.DbType, and
        /// "String" is the default used when nothing is chosen.
        /// </summary>
        internal static readonly string[] DbTypes = new[]
        {
            "String", "Guid", "Int16", "Int32", "Int64",
            "UInt16", "UInt32", "UInt64", "Byte", "SByte",
            "Decimal", "Single", "Double", "VarNumeric",
        };

        private readonly List<BaseControl> _controls = new List<BaseControl>();
        /// <summary>
        /// ToArray hands out a copy, so callers cannot add to or reorder the list that
        /// CreateControls filled.
        /// </summary>
        public override BaseControl[] Controls => _controls.ToArray();

        /// <summary>
        /// Descriptor names here are the keys MapField searches by, so they must equal the spaced
        /// form that MapFromWellKnownName derives from enum names, for example "ContactType"
        /// becoming "Contact Type".
        /// </summary>
        private static readonly FieldMap.Mapping[] BuiltInMappings =
        {
            new FieldMap.Mapping { DescriptorName = "Id", DescriptorTypeName = "Id", Custom = false },
            new FieldMap.Mapping { DescriptorName = "Company Name", DescriptorTypeName = "Company Name", Custom = false },
            new FieldMap.Mapping { DescriptorName = "Contact Name", DescriptorTypeName = "Contact Name", Custom = false },
            new FieldMap.Mapping { DescriptorName = "Title", DescriptorTypeName = "Title", Custom = false },
            new FieldMap.Mapping { DescriptorName = "First Name", DescriptorTypeName = "First Name", Custom = false },
            new FieldMap.Mapping { DescriptorName = "Last Name", DescriptorTypeName = "Last Name", Custom = false },
            new FieldMap.Mapping { DescriptorName = "Phone", DescriptorTypeName = "Phone", Custom = false },
            new FieldMap.Mapping { DescriptorName = "Fax", DescriptorTypeName = "Fax", Custom = false },
            new FieldMap.Mapping { DescriptorName = "Email", DescriptorTypeName = "Email", Custom = false },
            new FieldMap.Mapping { DescriptorName = "Website", DescriptorTypeName = "Website", Custom = false },
            new FieldMap.Mapping { DescriptorName = "Notes", DescriptorTypeName = "Notes", Custom = false },
            new FieldMap.Mapping { DescriptorName = "Contact Type", DescriptorTypeName = "Contact Type", Custom = false },
            new FieldMap.Mapping { DescriptorName = "Job Title", DescriptorTypeName = "Job Title", Custom = false },
            new FieldMap.Mapping { DescriptorName = "Department", DescriptorTypeName = "Department", Custom = false },
            new FieldMap.Mapping { DescriptorName = "Address", DescriptorTypeName = "Address", Custom = false },
            new FieldMap.Mapping { DescriptorName = "Building", DescriptorTypeName = "Building", Custom = false },
            new FieldMap.Mapping { DescriptorName = "Street", DescriptorTypeName = "Street", Custom = false },
            new FieldMap.Mapping { DescriptorName = "City", DescriptorTypeName = "City", Custom = false },
            new FieldMap.Mapping { DescriptorName = "State", DescriptorTypeName = "State", Custom = false },
            new FieldMap.Mapping { DescriptorName = "County", DescriptorTypeName = "County", Custom = false },
            new FieldMap.Mapping { DescriptorName = "Postal Code", DescriptorTypeName = "Postal Code", Custom = false },
            new FieldMap.Mapping { DescriptorName = "Country", DescriptorTypeName = "Country", Custom = false },
            new FieldMap.Mapping { DescriptorName = "Picture", DescriptorTypeName = "Picture", Custom = false },
        };

        /// <summary>
        /// Second-pass substring hints tried against column names with spaces and hyphens removed,
        /// case-insensitively; the first key found inside the name decides. For example "Mobile-No"
        /// becomes "MobileNo", which contains "mobile" and no other key, so it guesses Phone.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, FieldWellKnownName> ExtraGuesses = new Dictionary<string, FieldWellKnownName>
        {
            ["type"] = FieldWellKnownName.ContactType,
            ["company"] = FieldWellKnownName.CompanyName,
            ["contact"] = FieldWellKnownName.ContactName,
            ["name"] = FieldWellKnownName.ContactName,
            ["surname"] = FieldWellKnownName.LastName,
            ["familyName"] = FieldWellKnownName.LastName,
            ["givenName"] = FieldWellKnownName.FirstName,
            ["tel"] = FieldWellKnownName.Phone,
            ["cell"] = FieldWellKnownName.Phone,
            ["mobile"] = FieldWellKnownName.Phone,
            ["web"] = FieldWellKnownName.Website,
            ["url"] = FieldWellKnownName.Website,
            ["homepage"] = FieldWellKnownName.Website,
            ["www"] = FieldWellKnownName.Website,
            ["photo"] = FieldWellKnownName.Picture,
            ["avatar"] = FieldWellKnownName.Picture,
            ["thumbnail"] = FieldWellKnownName.Picture,
            ["logo"] = FieldWellKnownName.Picture,
        };

        public GenericDBConfig(GenericDBAddin addin) : base(addin)
        {
            // Controls are built once per instance; their values are filled in later by
            // LoadConfig.
            CreateControls();
        }

        private void CreateControls()
        {
            _provider = new OptionList(Providers) { Label = "Provider" };
            // The handler reads _usePositionalParameters and _parameterName, which are created
            // further down this method, so it relies on no selection event firing before
            // CreateControls finishes.
            _provider.ItemSelectedChanged += (sender, e) =>
            {
                if (e.Item.Selected)
                {
                    // SQL Server gets named parameters with an "@p" prefix, while OLE DB and ODBC
                    // get positional "?" markers, so the positional option is forced off and
                    // locked only for SQL Server.
                    if ("SQL Server".Equals(e.Item.Value))
                    {
                        _usePositionalParameters.Selected = false;
                        _usePositionalParameters.Enabled = false;
                        _parameterName.Value = "@p";
                    }
                    else
                    {
                        _usePositionalParameters.Enabled = true;
                        _usePositionalParameters.Selected = true;
                        _parameterName.Value = "?";
                    }
                }
            };
            _connectionString = new TextBox { Label = "Connection string" };
            _connStrTip = new Tip { Value = "##USERNAME## and ##PASSWORD## are replaced with the values below." };
            _username = new TextBox { Label = "Username" };
            _password = new TextBox { Label = "Password", IsPassword = true, };
            _listTables = new Button { Label = "List tables" };
            _listTables.Clicked += async (sender, e) => { await ListTablesAsync().ConfigureAwait(true); };
            _tables = new OptionList(Enumerable.Empty<string>()) { Label = "Table", ListType = OptionList.OptionListType.ComboBox };
            // The query is replaced only while the query box is enabled; ListFieldsAsync disables
            // it while it selects a table itself, so a user-written query is not overwritten by a
            // generated SELECT.
            _tables.ItemSelectedChanged += (sender, e) => { if (e.Item.Selected && _query.Enabled) { _query.Value = "SELECT * FROM [" + e.Item.Label + "]"; } };
            try
            {
                // Tries to create a multi-line text box by reflection from a referenced assembly;
                // any failure along the way, such as the reference not being found (which passes
                // null to Assembly.Load) or a failed cast, lands in the catch and falls back to a
                // plain TextBox.
                _query = (TextBox)Activator
                    .CreateInstance(
                        Assembly.Load(Assembly.GetExecutingAssembly().GetReferencedAssemblies().FirstOrDefault(a => a.Name == "UC.Common"))
                        .GetType("UC.Common.CrmAddin.MultiLineTextBox"));
            }
            catch
            {
                _query = new TextBox();
            }
            _query.Label = "Query";
            _listFields = new Button { Label = "List fields" };
            _listFields.Clicked += async (sender, e) => { await ListFieldsAsync().ConfigureAwait(true); };
            // Shared status line: both listing helpers clear it, then report a count or an error
            // message in it.
            _error = new Tip { Value = "" };
            _fields = new FieldMap(BuiltInMappings, Enumerable.Empty<string>());
            // Guessing runs only when the field map raises this event; it works on whatever
            // columns the last field listing loaded.
            _fields.GuessMappings += GuessMaps;
            _popping = new Tip { Value = "Show Record Action", IsSubHeading = true, };
            _popUri = new TextBox { Label = "File or URL to open" };
            _popTip = new Tip { Value = "##ID## is replaced with the record id." };
            _advanced = new Tip { Value = "Advanced", IsSubHeading = true, };
            _stayConnected = new OptionButton { Label = "Stay connected" };
            _usePositionalParameters = new OptionButton { Label = "Use positional parameters" };
            _parameterName = new TextBox { Label = "Parameter name" };
            _autoQuoteIdentifiers = new OptionButton { Label = "Use quoted identifiers" };
            _fuzzyTelSearch = new OptionButton { Label = "Use fuzzy telephone number searching" };
            _idColumnType = new OptionList(DbTypes) { Label = "Id field type", Value = "String" };
            _caseInsensitiveLikeExpr = new TextBox { Label = "Case-insensitive compare" };
            _controls.Clear();
            // The order of this array is the order in which Controls returns the controls.
            _controls.AddRange(new BaseControl[]
            {
                _provider, _connectionString, _connStrTip,
                _username, _password, _listTables, _tables, _query, _listFields, _error, _fields,
                _popping, _popUri, _popTip,
                _advanced, _fuzzyTelSearch, _stayConnected, _autoQuoteIdentifiers, _usePositionalParameters, _parameterName, _caseInsensitiveLikeExpr, _idColumnType,
            });
        }

        private OptionList _provider;
        private TextBox _connectionString;
        private Tip _connStrTip;
        private TextBox _username;
        private TextBox _password;
        private Button _listTables;
        private OptionList _tables;
        private TextBox _query;
        private Button _listFields;
        private Tip _error;
        private FieldMap _fields;
        private Tip _popping;
        private TextBox _popUri;
        private Tip _popTip;
        private Tip _advanced;
        private OptionButton _stayConnected;
        private OptionButton _usePositionalParameters;
        private TextBox _parameterName;
        private OptionButton _autoQuoteIdentifiers;
        private OptionButton _fuzzyTelSearch;
        private OptionList _idColumnType;
        private TextBox _caseInsensitiveLikeExpr;

        /// <summary>
        /// Null until LoadConfig runs; UpdateSettings, SaveConfig and both listing helpers
        /// dereference it.
        /// </summary>
        private GenericDBSettings _currentSettings;

        /// <summary>
        /// Overwrites every setting from the current control values, including Fields, so whatever
        /// was in _currentSettings before is lost; LoadConfig captures the saved field list before
        /// calling anything that reaches this method.
        /// </summary>
        private void UpdateSettings()
        {
            _currentSettings.Provider = _provider.Text;
            _currentSettings.ConnectionString = _connectionString.Value;
            _currentSettings.Username = _username.Value;
            _currentSettings.Password = _password.Value;
            _currentSettings.StayConnected = _stayConnected.Selected;
            _currentSettings.ParameterName = _parameterName.Value.OrDefaultIfNullOrWhiteSpace("?");
            _currentSettings.UsePositionalParameters = _usePositionalParameters.Selected;
            _currentSettings.AutomaticallyQuoteIdentifiers = _autoQuoteIdentifiers.Selected;
            _currentSettings.FuzzyTelSearch = _fuzzyTelSearch.Selected;
            _currentSettings.IdColumnType = (_idColumnType.Value as string).OrDefaultIfNullOrWhiteSpace("String");
            _currentSettings.CaseInsensitiveLike = _caseInsensitiveLikeExpr.Value.OrDefaultIfNullOrWhiteSpace("{0} LIKE {1}");
            // Only mappings that carry a column name are kept, so descriptors left unmapped are
            // not persisted.
            _currentSettings.Fields = _fields.Mappings.Where(map => !string.IsNullOrEmpty(map.ColumnName)).ToArray();
            _currentSettings.PopUri = _popUri.Value;
            _currentSettings.Query = _query.Value;
        }

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // Controls are copied into the settings first so that unsaved edits are included in
            // what is stored.
            UpdateSettings();
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // A null storage gives a fresh default settings object instead of loading.
            if (storage == null)
            {
                _currentSettings = new GenericDBSettings();
            }
            else
            {
                _currentSettings = await GenericDBSettings.LoadAsync(storage).ConfigureAwait(false);
            }
            // Controls are filled before the listing calls below because those calls run
            // UpdateSettings, which would otherwise build the connection from empty controls.
            _provider.Value = _currentSettings.Provider;
            _connectionString.Value = _currentSettings.ConnectionString;
            _username.Value = _currentSettings.Username;
            _password.Value = _currentSettings.Password;
            _stayConnected.Selected = _currentSettings.StayConnected;
            _parameterName.Value = _currentSettings.ParameterName;
            _usePositionalParameters.Selected = _currentSettings.UsePositionalParameters;
            _autoQuoteIdentifiers.Selected = _currentSettings.AutomaticallyQuoteIdentifiers;
            _fuzzyTelSearch.Selected = _currentSettings.FuzzyTelSearch;
            _idColumnType.Value = _currentSettings.IdColumnType.OrDefaultIfNullOrWhiteSpace("String");
            _caseInsensitiveLikeExpr.Value = _currentSettings.CaseInsensitiveLike;
            _popUri.Value = _currentSettings.PopUri;
            _query.Value = _currentSettings.Query;
            // Taken now because ListTablesAsync and ListFieldsAsync both call UpdateSettings,
            // which replaces _currentSettings.Fields with the still-empty on-screen mappings.
            var savedFields = _currentSettings.Fields;
            // Tables are listed only when a connection string exists, so a blank configuration
            // opens no connection.
            if (!string.IsNullOrEmpty(_currentSettings.ConnectionString))
            {
                await ListTablesAsync().ConfigureAwait(true);
            }
            if (!string.IsNullOrEmpty(_currentSettings.Query))
            {
                // Listing fields is awaited, so the columns arrive before the mapping loop below
                // runs against the field map.
                await ListFieldsAsync().ConfigureAwait(true);
            }
            // Saved mappings with no column or the "(none)" placeholder are skipped. A saved
            // descriptor that is already in the map gets its column restored, and any other
            // descriptor is appended as a whole mapping.
            foreach (var map in (savedFields ?? new FieldMap.Mapping[0]).Where(map => !string.IsNullOrEmpty(map.ColumnName) && !"(none)".Equals(map.ColumnName, StringComparison.OrdinalIgnoreCase)))
            {
                var fromFields = _fields.Mappings.FirstOrDefault(m => m.DescriptorName == map.DescriptorName);
                if (fromFields == null)
                {
                    _fields.Mappings.Add(map);
                }
                else
                {
                    fromFields.ColumnName = map.ColumnName;
                }
            }
        }

        /// <summary>
        /// Opens a short-lived connection from the current control values, reads the provider's
        /// "Tables" schema collection and rebuilds the table list; every failure is logged and
        /// shown in the status line instead of being thrown.
        /// </summary>
        private async Task ListTablesAsync()
        {
            try
            {
                _error.Value = "";
                UpdateSettings();
                using (var conn = GenericDBAddin.CreateConnection(_currentSettings))
                {
                    await conn.OpenAsync().ConfigureAwait(true);
                    using (var dt = conn.GetSchema("Tables"))
                    {
                        // The set drops duplicate names that the schema may return, for example
                        // the same table name under two schemas.
                        var sortedTableNames = new HashSet<string>();
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            sortedTableNames.Add((string)dt.Rows[i]["TABLE_NAME"]);
                        }
                        // The current selection is remembered before the items are cleared, so the
                        // same table stays selected after the list is rebuilt if it still exists.
                        string currentTable = _tables.Text ?? "";
                        _tables.Items.Clear();
                        foreach (var tableName in sortedTableNames)
                        {
                            _tables.Items.Add(new OptionList.ListItem(tableName, tableName, currentTable.Equals(tableName), _tables));
                        }
                    }
                    // The count is taken from the rebuilt list, so duplicates are counted once.
                    _error.Value = string.Format("{0} tables found.", _tables.Items.Count);
                }
            }
            catch (Exception e)
            {
                Logger.Exception(e);
                _error.Value = "Unable to list tables: " + e.Message;
            }
        }

        /// <summary>
        /// Runs the query text once to learn its column names, refills the field map's column list
        /// and, if no table is selected yet, tries to select the table the query reads from.
        /// </summary>
        private async Task ListFieldsAsync()
        {
            try
            {
                _error.Value = "";
                UpdateSettings();
                using (var conn = GenericDBAddin.CreateConnection(_currentSettings))
                {
                    await conn.OpenAsync().ConfigureAwait(true);
                    using (var cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = _query.Value;
                        // KeyInfo asks the provider for key and base-table metadata, which
                        // GetSchemaTable reads below; SingleRow limits what is fetched, and
                        // CloseConnection closes the connection when the reader is disposed.
                        using (var sr = await cmd.ExecuteReaderAsync(CommandBehavior.CloseConnection | CommandBehavior.KeyInfo | CommandBehavior.SingleRow))
                        {
                            var sortedColumnNames = new HashSet<string>();
                            for (int i = 0; i < sr.FieldCount; i++)
                            {
                                sortedColumnNames.Add(sr.GetName(i));
                            }
                            // The "(none)" entry goes first as the placeholder for unmapped
                            // descriptors, and the real column names follow, de-duplicated and
                            // sorted.
                            _fields.DatabaseColumns.Clear();
                            _fields.DatabaseColumns.Add("(none)");
                            foreach (var columnName in sortedColumnNames.OrderBy(n => n))
                            {
                                _fields.DatabaseColumns.Add(columnName);
                            }
                            // One is subtracted so the "(none)" placeholder is not counted; a
                            // query returning Id, Name and Email reports "3 fields found."
                            _error.Value = string.Format("{0} fields found.", _fields.DatabaseColumns.Count - 1);
                            // directly update Table selector based on main table in query
                            string table = Convert.ToString(_tables.Value);
                            // Table guessing happens only when the user has not already picked a
                            // table.
                            if (string.IsNullOrEmpty(table))
                            {
                                try
                                {
                                    using (var st = sr.GetSchemaTable())
                                    {
                                        // The first row of the schema table describes the first
                                        // result column; its BaseTableName, when the provider
                                        // fills it, is taken as the query's main table.
                                        table = Convert.ToString(st.Rows[0]["BaseTableName"]);
                                    }
                                }
                                catch (Exception e)
                                {
                                    Logger.Warning("Failed to guess base table from schema table: " + e.ToString());
                                }
                                try
                                {
                                    // Text fallback: everything after the first " FROM " is taken
                                    // and bracket and quote characters are trimmed from both ends,
                                    // so "SELECT * FROM [Contacts]" yields "Contacts". A match
                                    // below happens only when the whole remainder equals a listed
                                    // table name.
                                    if (string.IsNullOrEmpty(table))
                                    {
                                        int fromPos = _query.Value.IndexOf(" FROM ", StringComparison.OrdinalIgnoreCase);
                                        if (fromPos != -1)
                                        {
                                            table = _query.Value.Substring(fromPos + 6).Trim(new[] { '[', ']', '`', '\'', '"' });
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    Logger.Warning("Failed to guess table from query text: " + e.ToString());
                                }
                                if (!string.IsNullOrEmpty(table))
                                {
                                    var tableItem = _tables.Items.FirstOrDefault(li => (li.Label ?? "").Equals(table, StringComparison.OrdinalIgnoreCase));
                                    if (tableItem != null)
                                    {
                                        // Disabling the query box makes the table selection
                                        // handler skip its query rewrite, so the query that was
                                        // just run stays as typed.
                                        _query.Enabled = false;
                                        tableItem.Selected = true;
                                        _query.Enabled = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Exception(e);
                _error.Value = "Unable to list fields: " + e.Message;
            }
        }

        /// <summary>
        /// Runs in three steps: exact and enum-based name matches, then the looser ExtraGuesses
        /// hints, then removal of custom mappings left without a column.
        /// </summary>
        private void GuessMaps(object sender, EventArgs e)
        {
            // A mapping counts as unmapped when it has no column, has "(none)", or names a column
            // the last listing did not return. The query is lazy, so mappings filled during the
            // loops drop out of it at once and are never overwritten.
            var unmapped = _fields.Mappings.Where(m => string.IsNullOrEmpty(m.ColumnName) || "(none)".Equals(m.ColumnName, StringComparison.OrdinalIgnoreCase) || !_fields.DatabaseColumns.Contains(m.ColumnName, StringComparer.OrdinalIgnoreCase));
            // Also lazy: each loop re-evaluates it, so a column already assigned during the first
            // pass is not offered again in the second.
            var availColNames = _fields.DatabaseColumns.Where(c => !_fields.Mappings.Any(m => c.Equals(m.ColumnName, StringComparison.OrdinalIgnoreCase)));
            // perform well-known mappings on column names
            foreach (var columnName in availColNames)
            {
                // A column named exactly "ID" in any case is always tied to the built-in Id
                // descriptor.
                if ("ID".Equals(columnName, StringComparison.OrdinalIgnoreCase))
                {
                    MapField(unmapped, "Id", columnName, false);
                }
                else
                {
                    var fieldWkn = GuessFieldWellKnownName(columnName);
                    MapFromWellKnownName(unmapped, fieldWkn, columnName);
                }
            }
            // perform generic mapping
            foreach (var columnName in availColNames)
            {
                var fieldWkn = GuessFieldWellKnownNameExtra(columnName);
                MapFromWellKnownName(unmapped, fieldWkn, columnName);
            }
            // remove any custom mappings with no field/blank
            for (int i = _fields.Mappings.Count - 1; i >= 0; i--)
            {
                if (_fields.Mappings[i].Custom)
                {
                    if (string.IsNullOrEmpty(_fields.Mappings[i].ColumnName) || "(none)".Equals(_fields.Mappings[i].ColumnName, StringComparison.OrdinalIgnoreCase))
                    {
                        _fields.Mappings.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Turns an enum guess into a descriptor name by inserting a space at each
        /// lowercase-to-uppercase boundary, so "CompanyName" becomes "Company Name". Phone, Fax and
        /// Email allow extra custom mappings, so a second phone-like column is kept as its own
        /// entry rather than dropped.
        /// </summary>
        private void MapFromWellKnownName(IEnumerable<FieldMap.Mapping> unmapped, FieldWellKnownName wkn, string columnName)
        {
            string descName = Regex.Replace(wkn.ToString(), "([a-z])([A-Z])", "$1 $2", RegexOptions.Compiled);
            switch (wkn)
            {
                case FieldWellKnownName.Custom:
                    // Custom means no guess was made, so the column is left unmapped.
                    break;
                case FieldWellKnownName.Phone:
                    MapField(unmapped, "Phone", columnName, true);
                    break;
                case FieldWellKnownName.Fax:
                    MapField(unmapped, "Fax", columnName, true);
                    break;
                case FieldWellKnownName.Email:
                    MapField(unmapped, "Email", columnName, true);
                    break;
                default:
                    MapField(unmapped, descName, columnName, false);
                    break;
            }
        }

        /// <summary>
        /// Fills the first still-unmapped mapping whose descriptor name matches. When none is free
        /// and adding is allowed, it appends a custom mapping named after the column with the
        /// well-known name as its type, for example column "WorkPhone" gives descriptor "WorkPhone"
        /// of type "Phone".
        /// </summary>
        private void MapField(IEnumerable<FieldMap.Mapping> unmapped, string descriptorName, string columnName, bool addCustomMappingIfNotFound)
        {
            var map = unmapped?.FirstOrDefault(mapping => mapping.DescriptorName == descriptorName);
            if (map != null)
            {
                map.ColumnName = columnName;
            }
            else if (addCustomMappingIfNotFound)
            {
                // Custom is not set on this new mapping, so the cleanup loop in GuessMaps never
                // removes it.
                _fields.Mappings.Add(new FieldMap.Mapping { ColumnName = columnName, DescriptorName = columnName, DescriptorTypeName = descriptorName });
            }
        }

        /// <summary>
        /// Checks enum member names in declaration order against the column name with spaces and
        /// hyphens removed, case-insensitively, and returns the first one contained in it; for
        /// instance "E-mail" becomes "Email", which contains the Email name.
        /// </summary>
        private static FieldWellKnownName GuessFieldWellKnownName(string columnName)
        {
            string colName = columnName.Replace(" ", "").Replace("-", "");
            foreach (var wkn in Enum.GetNames(typeof(FieldWellKnownName)))
            {
                // Custom is the fallback result, so it is never matched as a name.
                if ("Custom".Equals(wkn))
                {
                    continue;
                }
                if (colName.Contains(wkn, StringComparison.OrdinalIgnoreCase))
                {
                    return (FieldWellKnownName)Enum.Parse(typeof(FieldWellKnownName), wkn);
                }
            }

            return FieldWellKnownName.Custom;
        }

        /// <summary>
        /// Like GuessFieldWellKnownName but tests the ExtraGuesses keys; the column name is
        /// normalised the same way so that both passes see identical input.
        /// </summary>
        private static FieldWellKnownName GuessFieldWellKnownNameExtra(string columnName)
        {
            string colName = columnName.Replace(" ", "").Replace("-", "");

            foreach (string guess in ExtraGuesses.Keys)
            {
                if (colName.Contains(guess, StringComparison.OrdinalIgnoreCase))
                {
                    return ExtraGuesses[guess];
                }
            }
            // Custom tells MapFromWellKnownName to leave the column unmapped.
            return FieldWellKnownName.Custom;
        }
    }
}
