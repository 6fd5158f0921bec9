/*
 * Exposes an Access database, reached through OLE DB and COM, as an address book that the CRM
 * add-in host can search, page through, add contacts to and pop records from. Load reads the
 * settings, checks that the connection string opens, and registers a single record type; every
 * later query opens its own short-lived connection through OpenConnection. Search builds a
 * parameterised WHERE clause from the configured column mappings, fills rows in pages of 1000 and
 * turns each row into a record via CreateAddressBookRecordAsync. Save inserts a row, reads back
 * the generated key and re-reads the record through Search. Actions start or attach to a running
 * Access instance through the Running Object Table and then open a form or run a procedure for the
 * chosen record.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Threading.Tasks;
using Debug = System.Diagnostics.Debug;
using Marshal = System.Runtime.InteropServices.Marshal;
using TD = System.ComponentModel.TypeDescriptor;

using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using static IXRIRIX.Common.CrmAddin.FieldMap;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;
using IXRIRIX.Common.Windows.Native;

using CrmAddin.Access.OleHelpers;

namespace CrmAddin.Access
{
    /// <summary>
    /// Declares to the host that records can be shown but activities cannot be shown or created,
    /// and that contacts can be added but not edited; Save enforces the second rule by rejecting
    /// records that already have an id.
    /// </summary>
    [CrmAddinDescription(Author = "Example Author", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanShowActivity = false,
        CanCreateActivity = false,
        CanShowRecord = true)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    public class AccessAddin : CrmAddinBase, IActionFeature, ICursorFeature, ISearchFeature, IModifyFeature
    {
        private const string AddinDescription = "Microsoft Access";

        /// <summary>
        /// Always false, so the host cannot ask for only the changes since a previous read.
        /// </summary>
        public bool SupportsDelta { get { return false; } }

        public override string Description { get { return AddinDescription; } }

        /// <summary>
        /// Filled by Load; every member that reads Settings assumes Load has already completed.
        /// </summary>
        internal AccessSettings Settings { get; private set; }

        private HttpClient _httpClient;

        /// <summary>
        /// Created on first use and then reused for every HTTP image download, with requests
        /// passing through the logging handler from the base class.
        /// </summary>
        internal HttpClient HttpClient
        {
            get
            {
                if (null == _httpClient)
                {
                    _httpClient =
                        HttpClientFactory.Default.CreateHttpClient(handler => CreateLoggingHttpHandler(handler));
                }

                return _httpClient;
            }
        }

        /// <summary>
        /// The only record type this add-in registers; Load creates it, and every record built here
        /// and looked up in CreateEmptyRecord refers to it.
        /// </summary>
        private AddressBookRecordType _accessRecordType;

        public AccessAddin(string id) : base(id) { }

        /// <summary>
        /// Opens a new connection each time it is called, and the caller owns and disposes it; OLE
        /// DB informational messages and their attached errors are forwarded to the logger for the
        /// life of the connection.
        /// </summary>
        internal async Task<OleDbConnection> OpenConnection()
        {
            var conn = new OleDbConnection(Settings.ConnectionString);
            await conn.OpenAsync().ConfigureAwait(false);
            conn.InfoMessage += (sender, e) =>
                {
                    Logger.Info(e.Message, e.Source, "", e.ErrorCode);
                    foreach (OleDbError error in e.Errors)
                    {
                        Logger.Error(error.Message, error.Source, error.SQLState, error.NativeError);
                    }
                };
            return conn;
        }

        /// <summary>
        /// Order matters here: settings must load before the connection test, and the record type
        /// is registered only if a connection can be opened, so a bad connection string makes Load
        /// fail before any record type exists.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            if (storage == null) throw new ArgumentNullException("storage");

            Settings = await AccessSettings.LoadAsync(storage).ConfigureAwait(false);

            // Opens a connection and closes it at once only to prove the connection string works;
            // the connection itself is not used.
            using (var conn = await OpenConnection().ConfigureAwait(false))
            {
            }

            _accessRecordType = new AddressBookRecordType(this, "#", "Access record");
            RecordTypes = new[] { _accessRecordType };
        }

        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new AccessConfig(this);
        }

        /// <summary>
        /// Turns one configured column mapping into a field descriptor, returning null when the
        /// mapping has no column, is set to "(none)", or names a column that is missing from the
        /// cached column list or has no type. The descriptor id packs the column's index, .NET type
        /// name and column name separated by backticks, for example "3`System.String`Email", and
        /// ColumnInfo.FromDescriptorId reads the column name back out of it when rows are read or
        /// inserted.
        /// </summary>
        internal AddressBookFieldDescriptor MappingToAddressBookFieldDescriptor(Mapping mapping)
        {
            if (string.IsNullOrEmpty(mapping.ColumnName) ||
                mapping.ColumnName.Equals("(none)", StringComparison.Ordinal))
            {
                return null;
            }

            var type = Settings.Columns.FirstOrDefault(c => c.ColumnName.Equals(mapping.ColumnName, StringComparison.OrdinalIgnoreCase))?.TypeName;

            if (string.IsNullOrEmpty(type))
            {
                return null;
            }

            var ordinal = Settings.Columns.FirstOrDefault(c => c.ColumnName.Equals(mapping.ColumnName, StringComparison.OrdinalIgnoreCase))?.Index;

            var fwkn = GetWellKnownName(mapping.DescriptorTypeName);

            var id = string.Format("{0}`{1}`{2}", ordinal, type, mapping.ColumnName);
            return new AddressBookFieldDescriptor(id, GetFieldType(fwkn), fwkn, mapping.DescriptorName);
        }

        /// <summary>
        /// Removes spaces before parsing, so a display name such as "Mobile Phone" matches the enum
        /// member MobilePhone; any name that fails to parse becomes Custom.
        /// </summary>
        internal static FieldWellKnownName GetWellKnownName(string descriptorTypeName)
        {
            return !Enum.TryParse(descriptorTypeName.Replace(" ", ""), out FieldWellKnownName name) ? FieldWellKnownName.Custom : name;
        }

        /// <summary>
        /// Only the Email, Picture and Phone well-known names get a special field type; all others,
        /// Custom included, are treated as text.
        /// </summary>
        internal static FieldType GetFieldType(FieldWellKnownName wkn)
        {
            switch (wkn)
            {
                case FieldWellKnownName.Email:
                    return FieldType.Email;

                case FieldWellKnownName.Picture:
                    return FieldType.Image;

                case FieldWellKnownName.Phone:
                    return FieldType.Phone;

                default:
                    return FieldType.Text;
            }
        }

        /// <summary>
        /// Tries three layouts in turn. If the first two bytes match the marker checked below, the
        /// blob is parsed as an OLE object stream: a packager object unwraps either an embedded
        /// payload or a linked file path, and any other OLE object uses its native data. Otherwise
        /// the bytes are used as a raw image, and if that fails the first four bytes are read as a
        /// count of leading bytes to skip. Any exception, including a blob shorter than the bytes
        /// it reads, is logged and returns false with a null image.
        /// </summary>
        private static bool TryGetImageFromBytes(byte[] bytes, out RawImage image)
        {
            try
            {
                var val = BitConverter.ToInt16(bytes, 0);
                if (7189 == val)
                {
                    var olestream = new OleStream(bytes);
                    if ("Packager Shell Object" == olestream.ObjectName &&
                        "Package" == olestream.ClassName &&
                        2 == olestream.Data.FormatId &&
                        "Package" == (string)olestream.Data.Class)
                    {
                        var hdr = new PackageHeader(olestream.Data.NativeData);
                        // Only the two package format ids checked here are understood; any other
                        // packager format yields no image rather than an exception.
                        if (0x30000 == hdr.FormatId)
                        {
                            // The embedded payload begins right after the package header and runs
                            // to the end of the native data.
                            var pkg = new EmbeddedPackage(olestream.Data.NativeData, hdr.SizeOf, olestream.Data.NativeDataLength - hdr.SizeOf);
                            image = new RawImage(pkg.Data);
                        }
                        else if (0x10000 == hdr.FormatId)
                        {
                            var pkg = new LinkedPackage(olestream.Data.NativeData, hdr.SizeOf, olestream.Data.NativeDataLength - hdr.SizeOf);
                            // A linked package holds only a path, so the image is read from disk
                            // at that path when the record is built.
                            image = new RawImage(File.ReadAllBytes(pkg.Path));
                        }
                        else
                        {
                            image = null;
                            return false;
                        }
                    }
                    else
                    {
                        image = new RawImage(olestream.Data.NativeData);
                    }
                }
                else
                {
                    try
                    {
                        image = new RawImage(bytes);
                    }
                    catch
                    {
                        // Runs only when the raw bytes were rejected: the leading Int32 gives how
                        // many bytes to skip, and whatever follows is tried as the image.
                        image = new RawImage(bytes.Skip(BitConverter.ToInt32(bytes, 0)).ToArray());
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                image = null;
                return false;
            }
        }

        /// <summary>
        /// Reads the string in priority order: an absolute URI is downloaded, otherwise base64 is
        /// tried, and if that fails the string is read as hex digit pairs. Any failure along the
        /// way is logged and gives null rather than an exception.
        /// </summary>
        private async Task<RawImage> GetImageFromStringAsync(string str)
        {
            try
            {
                if (Uri.TryCreate(str, UriKind.Absolute, out Uri uri))
                {
                    // Both http and https schemes go through the shared HttpClient; any other
                    // absolute scheme, such as file, is fetched with a WebClient created for that
                    // one download.
                    if (uri.Scheme.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                    {
                        return new RawImage(await HttpClient.GetByteArrayAsync(uri).ConfigureAwait(false));
                    }

                    using (var client = new WebClient())
                    {
                        return new RawImage(await client.DownloadDataTaskAsync(uri).ConfigureAwait(false));
                    }
                }

                try
                {
                    return new RawImage(Convert.FromBase64String(str));
                }
                catch
                {
                    // Two hex characters make each byte, so "0A1B" gives the bytes 0x0A and 0x1B;
                    // with an odd length the last character is ignored, and a non-hex pair throws
                    // into the outer handler.
                    var bytes = new byte[str.Length / 2];
                    for (var i = 0; i < bytes.Length; ++i)
                    {
                        bytes[i] = Convert.ToByte(str.Substring(i * 2, 2), 16);
                    }

                    return new RawImage(bytes);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                return null;
            }
        }

        /// <summary>
        /// Picks the decoder by the runtime type of the column value; values that are neither a
        /// byte array nor a string are logged and give null.
        /// </summary>
        private async Task<RawImage> GetImageAsync(object value)
        {
            if (value == null) return null;

            RawImage image = null;
            switch (value)
            {
                case byte[] bytes:
                    TryGetImageFromBytes(bytes, out image);
                    break;

                case string str:
                    image = await GetImageFromStringAsync(str).ConfigureAwait(false);
                    break;

                default:
                    Logger.Error($"Don't know how to convert {value.GetType()} to an image");
                    break;
            }

            return image;
        }

        /// <summary>
        /// Walks the configured mappings in order, skipping any that did not produce a descriptor,
        /// and reads each mapped column from the row. DBNull values are left out entirely. A
        /// descriptor named "Id" supplies the record id instead of a field, and if no such value is
        /// found the id stays empty. A field whose conversion throws is logged and dropped without
        /// failing the whole record.
        /// </summary>
        internal async Task<AddressBookRecord> CreateAddressBookRecordAsync(DataRow row, bool includePictures)
        {
            var id = "";
            var fields = new List<AddressBookField>();

            foreach (var descriptor in (Settings.Mappings ?? Enumerable.Empty<Mapping>())
              .Select(MappingToAddressBookFieldDescriptor)
              .Where(d => d != null))
            {
                var column = ColumnInfo.FromDescriptorId(descriptor.Id);

                var val = row[column.ColumnName];
                if (DBNull.Value != val)
                {
                    if ("Id".Equals(descriptor.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        id = Convert.ToString(val, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        try
                        {
                            var field = new AddressBookField(descriptor);
                            if (FieldType.Image == field.Descriptor.FieldType)
                            {
                                // When pictures are not wanted, image fields are left out
                                // completely rather than added with an empty value, which also
                                // skips any download or file read.
                                if (!includePictures) continue;

                                field.Value = await GetImageAsync(val).ConfigureAwait(false);
                            }
                            else
                            {
                                field.Value = val;
                            }

                            fields.Add(field);
                        }
                        catch (Exception ex)
                        {
                            Logger.Exception(ex);
                        }
                    }
                }
            }

            return new AddressBookRecord(_accessRecordType, id, fields.ToArray());
        }

        /// <summary>
        /// Offers nothing unless a database to pop is configured; after that, a configured form and
        /// a configured procedure each add their own action, so a record can have zero, one or two
        /// actions.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord addinRecord)
        {
            var actions = new List<AddinAction>();
            if (!string.IsNullOrEmpty(Settings.PopDatabase))
            {
                if (!string.IsNullOrEmpty(Settings.PopForm))
                {
                    actions.Add(new AddinAction(addinRecord, "ShowRecordInEditMode")
                    {
                        ImageSet = ImageSet.FromResourcesOfCallingAssembly("AccessForm"),
                        DisplayText = "Show contact in form"
                    });
                }

                if (!string.IsNullOrEmpty(Settings.PopProcedure))
                {
                    actions.Add(new AddinAction(addinRecord, "ShowRecord")
                    {
                        ImageSet = ImageSet.FromResourcesOfCallingAssembly("AccessModule"),
                        DisplayText = "Run procedure"
                    });
                }
            }

            return actions.ToArray();
        }

        /// <summary>
        /// The action strings must match the names used in GetActions exactly: "ShowRecord" runs
        /// the procedure and "ShowRecordInEditMode" opens the form. A null action or any other
        /// string throws NotSupportedException.
        /// </summary>
        public Task DoAction(AddinAction addinAction)
        {
            if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowContactRunProc(addinAction.Record);
            }
            else if ("ShowRecordInEditMode".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowContactOpenForm(addinAction.Record);
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Returns the COM object for the given database, starting Access first if needed.
        /// Surrounding quotes are removed so the path can be parsed as a file moniker. IsRunning
        /// returns zero when the moniker is in the Running Object Table; any other result starts
        /// Access with the database and then polls every 500 ms, for up to 30 seconds, until it
        /// registers. If any step throws, the fallback starts Access with the path as given, waits
        /// up to 30 seconds for it to become idle, and binds regardless.
        /// </summary>
        internal static dynamic GetAccessApp(string db)
        {
            IBindCtx bctx = null;
            IRunningObjectTable runningObjectTable = null;
            IMoniker moniker = null;

            try
            {
                db = db.StripPrefix("\"").StripSuffix("\"");

                NativeMethods.CreateBindCtx(0, out bctx);
                bctx.GetRunningObjectTable(out runningObjectTable);
                NativeMethods.MkParseDisplayName(bctx, db, out uint _, out moniker);

                var bRunning = runningObjectTable.IsRunning(moniker);
                if (0 != bRunning)
                {
                    var cmdline = db;
                    if (db.EndsWith(".accdr", StringComparison.OrdinalIgnoreCase))
                    {
                        // This is a runtime instance. Can only open in runtime mode
                        cmdline = "/RUNTIME \"" + cmdline + "\"";
                    }
                    else
                    {
                        // Make sure the database is in double-quotes
                        cmdline = cmdline.SurroundWith("\"");
                    }
                    // Start access for the database, then wait for it to load the database
                    Process.Start("msaccess.exe", cmdline).WaitForInputIdle(5000);

                    // The polling ends either on registration or on timeout; after a timeout the
                    // bind below still runs and may launch or fail on its own terms.
                    var timeout = DateTimeOffset.UtcNow.AddSeconds(30);
                    while (DateTimeOffset.UtcNow < timeout)
                    {
                        if (0 == runningObjectTable.IsRunning(moniker)) break;
                        System.Threading.Thread.Sleep(500);
                    }
                }
                return Marshal.BindToMoniker(db);
            }
            catch
            {
                Process.Start("msaccess.exe", db).WaitForInputIdle(30000);
                return Marshal.BindToMoniker(db);
            }
            finally
            {
                // Each COM object is assigned only after the one before it succeeded, so the
                // nested checks release exactly those that were obtained, in reverse order of
                // creation.
                if (bctx != null)
                {
                    if (runningObjectTable != null)
                    {
                        if (moniker != null)
                        {
                            Marshal.ReleaseComObject(moniker);
                        }
                        Marshal.ReleaseComObject(runningObjectTable);
                    }
                    Marshal.ReleaseComObject(bctx);
                }
            }
        }

        /// <summary>
        /// Brings the Access window to the front and opens the configured form. When no control is
        /// configured, the form is filtered with a WHERE condition on the column mapped to the
        /// descriptor named "Id". When a control is configured, the form opens unfiltered and the
        /// record is located by searching that control for the id. With no form configured it
        /// throws InvalidOperationException.
        /// </summary>
        private Task ShowContactOpenForm(AddinRecord record)
        {
            if (!string.IsNullOrEmpty(Settings.PopForm))
            {
                var access = GetAccessApp(Settings.PopDatabase);

                new Window(new IntPtr(access.HWndAccessApp())).BringToFront();

                string where = null;
                if (string.IsNullOrEmpty(Settings.PopControl))
                {
                    var column = Settings.Mappings.FirstOrDefault(map => map.DescriptorName.Equals("Id", StringComparison.OrdinalIgnoreCase))?.ColumnName;
                    var type = Settings.Columns.FirstOrDefault(c => c.ColumnName.Equals(column, StringComparison.OrdinalIgnoreCase))?.TypeName;

                    // The literal is shaped by the id column's .NET type: strings are quoted with
                    // embedded quotes doubled, so O'Neil becomes 'O''Neil'; dates are parsed with
                    // the invariant culture and wrapped in # signs; anything else is converted
                    // through its TypeConverter and written unquoted. If the column type cannot be
                    // resolved, Type.GetType throws here.
                    if ("System.String".Equals(type, StringComparison.Ordinal))
                    {
                        where = column + " = '" + record.Id?.Replace("'", "''") + "'";
                    }
                    else if ("System.DateTime".Equals(type, StringComparison.Ordinal))
                    {
                        var date = DateTime.Parse(record.Id, CultureInfo.InvariantCulture);
                        where = column + " = #" + date.ToString(CultureInfo.InvariantCulture) + "#";
                    }
                    else
                    {
                        var value = TD.GetConverter(Type.GetType(type, true)).ConvertFromInvariantString(record.Id);
                        where = column + " = " + Convert.ToString(value, CultureInfo.InvariantCulture);
                    }
                }

                // Named arguments are used so the COM call through the dynamic object maps each
                // value to the matching optional parameter of OpenForm.
                access.DoCmd.OpenForm(FormName: Settings.PopForm, View: 0, FilterName: null, WhereCondition: where, DataMode: 1, WindowMode: 0, OpenArgs: null);

                // Moving focus to the control first matters, because FindRecord is asked to search
                // only the current field, and that field is the one the control makes current.
                if (!string.IsNullOrEmpty(Settings.PopControl))
                {
                    access.DoCmd.GoToControl(Settings.PopControl);
                    access.DoCmd.FindRecord(FindWhat: record.Id, Match: 1, MatchCase: true, Search: 2,
                        SearchAsFormatted: false, OnlyCurrentField: -1, FindFirst: true);
                }
            }
            else
            {
                throw new InvalidOperationException("Form to be popped has not been configured");
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs the configured procedure with up to 30 arguments taken from the comma-separated
        /// parameter setting. Slots that are not filled stay Missing.Value so the call leaves those
        /// optional arguments out. With no procedure configured it throws
        /// InvalidOperationException.
        /// </summary>
        private Task ShowContactRunProc(AddinRecord record)
        {
            if (!string.IsNullOrEmpty(Settings.PopProcedure))
            {
                var access = GetAccessApp(Settings.PopDatabase);

                new Window(new IntPtr(access.HWndAccessApp())).BringToFront();

                var values = Enumerable.Repeat((object)Missing.Value, 30).ToArray();
                // Limiting Split to 30 parts matches the 30 argument slots; any extra commas stay
                // inside the 30th argument.
                var parameters = Settings.PopParameters.Split(new[] { ',' }, 30);
                for (var i = 0; i < parameters.Length; ++i)
                {
                    if (string.IsNullOrEmpty(parameters[i])) continue;

                    // A token wrapped in percent signs is a placeholder: "%Id%", in any case,
                    // gives the record id, and "%Email%" gives the value of the field whose
                    // descriptor name is exactly "Email". If no field matches or its value is
                    // null, the token text itself is passed, percent signs included.
                    if ('%' == parameters[i][0])
                    {
                        if ("%Id%".Equals(parameters[i], StringComparison.OrdinalIgnoreCase))
                        {
                            values[i] = record.Id;
                            continue;
                        }

                        var value = ((record as AddressBookRecord).Fields.FirstOrDefault(f => f.Descriptor.Name.Equals(parameters[i].Substring(1, parameters[i].Length - 2), StringComparison.Ordinal)))?.Value;
                        if (value != null)
                        {
                            values[i] = value;
                            continue;
                        }
                    }

                    values[i] = parameters[i];
                }

                // All 30 slots are always passed explicitly, because a dynamic COM call cannot
                // spread an array into separate arguments.
                access.Run(Settings.PopProcedure,
                    values[0], values[1], values[2], values[3], values[4],
                    values[5], values[6], values[7], values[8], values[9],
                    values[10], values[11], values[12], values[13], values[14],
                    values[15], values[16], values[17], values[18], values[19],
                    values[20], values[21], values[22], values[23], values[24],
                    values[25], values[26], values[27], values[28], values[29]);
            }
            else
            {
                throw new InvalidOperationException("Procedure to run has not been configured");
            }
            return Task.CompletedTask;
        }

        public ICursor GetCursor(CursorParameters p) { return new AccessCursor(p, this); }

        /// <summary>
        /// Converts the search id text into the id column's .NET type so the parameter matches the
        /// column type; the column must have been found by GetIdColumn, or this call fails.
        /// </summary>
        private static object ConvertId(ColumnInfo idColumn, string value)
        {
            return TD.GetConverter(Type.GetType(idColumn.TypeName)).ConvertFromString(value);
        }

        /// <summary>
        /// Finds the id column through the mapping whose descriptor type name is exactly "Id", then
        /// matches its column name without regard to case; returns null when there is no such
        /// mapping or column.
        /// </summary>
        private ColumnInfo GetIdColumn()
        {
            return Settings.Columns.FirstOrDefault(c => c.ColumnName.Equals(Settings.Mappings.FirstOrDefault(m => "Id".Equals(m.DescriptorTypeName, StringComparison.Ordinal))?.ColumnName, StringComparison.OrdinalIgnoreCase));
        }


        /// <summary>
        /// Each search term that is set adds one condition followed by " AND ", and the last
        /// separator is then removed. The filter is placed into the configured query at the
        /// ###FILTER### marker if there is one; otherwise it is appended after WHERE, or after AND
        /// when the query already has a WHERE clause. Rows are read in pages of 1000 and converted
        /// to records. Only those whose phone numbers match the search parameters count: the first
        /// Offset matches are skipped and collection stops at Count. With Offset 5 and Count 10,
        /// matches six through fifteen are returned.
        /// </summary>
        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            if (null == searchParameters) throw new ArgumentNullException("searchParameters");

            var results = new List<AddressBookRecord>();
            var resultset = new DataTable();

            using (var conn = await OpenConnection().ConfigureAwait(false))
            {
                // Build the query, fleshing out the filter where necessary from the search parameters provided
                using (var command = new OleDbCommand() { Connection = conn })
                {
                    var filter = new StringBuilder();

                    var digits = searchParameters.TelephoneNumber?.SearchDigits;
                    if (!string.IsNullOrEmpty(digits))
                    {
                        // Putting a wildcard around every digit lets the match ignore formatting
                        // in the stored number: the digits "123" give the pattern "%1%2%3%", which
                        // also matches "(1) 2-3".
                        var like = "%";
                        foreach (var ch in digits)
                        {
                            like += ch + "%";
                        }

                        AppendCondition(filter, "LIKE", Settings.Mappings.Where(m => FieldWellKnownName.Phone.ToString() == m.DescriptorTypeName).Select(m => m.ColumnName), like, "tel", command.Parameters);
                        filter.Append(" AND ");
                    }

                    if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
                    {
                        AppendCondition(filter, "LIKE", Settings.Mappings.Where(m => FieldWellKnownName.Email.ToString() == m.DescriptorTypeName).Select(m => m.ColumnName), "%" + searchParameters.EmailAddress + "%", "email", command.Parameters);
                        filter.Append(" AND ");
                    }

                    if (!string.IsNullOrEmpty(searchParameters.Id))
                    {
                        var column = GetIdColumn();

                        // Parameters are added in the same order as their placeholders appear in
                        // the filter text, which keeps every condition's value in step with its
                        // position.
                        AppendCondition(filter, column.ColumnName, "=", "id");
                        command.Parameters.AddWithValue("id", ConvertId(column, searchParameters.Id));
                        filter.Append(" AND ");
                    }

                    if (searchParameters.Names?.Any() == true)
                    {
                        // Each name adds its own bracketed group, joined by AND, so every name
                        // must match at least one column whose descriptor type name contains "
                        // Name".
                        AppendCondition(filter, "LIKE", Settings.Mappings.Where(m => -1 != m.DescriptorTypeName.IndexOf(" Name", StringComparison.OrdinalIgnoreCase)).Select(m => m.ColumnName), searchParameters.Names?.Select(name => "%" + name + "%"), command.Parameters);
                        filter.Append(" AND ");
                    }

                    if (searchParameters.Others?.Any() == true)
                    {
                        AppendCondition(filter, "LIKE", Settings.Mappings.Where(m => IXRIRIX.Common.Extensions.AddressBookRecordExtensions.OtherFieldNames.Any(wkn => wkn.ToString().Equals(m.DescriptorTypeName, StringComparison.Ordinal))).Select(m => m.ColumnName), searchParameters.Others?.Select(other => "%" + other + "%"), command.Parameters);
                        filter.Append(" AND ");
                    }

                    if (searchParameters.Places?.Any() == true)
                    {
                        AppendCondition(filter, "LIKE", Settings.Mappings.Where(m => IXRIRIX.Common.Extensions.AddressBookRecordExtensions.AddressFieldNames.Any(wkn => wkn.ToString().Equals(m.DescriptorTypeName, StringComparison.Ordinal))).Select(m => m.ColumnName), searchParameters.Places?.Select(place => "%" + place + "%"), command.Parameters);
                        filter.Append(" AND ");
                    }

                    if (" AND ".Equals(filter.ToString(filter.Length - 5, 5), StringComparison.Ordinal))
                    {
                        filter.Remove(filter.Length - 5, 5);
                    }

                    if (Settings.Query?.Contains("###FILTER###") == true)
                    {
                        command.CommandText = Settings.Query.Replace("###FILTER###", filter.ToString());
                    }
                    else
                    {
                        if (-1 == (Settings.Query?.IndexOf(" WHERE ", StringComparison.OrdinalIgnoreCase) ?? -1))
                        {
                            filter.Insert(0, Settings.Query + " WHERE ");
                        }
                        else
                        {
                            filter.Insert(0, Settings.Query + " AND ");
                        }
                        command.CommandText = filter.ToString();
                    }

                    using (var adapter = new OleDbDataAdapter(command))
                    {
                        // The trace is logged under the member name "Search", which
                        // CallerMemberName supplies.
                        TraceCommand(adapter.SelectCommand);
                        // A row that fails to load is logged together with its values and skipped,
                        // so one bad row does not abort the whole page.
                        adapter.FillError += (sender, e) =>
                        {
                            Logger.Exception(e.Errors, $"Search: {string.Join("; ", e.Values.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)))}");
                            e.Continue = true;
                        };
                        // The returned row count is kept as the offset for the next page, so each
                        // later Fill resumes where the last one stopped.
                        var fillOffset = adapter.Fill(0, 1000, resultset);

                        Logger.Trace($"Checking {fillOffset} potential results");

                        var skipped = 0;
                        while (0 < resultset.Rows.Count && results.Count < searchParameters.Count)
                        {
                            foreach (var row in resultset.AsEnumerable())
                            {
                                var found = await CreateAddressBookRecordAsync(row, searchParameters.WithPictures).ConfigureAwait(false);
                                if (found.PhoneNumbersMatchSearchParameters(searchParameters))
                                {
                                    if (skipped < searchParameters.Offset)
                                    {
                                        ++skipped;
                                    }
                                    else
                                    {
                                        results.Add(found);
                                        if (results.Count >= searchParameters.Count) return results.ToArray();
                                    }
                                }
                            }

                            // Paging goes on only while a page holds at least Count rows; a
                            // shorter page ends the search with whatever matched so far.
                            if (resultset.Rows.Count < searchParameters.Count) break;

                            resultset.Rows.Clear();
                            TraceCommand(adapter.SelectCommand, "Search (next page)");
                            fillOffset += adapter.Fill(fillOffset, 1000, resultset);
                        }
                    }
                }
            }
            return results.ToArray();
        }

        private static void AppendCondition(StringBuilder query, string comparer, IEnumerable<string> columns, IEnumerable<string> values, OleDbParameterCollection parameters)
        {
            if (values != null && values.Any())
            {
                foreach (var value in values)
                {
                    AppendCondition(query, comparer, columns, value, "p" + parameters.Count, parameters);
                    query.Append(" AND ");
                }
                query.Remove(query.Length - 5, 5);
            }
        }

        /// <summary>
        /// Joins one comparison per column with OR inside brackets and adds a single parameter for
        /// the value. When no column is mapped, nothing is written and no parameter is added, yet
        /// callers still append " AND " after the call.
        /// </summary>
        private static void AppendCondition(StringBuilder query, string comparer, IEnumerable<string> columns, string value, string parameterName, OleDbParameterCollection parameters)
        {
            if (columns != null && columns.Any())
            {
                query.Append('(');
                foreach (var column in columns)
                {
                    AppendCondition(query, column, comparer, parameterName);
                    query.Append(" OR ");
                }
                query.Remove(query.Length - 4, 4).Append(')');

                parameters.AddWithValue(parameterName ?? "", value);
            }
        }

        /// <summary>
        /// Brackets keep column names with spaces or reserved words valid in Access SQL.
        /// </summary>
        private static void AppendCondition(StringBuilder query, string column, string comparer, string parameterName)
        {
            query.Append("[" + column + "] " + comparer + " @" + parameterName);
        }

        /// <summary>
        /// Builds a record with no id and one empty field for every mapping except the one whose
        /// descriptor type name is "Id"; First throws if typeId does not name a registered record
        /// type.
        /// </summary>
        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            return new AddressBookRecord(RecordTypes.First(t => t.Id.Equals(typeId, StringComparison.Ordinal)),
                null,
                Settings.Mappings.Where(m => !"Id".Equals(m.DescriptorTypeName, StringComparison.Ordinal)).Select(MappingToAddressBookFieldDescriptor).Select(d => new AddressBookField(d)).ToArray());
        }

        /// <summary>
        /// Runs the configured query with the filter marker replaced by "1=1", which is always
        /// true, and asks only for schema and key information so no rows are read. The first
        /// non-empty base table name among the result columns is returned, or null when none is
        /// reported. CloseConnection closes the connection when the reader is disposed.
        /// </summary>
        private async Task<string> GetTableName()
        {
            using (var conn = await OpenConnection().ConfigureAwait(false))
            using (var command = new OleDbCommand(Settings.Query?.Replace("###FILTER###", "1=1"), conn))
            using (var reader = await command.ExecuteReaderAsync(CommandBehavior.CloseConnection | CommandBehavior.KeyInfo | CommandBehavior.SchemaOnly))
            using (var schema = reader.GetSchemaTable())
            {
                if (schema != null)
                {
                    for (int i = 0; i < schema.Rows.Count; i++)
                    {
                        if (schema.Rows[i].ItemArray[schema.Columns.IndexOf(SchemaTableColumn.BaseTableName)] is string tableName &&
                            !string.IsNullOrEmpty(tableName))
                        {
                            return tableName;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Only fields with a value become columns, and each adds a positional "?" parameter in the
        /// same order as its column, so the placeholders and values line up. A record with Name
        /// "Ann" and a null Email gives "INSERT INTO [T] ([Name]) VALUES (?)".
        /// </summary>
        private static OleDbCommand CreateInsertCommand(string tableName, AddressBookRecord record)
        {
            var cmd = new OleDbCommand();

            var columns = new List<string>();
            foreach (var field in record.Fields.Where(f => null != f.Value))
            {
                var column = ColumnInfo.FromDescriptorId(field.Descriptor.Id);
                columns.Add("[" + column.ColumnName + "]");
                cmd.Parameters.AddWithValue("?", field.Value);
            }

            if (string.IsNullOrEmpty(record.Id))
            {
                cmd.CommandText = "INSERT INTO [" + tableName + "] (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", Enumerable.Repeat("?", columns.Count)) + ")";
            }
            else
            {
                // Records that already carry an id are rejected, matching the add-only capability
                // declared on the class.
                throw new NotSupportedException("Cannot update existing records");
            }

            return cmd;
        }

        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            var tableName = await GetTableName().ConfigureAwait(false);

            string id;

            using (var conn = await OpenConnection().ConfigureAwait(false))
            {
                using (var cmd = CreateInsertCommand(tableName, addressBookRecord ?? throw new ArgumentNullException(nameof(addressBookRecord))))
                {
                    cmd.Connection = conn;
                    TraceCommand(cmd);
                    cmd.ExecuteNonQuery();
                }

                id = addressBookRecord.Id;
                if (string.IsNullOrEmpty(id))
                {
                    using (var cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "SELECT @@IDENTITY";
                        TraceCommand(cmd);
                        id = Convert.ToString(cmd.ExecuteScalar(), CultureInfo.InvariantCulture);
                    }
                }
            }

            return (await Search(new SearchParameters { Id = id, Count = 1, WithPictures = true }).ConfigureAwait(false)).First();
        }

        /// <summary>
        /// Always throws, so deleting records is never possible through this add-in.
        /// </summary>
        public async Task Delete(AddressBookRecord addressBookRecord)
        {
            throw new NotSupportedException("Deleting records is not supported");
        }

        private static void TraceCommand(OleDbCommand cmd, [System.Runtime.CompilerServices.CallerMemberName] string memberName = "")
        {
            var buf = new StringBuilder("About to execute ");

            buf.Append(cmd?.CommandText != null ? "'" + cmd.CommandText + "'" : "null command");

            buf.Append(" with ");
            if (cmd?.Parameters != null)
            {
                buf.Append($"{cmd.Parameters.Count} parameters: [");
                foreach (OleDbParameter parameter in cmd.Parameters)
                {
                    buf.Append($"[{parameter.ParameterName}] = [{parameter.Value}]; ");
                }
                buf.Append(']');
            }
            else
            {
                buf.Append("null parameters");
            }

            buf.Append(" on ");
            buf.Append(cmd?.Connection != null ? $"{cmd.Connection.State} connection '{cmd.Connection.DataSource}'" : "null connection");

            buf.Append("...");
            Logger.Trace(buf.ToString(), memberName);
        }
    }
}
