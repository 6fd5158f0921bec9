/*
 * Builds the LDAP add-in's settings form and moves values between it and stored settings.
 * LoadConfig reads LdapSettings from storage into the controls, starts a background test search
 * and puts the stored attribute mappings back. SaveConfig copies the controls into that same
 * settings object and writes it. A test search fills the field map's column list with the
 * attribute names found in up to 20 entries. GuessMaps then pairs unused columns with descriptors
 * through well-known LDAP attribute names. LoadConfig must run before SaveConfig, because
 * SaveConfig writes into the settings object that LoadConfig creates.
 */
using System;
using LdapException = Novell.Directory.Ldap.LdapException;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Text.RegularExpressions;

namespace CrmAddin.Ldap
{
    public class LdapConfig : CrmConfiguration
    {
        /// <summary>
        /// Controls are built once per instance, so values set later by LoadConfig land on these
        /// same objects.
        /// </summary>
        public LdapConfig(LdapAddin addin) : base(addin) {
            CreateControls();
        }

        private readonly List<BaseControl> _controls = new List<BaseControl>();
        /// <summary>
        /// Returns a fresh array copy on each call, so callers cannot add to or remove from the
        /// form's control list.
        /// </summary>
        public override BaseControl[] Controls => _controls.ToArray();

        #region BuiltInMaps
        // We would not need this if Ldap would provide Schema-Api
        private static readonly FieldMap.Mapping[] BuiltInLdapMappings = {
            #region ContactEntity Mappings
            // Contact 
            new FieldMap.Mapping { DescriptorName = "Company Name"    , DescriptorTypeName = "Company Name"    , Custom = false },
            new FieldMap.Mapping { DescriptorName = "Contact Name"    , DescriptorTypeName = "Contact Name"    , Custom = false },
            new FieldMap.Mapping { DescriptorName = "First Name"      , DescriptorTypeName = "First Name"      , Custom = false },
            new FieldMap.Mapping { DescriptorName = "Last Name"       , DescriptorTypeName = "Last Name"       , Custom = false },
            new FieldMap.Mapping { DescriptorName = "Contact Type"    , DescriptorTypeName = "Contact Type"    , Custom = false },
            new FieldMap.Mapping { DescriptorName = "Picture"         , DescriptorTypeName = "Picture"         , Custom = false },
            new FieldMap.Mapping { DescriptorName = "Notes"           , DescriptorTypeName = "Notes"           , Custom = false },
            // Business-details
            new FieldMap.Mapping { DescriptorName = "Job Title"       , DescriptorTypeName = "Job Title"       , Custom = false },
            new FieldMap.Mapping { DescriptorName = "Department"      , DescriptorTypeName = "Department"      , Custom = false },
            new FieldMap.Mapping { DescriptorName = "Phone"           , DescriptorTypeName = "Phone"           , Custom = false },
            new FieldMap.Mapping { DescriptorName = "Fax"             , DescriptorTypeName = "Fax"             , Custom = false },
            // Address
            new FieldMap.Mapping { DescriptorName = "Address"         , DescriptorTypeName = "Address"         , Custom = false },
            new FieldMap.Mapping { DescriptorName = "Building"        , DescriptorTypeName = "Building"        , Custom = false },
            new FieldMap.Mapping { DescriptorName = "Street"          , DescriptorTypeName = "Street"          , Custom = false },
            new FieldMap.Mapping { DescriptorName = "City"            , DescriptorTypeName = "City"            , Custom = false },
            new FieldMap.Mapping { DescriptorName = "Postal Code"     , DescriptorTypeName = "Postal Code"     , Custom = false },
            new FieldMap.Mapping { DescriptorName = "State"           , DescriptorTypeName = "State"           , Custom = false },
            new FieldMap.Mapping { DescriptorName = "Country"         , DescriptorTypeName = "Country"         , Custom = false },
            #endregion
        };
        #endregion

        /// <summary>
        /// Null until LoadConfig runs. It keeps the Storage and Version read from the store, so
        /// SaveConfig updates that object instead of making a new one.
        /// </summary>
        private LdapSettings _currentSettings;

        public override Task SaveConfig(IKeyValueStorage storage) {
            // Copy to settings
            _currentSettings.ServerUrl                  = _serverUrl.Value;
            _currentSettings.ValidateServerCertificate  = _validateServer.Selected;
            _currentSettings.StayConnected              = _stayConnected  .Selected;
            // Text that is not a number keeps the previous value. For example, "abc" with a stored
            // 2000 saves 2000.
            _currentSettings.TimeoutMilliseconds        = int.TryParse(_timeout.Value, out int timeout) ? timeout : _currentSettings.TimeoutMilliseconds;
            _currentSettings.Username                   = _username       .Value;
            _currentSettings.Password                   = _password       .Value;
            _currentSettings.SearchBase                 = _searchBase     .Value;
            // The option list's Value is the enum value given to the selected ListItem, so the
            // cast returns Base, OneLevel or Subtree.
            _currentSettings.SearchScope                = (LdapSearchScope)_searchScope.Value;
            // Mappings with no column are left out, so only built-ins that are actually mapped and
            // custom entries get persisted.
            _currentSettings.Attributes                 = _attributes     .Mappings.Where(map => !string.IsNullOrEmpty(map.ColumnName)).ToArray();

            // Save settings
            return _currentSettings.SaveTo(storage);
        }

        /// <summary>
        /// With null storage the form gets default settings. A later SaveConfig call still needs a
        /// real storage, because SaveTo throws ArgumentNullException on null.
        /// </summary>
        public override async Task LoadConfig(IKeyValueStorage storage) {
            _currentSettings = storage == null ? new LdapSettings() : await LdapSettings.LoadAsync(storage).ConfigureAwait(false);

            _serverUrl          .Value   = _currentSettings.ServerUrl;
            _validateServer     .Selected= _currentSettings.ValidateServerCertificate;
            _stayConnected      .Selected= _currentSettings.StayConnected;
            _timeout            .Value   = _currentSettings.TimeoutMilliseconds.ToString();
            _username           .Value   = _currentSettings.Username;
            _password           .Value   = _currentSettings.Password;
            _searchBase         .Value   = _currentSettings.SearchBase;
            _searchScope        .Value   = _currentSettings.SearchScope;

            // Try load and refresh with/without credentials
            Task.Run(async() => await DoTestAsync().ConfigureAwait(true));                

            // Restore cached attributes
            foreach(var currentMap in (_currentSettings.Attributes ?? Array.Empty<FieldMap.Mapping>()).Where(map => !string.IsNullOrEmpty(map.ColumnName) && !"(none)".Equals(map.ColumnName, StringComparison.OrdinalIgnoreCase))) {
                // Descriptor names are matched exactly. A stored mapping with no built-in match,
                // such as a custom attribute, is appended as it was saved. Entries whose column is
                // empty or "(none)" are filtered out above, so they never clear a current mapping.
                var map = _attributes.Mappings.FirstOrDefault(m => m.DescriptorName == currentMap.DescriptorName);
                if(map == null) {
                    _attributes.Mappings.Add(currentMap);
                    continue;
                }
                map.ColumnName = currentMap.ColumnName;
            }
        }


        #region Controls
        /// <summary>
        /// Control fields are assigned in CreateControls and read by LoadConfig, SaveConfig,
        /// DoTestAsync and GuessMaps.
        /// </summary>
        private BaseControl  _serverUrl         ;
        private OptionButton _validateServer    ;
        private OptionButton _stayConnected     ;
        private BaseControl  _timeout           ;
        private BaseControl  _username          ;
        private BaseControl  _password          ;
        private BaseControl  _searchBase        ;
        private OptionList   _searchScope       ;
        private Button       _test              ;
        private Tip          _testResult        ;

        private FieldMap     _attributes        ;

        /// <summary>
        /// Clearing _controls first means a repeated call replaces the controls instead of adding
        /// duplicates. The order of AddRange is the order in which Controls returns them.
        /// </summary>
        private void CreateControls() {
            _serverUrl       = new TextBox { Label = "URL" };
            _validateServer  = new OptionButton { Label = "Validate server certificate", Type = OptionButton.OptionButtonType.CheckBox, Selected = true };
            _stayConnected   = new OptionButton { Label = "Keep connection open"       , Type = OptionButton.OptionButtonType.CheckBox, Selected = true };
            // The "2000" default matches the LdapSettings default and the fallback DoTestAsync
            // uses when the text does not parse.
            _timeout         = new TextBox   { Label = "Timeout (ms)", Value = "2000" };
            _username        = new TextBox   { Label = "Username / Bind DN" };
            _password        = new TextBox { Label = "Password", IsPassword = true };
            _searchBase      = new TextBox   { Label = "Search base" };
            _searchScope     = new OptionList(Enumerable.Empty<object>()) { Label = "Search scope", ListType = OptionList.OptionListType.ComboBox };
            _searchScope.Items.Add(new OptionList.ListItem(LdapSearchScope.Base    , "Base only"     , false, _searchScope));
            _searchScope.Items.Add(new OptionList.ListItem(LdapSearchScope.OneLevel, "Children only" , false, _searchScope));
            // Subtree is the only item created as selected, in line with the Subtree default in
            // LdapSettings.
            _searchScope.Items.Add(new OptionList.ListItem(LdapSearchScope.Subtree , "Entire subtree", true, _searchScope));

            _test         = new Button { Label = "Test" };
            // Runs the same test that LoadConfig starts, so clicking refreshes the column list
            // after connection details change.
            _test.Clicked += async(sender, e) => await DoTestAsync().ConfigureAwait(true);

            _testResult   = new Tip { Value = "" };

            // The field map starts with the shared built-in descriptors.
            _attributes        = new FieldMap(BuiltInLdapMappings, null);
            // FieldMap raises GuessMappings to ask for automatic mapping against the current
            // DatabaseColumns.
            _attributes.GuessMappings += GuessMaps;

            _controls.Clear();
            _controls.AddRange(new BaseControl[] {
                _serverUrl, _validateServer, _stayConnected, _timeout, _username, _password, _searchBase, _searchScope,
                _test, _testResult  ,
                _attributes
            });
        }

        /// <summary>
        /// Needs both a URL and a search base before it connects. It then reads one page of entries
        /// and rebuilds the field map's column list from their attribute names. Every outcome,
        /// success or failure, is reported only through _testResult.
        /// </summary>
        private async Task DoTestAsync() {
            try {
                if (string.IsNullOrEmpty(_serverUrl.Value))
                {
                    _testResult.Value = "LDAP server URL required.";
                    return;
                }

                if (string.IsNullOrEmpty(_searchBase.Value))
                {
                    _testResult.Value = "Search base required.";
                    return;
                }

                using LdapClient ldap = new LdapClient(_serverUrl.Value, _validateServer.Selected, int.TryParse(_timeout.Value, out int timeout) ? timeout : 2000, _username.Value, _password.Value, _stayConnected.Selected);
                Novell.Directory.Ldap.LdapEntry[] results;
                // Asks for a single page of 20 entries, starting with a null cookie, and ignores
                // the next-page cookie, so only the first page supplies attribute names.
                try {
                    (var entries, _) = await ldap.DoPagedSearchAsync(_searchBase.Value, (LdapSearchScope)_searchScope.Value, "(objectClass=*)", 20, true, null).ConfigureAwait(true);
                    results = entries;
                }
                catch(LdapException ex) {
                    Logger.Exception(ex);
                    // The LDAP-specific message is preferred, with Message as the fallback. The
                    // result code is appended, for example "Error: Invalid Credentials. (49)".
                    _testResult.Value = $"Error: {ex.LdapErrorMessage ?? ex.Message}. ({ex.ResultCode})";
                    return;
                }

                // The column list is cleared only after the search succeeds, so a failed test
                // keeps the earlier columns. "(none)" is always put back as the first entry.
                _attributes.DatabaseColumns.Clear();
                _attributes.DatabaseColumns.Add("(none)");
                // The set removes duplicates across entries, with case-sensitive comparison, so
                // "cn" and "CN" would both appear.
                var foundAttrs = new HashSet<string>();
                foreach (var entry in results) {
                    var keys = entry.GetAttributeSet().Keys;
                    foreach (var attrName in keys) {
                        foundAttrs.Add(attrName);
                    }
                }
                foreach (var s in foundAttrs.OrderBy(n => n)) {
                    _attributes.DatabaseColumns.Add(s);
                }

                // The count covers only real attribute names and leaves out the "(none)" entry.
                _testResult.Value = $"Found {foundAttrs.Count} attributes.";
                return;
            }
            catch (LdapException ex) {
                // This catch covers failures outside the inner try, such as errors raised while
                // the LdapClient is being created.
                Logger.Exception(ex);
                _testResult.Value = (ex.LdapErrorMessage ?? ex.Message).AddSuffix(".") + $" ({ex.ResultCode})";
            }
            catch (Exception ex) {
                Logger.Exception(ex);
                _testResult.Value = ex.Message.AddSuffix(".");
            }
        }

        /// <summary>
        /// For each column that no mapping uses yet, guesses a well-known field. It then assigns
        /// the column to a free built-in descriptor of that name or adds a custom mapping for it.
        /// Finally it drops custom mappings that are left without a column.
        /// </summary>
        private void GuessMaps(object sender, EventArgs e) {
            // Counts as free any mapping with no column, with "(none)", or with a column no longer
            // in DatabaseColumns. The Where is lazy and is evaluated again in each MapField call,
            // so a descriptor that gets a column stops being free for later attributes.
            IEnumerable<FieldMap.Mapping> unmappedFields = _attributes.Mappings.Where(m => string.IsNullOrEmpty(m.ColumnName) || "(none)".Equals(m.ColumnName, StringComparison.OrdinalIgnoreCase) || !_attributes.DatabaseColumns.Contains(m.ColumnName, StringComparer.OrdinalIgnoreCase));

            // Columns come in sorted order, so when several names map to one field the first one
            // wins. For example, "c" claims "Country", and "country" then finds no free "Country";
            // because Country does not add custom mappings, it stays unmapped.
            foreach(var attributeName in _attributes.DatabaseColumns.Where(c => !_attributes.Mappings.Any(m => c.Equals(m.ColumnName, StringComparison.OrdinalIgnoreCase)))) {
                // This attribute is not yet mapped.
                var fieldName = GuessFieldWellKnownName(attributeName);

                // Try find place to map this...
                string mappedFieldName = Regex.Replace(fieldName.ToString(), "([a-z])([A-Z])", "$1 $2", RegexOptions.Compiled);
                // mappedFieldName splits the enum name at lowercase-to-uppercase boundaries, so
                // PostalCode becomes "Postal Code", which matches the built-in DescriptorName.
                // County has no built-in descriptor, so it matches nothing and nothing is added.
                switch(fieldName) {
                    case FieldWellKnownName.Phone:
                        // Phone allows a custom mapping. If "Phone" is already taken,
                        // telephoneNumber is added as its own entry with DescriptorTypeName
                        // "Phone".
                        MapField(unmappedFields, "Phone", attributeName, true);     break;
                        
                    case FieldWellKnownName.Fax:
                        MapField(unmappedFields, "Fax", attributeName, false);      break;

                    case FieldWellKnownName.Country:
                    case FieldWellKnownName.State:
                    case FieldWellKnownName.City:
                    case FieldWellKnownName.Building:
                    case FieldWellKnownName.PostalCode:
                    case FieldWellKnownName.Street:
                    case FieldWellKnownName.ContactName:
                    case FieldWellKnownName.Notes:
                    case FieldWellKnownName.Department:
                    case FieldWellKnownName.CompanyName:
                    case FieldWellKnownName.JobTitle:
                    case FieldWellKnownName.ContactType:
                    case FieldWellKnownName.County:
                    case FieldWellKnownName.Address:
                    case FieldWellKnownName.FirstName:
                    case FieldWellKnownName.LastName:
                        MapField(unmappedFields, mappedFieldName, attributeName, false); break;

                    default:
                        // A null list skips the lookup, so every unrecognised attribute becomes a
                        // new mapping whose DescriptorName is the attribute and whose type name is
                        // "Custom". For example, "mail" becomes a custom "mail" entry.
                        MapField(null, mappedFieldName, attributeName, true); break;
                }
            }

            // Remove all unused fields that need to be added as Custom attribute if matched
            for(int i = _attributes.Mappings.Count - 1; i >= 0; i--) {
                // The loop runs backward so RemoveAt does not shift indexes still to be visited.
                // Built-ins are created with Custom = false and are always kept.
                if(_attributes.Mappings[i].Custom && (string.IsNullOrEmpty(_attributes.Mappings[i].ColumnName) || "(none)".Equals(_attributes.Mappings[i].ColumnName, StringComparison.OrdinalIgnoreCase))) {
                    _attributes.Mappings.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Fills the first free mapping with an exact DescriptorName match. If there is none and
        /// adding is allowed, it appends a mapping named after the column, with descriptorName as
        /// its type name.
        /// </summary>
        private void MapField(IEnumerable<FieldMap.Mapping> unmappedFields, string descriptorName, string columnName, bool addCustomMappingIfNotFound) {
            var mapping = unmappedFields?.FirstOrDefault(field => field.DescriptorName == descriptorName);
            if(mapping != null) {
                mapping.ColumnName = columnName;
                return;
            }

            if (addCustomMappingIfNotFound) {
                _attributes.Mappings.Add(new FieldMap.Mapping { ColumnName = columnName, DescriptorName = columnName, DescriptorTypeName = descriptorName });
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "CN" or "Street" fall through to Custom.
        /// Several aliases can lead to the same field, for example "l", "locality" and
        /// "localityName" all give City.
        /// </summary>
        private static FieldWellKnownName GuessFieldWellKnownName(string attributeName) {
            // https://ldap.com/ldap-oid-reference-guide/
            return attributeName switch {
                // Address
                "c"    or "country"    or "countryName"       => FieldWellKnownName.Country,
                "localityName" or "locality" or "l"           => FieldWellKnownName.City,
                "st"                                          => FieldWellKnownName.State,
                "houseIdentifier"                             => FieldWellKnownName.Building,
                "street"                                      => FieldWellKnownName.Street,
                "postalAddress"                               => FieldWellKnownName.Address,
                "postalCode"                                  => FieldWellKnownName.PostalCode,

                // Business-details
                "businessCategory"                            => FieldWellKnownName.ContactType,
                "facsimileTelephoneNumber"                    => FieldWellKnownName.Fax,
                "ou" or "organizationalUnit" or "organizationalUnitName" => FieldWellKnownName.Department,
                "organization" or "organizationName" or "o"   => FieldWellKnownName.CompanyName,
                "telephoneNumber"                             => FieldWellKnownName.Phone,
                "title"                                       => FieldWellKnownName.JobTitle,

                // ContactEntity
                "cn" or "name"                                => FieldWellKnownName.ContactName,
                "description"                                 => FieldWellKnownName.Notes,
                "givenName" or "gn"                           => FieldWellKnownName.FirstName,
                "sn"                                          => FieldWellKnownName.LastName,

                _ => FieldWellKnownName.Custom,
            };
        }
        #endregion
    }

}
