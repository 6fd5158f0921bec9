/*
 * Runs the configuration page of a SharePoint-lists CRM add-in: it builds the controls for the
 * client id, authorization, site and list pickers, and the mapping of list columns to contact
 * fields. LoadConfig reads the settings; if tokens are cached, it builds the MSAL app and Graph
 * client and refreshes the token in the background, then fills the site picker. Choosing a site
 * loads its lists, and choosing a list loads its columns and merges the saved mappings into the
 * field map. GuessMaps fills empty mappings from column names. SaveConfig writes everything back
 * and resets the delta link when any setting changed. LoadConfig must run before SaveConfig or a
 * client id edit, since both write into _currentSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.SharePointLists.Api;
using Microsoft.Identity.Client;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;
using Logger = IXRIRIX.Common.Logging.Logger;


namespace CrmAddin.SharePointLists
{
    /// <summary>
    /// Holds one settings object, one MSAL app and one Graph client. The event handlers share
    /// these, and InitMsal replaces the app and client whenever authorization starts or cached
    /// tokens are loaded.
    /// </summary>
    public class SharePointListsConfig : CrmConfiguration
    {
        private TextBox _clientId;
        private Button _authorize;
        private Button _cancelAuth;
        private Tip _authState;
        private OptionList _site;
        private OptionList _list;
        private FieldMap _columns;

        /// <summary>
        /// Filled once in CreateControls. The order of this list is the order in which Controls
        /// returns the controls.
        /// </summary>
        private readonly List<BaseControl> _controls = new List<BaseControl>();
        /// <summary>
        /// Each authorization attempt gets its own source, created in Authorize_Clicked and
        /// disposed in its finally block; CancelAuth_Clicked cancels whichever one is current.
        /// </summary>
        private CancellationTokenSource _authCanceller;
        /// <summary>
        /// Null until LoadConfig assigns it. The client id handler and SaveConfig both change it in
        /// place.
        /// </summary>
        private SharePointListsSettings _currentSettings;
        private IPublicClientApplication _msalApp;
        private SharePointGraphClient _client;
        /// <summary>
        /// Holds the filtered columns of the last list whose columns were loaded. It stays null
        /// until then, and GuessMaps treats null as no columns.
        /// </summary>
        private ColumnDefinition[] _selectedListColumns;

        /// <summary>
        /// Each descriptor and type name is the enum name from GuessFieldWellKnownName split into
        /// words, for example JobTitle becomes "Job Title", so guessed names match these entries.
        /// They are not custom, so the removal loop in GuessMaps keeps them even when unmapped.
        /// </summary>
        private static readonly FieldMap.Mapping[] BuiltInColumns = new[]
        {
            new FieldMap.Mapping { DescriptorName = "Company Name", DescriptorTypeName = "Company Name", Custom = false },
            new FieldMap.Mapping { DescriptorName = "Contact Name", DescriptorTypeName = "Contact Name", Custom = false },
            new FieldMap.Mapping { DescriptorName = "First Name", DescriptorTypeName = "First Name", Custom = false },
            new FieldMap.Mapping { DescriptorName = "Last Name", DescriptorTypeName = "Last Name", Custom = false },
            new FieldMap.Mapping { DescriptorName = "Contact Type", DescriptorTypeName = "Contact Type", Custom = false },
            new FieldMap.Mapping { DescriptorName = "Phone", DescriptorTypeName = "Phone", Custom = false },
            new FieldMap.Mapping { DescriptorName = "Email", DescriptorTypeName = "Email", Custom = false },
            new FieldMap.Mapping { DescriptorName = "Notes", DescriptorTypeName = "Notes", Custom = false },
            new FieldMap.Mapping { DescriptorName = "Job Title", DescriptorTypeName = "Job Title", Custom = false },
            new FieldMap.Mapping { DescriptorName = "Department", DescriptorTypeName = "Department", Custom = false },
            new FieldMap.Mapping { DescriptorName = "Fax", DescriptorTypeName = "Fax", Custom = false },
            new FieldMap.Mapping { DescriptorName = "Address", DescriptorTypeName = "Address", Custom = false },
            new FieldMap.Mapping { DescriptorName = "Building", DescriptorTypeName = "Building", Custom = false },
            new FieldMap.Mapping { DescriptorName = "Street", DescriptorTypeName = "Street", Custom = false },
            new FieldMap.Mapping { DescriptorName = "City", DescriptorTypeName = "City", Custom = false },
            new FieldMap.Mapping { DescriptorName = "Postal Code", DescriptorTypeName = "Postal Code", Custom = false },
            new FieldMap.Mapping { DescriptorName = "State", DescriptorTypeName = "State", Custom = false },
            new FieldMap.Mapping { DescriptorName = "Country", DescriptorTypeName = "Country", Custom = false }
        };

        public SharePointListsConfig(SharePointListsAddin addin) : base(addin)
        {
            CreateControls();
        }

        /// <summary>
        /// Returns a new array copy on each call, so callers can't change the internal list.
        /// </summary>
        public override BaseControl[] Controls => _controls.ToArray();

        private void CreateControls()
        {
            var addin = (SharePointListsAddin)Addin;

            _clientId = new TextBox {
                Label = "Client id"
            };

            // Any change to the value disables Authorize first. Only a value that parses as a Guid
            // is copied into the settings and enables the button again, so typing "abc" leaves the
            // last valid id in the settings.
            _clientId.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName.Equals(nameof(BaseControl.Value), StringComparison.Ordinal))
                {
                    _authorize.Enabled = false;
                    if (Guid.TryParse(_clientId.Value, out _))
                    {
                        _currentSettings.ClientId = _clientId.Value;
                        _authorize.Enabled = true;
                    }
                }
            };

            _authorize = new Button {
                Label = "Authorize..."
            };
            _authorize.Clicked += Authorize_Clicked;

            _cancelAuth = new Button {
                Label = "Cancel", 
                Visible = false,
            };
            _cancelAuth.Clicked += CancelAuth_Clicked;

            _authState = new Tip {
                Value = "Not authorized"
            };

            _site = new OptionList(Enumerable.Empty<OptionList.ListItem>())
            {
                Label = "Site",
                ListType = OptionList.OptionListType.SelectionBox,
                Enabled = false
            };
            // Selections cascade: choosing a site reloads the lists, and choosing a list reloads
            // the columns.
            _site.ItemSelectedChanged += ListListsAsync;

            _list = new OptionList(Enumerable.Empty<OptionList.ListItem>())
            {
                Label = "List",
                ListType = OptionList.OptionListType.SelectionBox,
                Enabled = false
            };
            _list.ItemSelectedChanged += ListColumnsAsync;

            // Starts with only the built-in descriptors; saved custom mappings are added when a
            // list's columns are loaded.
            _columns = new FieldMap(BuiltInColumns, null);
            _columns.GuessMappings += GuessMaps;

            _controls.Clear();
            _controls.AddRange(new BaseControl[] { _clientId, _authorize, _cancelAuth, _site, _list, _authState, _columns });

            // list columns when list selected
            async void ListColumnsAsync(object sender, OptionList.ListItemChangedEventArgs e)
            {
                try
                {
                    // Disables the pickers and the map while the request runs so the selection
                    // can't change mid-load; the finally block enables them again even after a
                    // failure.
                    _site.Enabled = _list.Enabled = _columns.Enabled = false;
                    _columns.DatabaseColumns.Clear();
                    // "(none)" is always the first choice. The code elsewhere treats it like an
                    // empty column name, meaning unmapped.
                    _columns.DatabaseColumns.Add("(none)");

                    var site = _site.Value as Site;
                    var siteId = site?.Id;
                    var list = _list.Value as ListMetadata;
                    var listId = list?.Id;
                    // If no site or no list is selected, the choices stay at just "(none)" and the
                    // mappings are left as they are.
                    if (siteId != null && listId != null)
                    {
                        var response = await _client.GetColumnsAsync(siteId, listId).ConfigureAwait(true);
                        // Keeps only columns whose Hidden and ReadOnly flags compare equal to
                        // false and that are text or hyperlink/picture columns; GuessMaps later
                        // guesses only from this filtered set.
                        _selectedListColumns = response.Value.Where(c => c.Hidden == false && c.ReadOnly == false && (c.Text != null || c.HyperlinkOrPicture != null)).ToArray();
                        foreach (var column in _selectedListColumns)
                        {
                            if (column.Hidden != true)
                                _columns.DatabaseColumns.Add(column.DisplayName);
                        }

                        // add missing custom columns
                        foreach (var map in _currentSettings?.Columns?.Where(map => !string.IsNullOrEmpty(map.ColumnName) && !"(none)".Equals(map.ColumnName, StringComparison.OrdinalIgnoreCase)) ?? Enumerable.Empty<FieldMap.Mapping>())
                        {
                            // Matches by descriptor name. A saved mapping overwrites the column
                            // and type of the matching entry, and otherwise a copy is added, so
                            // edits in the control don't touch the saved settings before
                            // SaveConfig.
                            var m = _columns.Mappings.FirstOrDefault(mapping => mapping.DescriptorName == map.DescriptorName);
                            if (m == null)
                                _columns.Mappings.Add(CopyMapping(map));
                            else {
                                m.ColumnName = map.ColumnName;
                                m.DescriptorTypeName = map.DescriptorTypeName;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex);
                    // Failures appear in the authorization tip, since the page has no other status
                    // control.
                    _authState.Value = "Failed to list columns: " + ex.Message;
                }
                finally
                {
                    _site.Enabled = _list.Enabled = _columns.Enabled = true;
                }
            }
        }

        // user clicked 'Guess!'
        private void GuessMaps(object sender, EventArgs e)
        {
            // This query is lazy and runs again on each MapField call. Once a field is mapped to a
            // column, it leaves the set. A field counts as unmapped if its column is empty,
            // "(none)" or no longer among the list's columns.
            var unmappedFields = _columns.Mappings.Where(m => string.IsNullOrEmpty(m.ColumnName) || "(none)".Equals(m.ColumnName, StringComparison.OrdinalIgnoreCase) || !_columns.DatabaseColumns.Contains(m.ColumnName, StringComparer.OrdinalIgnoreCase));

            // Skips any column already chosen by some mapping, compared case-insensitively, so
            // guessing never maps the same column twice.
            foreach (var column in (_selectedListColumns ?? Array.Empty<ColumnDefinition>()).Where(c => !_columns.Mappings.Any(m => c.DisplayName.Equals(m.ColumnName, StringComparison.OrdinalIgnoreCase))))
            {
                var built = GuessFieldWellKnownName(column);
                // Puts a space between a lowercase letter and the uppercase letter after it, so
                // "CompanyName" becomes "Company Name" to match the BuiltInColumns entries.
                var descriptorName = Regex.Replace(built.ToString(), "([a-z])([A-Z])", "$1 $2", RegexOptions.Compiled);

                switch (built)
                {
                    case FieldWellKnownName.Phone:
                        // Phone allows a custom mapping. With two phone columns, the first takes
                        // the built-in Phone field, which then drops out of the unmapped set, and
                        // the second gets a custom mapping typed "Phone".
                        MapField(unmappedFields, "Phone", column.DisplayName, true);
                        break;

                    case FieldWellKnownName.Fax:
                        // Without the custom flag, only the built-in Fax field can be filled; a
                        // second fax-like column stays unmapped.
                        MapField(unmappedFields, "Fax", column.DisplayName);
                        break;

                    case FieldWellKnownName.FirstName:
                    case FieldWellKnownName.LastName:
                    case FieldWellKnownName.CompanyName:
                    case FieldWellKnownName.Street:
                    case FieldWellKnownName.City:
                    case FieldWellKnownName.State:
                    case FieldWellKnownName.Country:
                    case FieldWellKnownName.JobTitle:
                    case FieldWellKnownName.Department:
                    case FieldWellKnownName.Picture:
                        // Maps only to a still-unmapped built-in entry with the same name. Picture
                        // has no entry in BuiltInColumns, so it maps only if the map already holds
                        // an unmapped "Picture" mapping.
                        MapField(unmappedFields, descriptorName, column.DisplayName);
                        break;

                    default:
                        // With a null set, no built-in entry can match, so any other result,
                        // including Custom, always adds a mapping named after the column with the
                        // enum name as its type.
                        MapField(unmappedFields: null, descriptorName, column.DisplayName, true);
                        break;
                }
            }

            // remove unused custom mappings
            for (var i = _columns.Mappings.Count - 1; i >= 0; i--)
            {
                // Goes backwards so RemoveAt doesn't shift entries not yet visited. Only custom
                // mappings with no real column are dropped.
                if (_columns.Mappings[i].Custom && (string.IsNullOrEmpty(_columns.Mappings[i].ColumnName) || "(none)".Equals(_columns.Mappings[i].ColumnName, StringComparison.OrdinalIgnoreCase)))
                    _columns.Mappings.RemoveAt(i);
            }
        }

        private void MapField(IEnumerable<FieldMap.Mapping> unmappedFields, string descriptorName, string columnName, bool addCustomMappingIfNotFound = false)
        {
            // A null set or no entry with that descriptor name gives null. The new mapping uses
            // the column's own name as its descriptor and the guessed name as its type.
            var map = unmappedFields?.FirstOrDefault(mapping => mapping.DescriptorName == descriptorName);
            if (map != null)
                map.ColumnName = columnName;
            else if (addCustomMappingIfNotFound)
                _columns.Mappings.Add(new FieldMap.Mapping { ColumnName = columnName, DescriptorName = columnName, DescriptorTypeName = descriptorName });
        }

        /// <summary>
        /// Tries to map a list column to a CRM model field.
        /// </summary>
        private static FieldWellKnownName GuessFieldWellKnownName(ColumnDefinition column)
        {
            // Removes spaces and parses ignoring case, so "job title" becomes "jobtitle" and
            // matches JobTitle. Enum.TryParse also accepts numeric text, so a column named like a
            // number parses to that enum value.
            if (Enum.TryParse(column.DisplayName.Replace(" ", ""), true, out FieldWellKnownName wellKnownName))
                return wellKnownName;

            // special cases
            if (column.HyperlinkOrPicture != null)
                return FieldWellKnownName.Picture;

            // no automatic match
            return FieldWellKnownName.Custom;
        }

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // Keeps the old values so the checks below can tell whether anything that affects sync
            // has changed.
            var oldClientId = _currentSettings.ClientId;
            var oldSiteId = _currentSettings.SiteId;
            var oldListId = _currentSettings.ListId;
            _currentSettings.ClientId = _clientId.Value;
            _currentSettings.SiteId = (_site.Value as Site)?.Id;
            _currentSettings.ListId = (_list.Value as ListMetadata)?.Id;
            // Drops only mappings with an empty column name; mappings set to "(none)" are saved
            // along with the rest.
            var columns = _columns.Mappings.Where(map => !string.IsNullOrEmpty(map.ColumnName)).ToArray();
            // A first save, with no saved columns yet, always counts as a change.
            var columnsModified = _currentSettings.Columns == null;
            if (_currentSettings.Columns != null)
            {
                // Compares in order and field by field, so the same mappings in a different order
                // count as a change.
                columnsModified = !(columns.Length == _currentSettings.Columns.Length);
                if (!columnsModified)
                {
                    for (var i = 0; i < columns.Length; i++)
                    {
                        if (columns[i].Custom != _currentSettings.Columns[i].Custom
                            || columns[i].ColumnName != _currentSettings.Columns[i].ColumnName
                            || columns[i].DescriptorName != _currentSettings.Columns[i].DescriptorName
                            || columns[i].DescriptorTypeName != _currentSettings.Columns[i].DescriptorTypeName)
                        {
                            columnsModified = true;
                            break;
                        }
                    }
                }
            }
            // Saves copies so later edits in the field map don't change the saved array.
            _currentSettings.Columns = columns.Select(CopyMapping).ToArray();
            // A change to the client, the site, the list or any mapping makes the saved delta link
            // stale.
            if (oldClientId != _currentSettings.ClientId || oldSiteId != _currentSettings.SiteId || oldListId != _currentSettings.ListId || columnsModified)
            {
                Logger.Trace("Config has changed. Marking next cache to start from the beginning.");
                _currentSettings.NextDeltaLink = null;
            }
            return _currentSettings.SaveTo(storage);
        }

        private static FieldMap.Mapping CopyMapping(FieldMap.Mapping map)
        {
            // Copies all four fields, so the stored and displayed mappings never share objects.
            return new FieldMap.Mapping { Custom = map.Custom, ColumnName = map.ColumnName, DescriptorName = map.DescriptorName, DescriptorTypeName = map.DescriptorTypeName };
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // Without storage, the page starts from default settings.
            if (storage == null)
                _currentSettings = new SharePointListsSettings();
            else
                _currentSettings = await SharePointListsSettings.LoadAsync(storage).ConfigureAwait(false);

            // Assigned only after _currentSettings exists, because the client id change handler
            // writes into it.
            _clientId.Value = _currentSettings.ClientId;
            
            // Tries silent sign-in only when tokens were saved; otherwise the user has to click
            // Authorize.
            if ((_currentSettings.OAuthTokens?.Length ?? 0) > 0)
            {
                InitMsal();
                // Fire and forget: LoadConfig returns without waiting. TryRefreshMsalTokenAsync
                // catches its own errors and reports them in the tip.
                Task.Run(async () => await TryRefreshMsalTokenAsync().ConfigureAwait(true));
            }
            else
                _authState.Value = "Not authorized.";
        }

        private async Task TryRefreshMsalTokenAsync()
        {
            try
            {
                // Uses the first cached account. With none, the silent call has no account to use
                // and MSAL reports that user interaction is needed.
                var cachedAccounts = await _msalApp.GetAccountsAsync().ConfigureAwait(true);
                var authResult = await _msalApp.AcquireTokenSilent(SharePointListsSettings.Scopes, cachedAccounts.FirstOrDefault()).ExecuteAsync().ConfigureAwait(true);
                _authState.Value = $"Authorized as {authResult.Account.Username}.";
                await ListSitesAsync().ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                // This error means the saved token can't be renewed silently, so the user has to
                // authorize again.
                if (ex is MsalUiRequiredException)
                    _authState.Value = "Authorization required.";
                else
                    _authState.Value = "Error: " + ex.Message;
            }
        }

        private async Task ListSitesAsync()
        {
            try
            {
                // Searches with an empty query to get every site visible to the signed-in account.
                var results = await _client.SearchSitesAsync(query: "").ConfigureAwait(true);
                // Prefers the site shown now, then the saved one. The index stays 0 if neither is
                // found, so the first site is selected.
                var currentSiteId = (_site.Value as Site)?.Id ?? _currentSettings.SiteId;
                var index = 0;
                _site.Items.Clear();
                for (var i = 0; i < results.Value.Length; i++)
                {
                    _site.Items.Add(new OptionList.ListItem(results.Value[i], results.Value[i].DisplayName, false, _site));
                    if (results.Value[i].Id == currentSiteId)
                        index = i;
                }
                _site.SelectedIndices = new [] { index };
                _site.Enabled = true;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                _authState.Value = "Could not retrieve sites: " + ex.Message;
            }
        }

        /// <summary>
        /// An async void event handler, so every exception is caught here; otherwise it would
        /// escape to the caller of the event.
        /// </summary>
        private async void ListListsAsync(object sender, OptionList.ListItemChangedEventArgs e)
        {
            try
            {
                // Reads the current list before Items is cleared, so the same list can be selected
                // again after reloading.
                var currentListId = (_list.Value as ListMetadata)?.Id ?? _currentSettings.ListId;
                var index = 0;
                _list.Items.Clear();
                // If no site is selected, the list picker is left empty.
                if (!(_site.Value is Site site))
                    return;

                var response = await _client.GetListsAsync(site.Id).ConfigureAwait(true);
                for (var i = 0; i < response.Value.Length; i++)
                {
                    _list.Items.Add(new OptionList.ListItem(response.Value[i], response.Value[i].DisplayName, false, _list));
                    if (response.Value[i].Id == currentListId)
                        index = i;
                }
                _list.SelectedIndices = new [] { index };
                _list.Enabled = true;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                _authState.Value = "Could not retrieve lists: " + ex.Message;
            }
        }

        /// <summary>
        /// Swaps Authorize for Cancel while the interactive sign-in runs, then lists the sites for
        /// the new account.
        /// </summary>
        private async void Authorize_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Disposes the previous source before replacing it, so only one attempt's token is
                // live.
                _authCanceller?.Dispose();
                _authCanceller = new CancellationTokenSource();

                _cancelAuth.Enabled = _cancelAuth.Visible = true;
                _authorize.Visible = false;
                var authResult = await GetNewMsalTokenAsync(_authCanceller).ConfigureAwait(true);
                _authState.Value = $"Authorized as {authResult.Account.Username}.";
                await ListSitesAsync().ConfigureAwait(true);
            }
            catch (OperationCanceledException)
            {
                _authState.Value = "Authorization cancelled.";
            }
            catch (MsalServiceException x)
            {
                Logger.Exception(x);
                // Turns the service error code into readable text, for example "invalid_client"
                // becomes "invalid client".
                var error = (x.ErrorCode ?? "authorization failed").Replace('_', ' ');
                _authState.Value = $"Error: {error}.";
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                // Shows only the first line of a message that may span several lines.
                _authState.Value = "Error: " + ex.Message.Split('\r').First();
            }
            finally
            {
                _cancelAuth.Visible = false;
                _authorize.Visible = true;
                // After disposal, a late Cancel click throws, and CancelAuth_Clicked swallows the
                // error.
                _authCanceller.Dispose();
            }
        }

        private void CancelAuth_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The empty catch absorbs errors from cancelling a source that is already
                // disposed.
                _authCanceller?.Cancel();
            }
            catch { }
        }

        private async Task<AuthenticationResult> GetNewMsalTokenAsync(CancellationTokenSource canceller)
        {
            InitMsal();
            // RunContinuationsAsynchronously stops the awaiting code from running inside SetResult
            // or SetException. A cancellation goes back to the caller as an exception, where the
            // OperationCanceledException handler shows it.
            var tcs = new TaskCompletionSource<AuthenticationResult>(TaskCreationOptions.RunContinuationsAsynchronously);

            try
            {
                // ForceLogin always shows the sign-in prompt even if an account is cached, and the
                // system browser is used instead of an embedded web view.
                var result = await _msalApp.AcquireTokenInteractive(SharePointListsSettings.Scopes)
                    .WithPrompt(Prompt.ForceLogin)
                    .WithUseEmbeddedWebView(false)
                    .ExecuteAsync(canceller.Token)
                    .ConfigureAwait(true);
                tcs.SetResult(result);
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
            }
            return await tcs.Task.ConfigureAwait(true);
        }

        private void InitMsal()
        {
            // Rebuilds the app from the current settings, so a changed client id takes effect, and
            // rebuilds the Graph client so it uses the new app.
            _msalApp = SharePointListsAddin.BuildMsalApp(_currentSettings);
            _client = SharePointGraphClient.Create(Addin as SharePointListsAddin, _msalApp, _currentSettings.LoginHint);
        }
    }
}
