/*
 * Builds the add-in's settings form and moves values between its controls and a WorkbooksSettings
 * object. LoadConfig reads settings from storage, or uses defaults, fills the controls and, when
 * an API key is present, starts a background listing of record types. SaveConfig copies the
 * control values back into that same settings object and writes it out. ListRecordTypesAsync logs
 * in with the entered key, queries built-in and custom record types, rebuilds the grid and
 * restores a selection, showing any failure in the tip control.
 */
using CrmAddin.Workbooks.Api;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Workbooks
{
    public class WorkbooksConfig : CrmConfiguration
    {
        readonly List<BaseControl> _controls = new List<BaseControl>();
        TextBox _apiKey;
        OptionList _phoneSearchMode;
        Button _listRecordTypes;
        Tip _error;
        OptionList _enabledEntityNames;
        /// <summary>
        /// Assigned only by LoadConfig, so LoadConfig must run before SaveConfig. SaveConfig
        /// changes and writes this same instance, so its cache positions are kept.
        /// </summary>
        WorkbooksSettings _currentSettings;

        public override BaseControl[] Controls => _controls.ToArray();

        public WorkbooksConfig(WorkbooksAddin addin)
            : base(addin)
        {
            CreateControls();
        }

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // Only the API key, phone mode and selected record-type names come from the form;
            // other fields such as CacheInfo keep their loaded values and are written as well.
            _currentSettings.ApiKey = _apiKey.Value;
            _currentSettings.PhoneSearchMode = (string)_phoneSearchMode.Value;
            _currentSettings.EnabledRecordTypeNames =
                _enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // A null storage gives in-memory defaults; otherwise the settings are read from that
            // storage and bound to it.
            _currentSettings = storage != null
                ? await WorkbooksSettings.LoadAsync(storage).ConfigureAwait(false)
                : new WorkbooksSettings();
            _apiKey.Value = _currentSettings.ApiKey;
            _phoneSearchMode.Value = _currentSettings.PhoneSearchMode;
            // If no names were saved, every built-in display name is selected: People,
            // Organisations and Sales Lead People.
            _enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ??
                WorkbooksSettings.BuiltInClassDisplayNames.Values.ToArray();
            // The grid holds no items until record types are listed, so with a saved key the
            // listing runs at once and then re-selects the saved names in the rebuilt grid.
            if (!string.IsNullOrWhiteSpace(_apiKey.Value))
                Task.Run(async () =>
                {
                    object[] valuesToSelect = _currentSettings.EnabledRecordTypeNames;
                    await ListRecordTypesAsync(valuesToSelect).ConfigureAwait(true);
                });
        }

        void CreateControls()
        {
            _apiKey = new TextBox { Label = "API key", IsPassword = true };
            _phoneSearchMode = new OptionList(new[] { "Tokens", "E.164", "Formatted", "Unformatted" })
            {
                Label = "Telephone number search mode"
            };
            _enabledEntityNames = new OptionList(Enumerable.Empty<string>())
            {
                Label = "Record types",
                ListType = OptionList.OptionListType.Grid
            };
            _listRecordTypes = new Button { Label = "List record types" };
            _listRecordTypes.Clicked += ListRecordTypes_Clicked;
            _error = new Tip();
            _controls.Clear();
            _controls.AddRange(new BaseControl[]
            {
                _apiKey, _phoneSearchMode, _enabledEntityNames, _listRecordTypes, _error
            });
        }

        /// <summary>
        /// Passes the current selection so that ticked types survive the list being cleared and
        /// rebuilt.
        /// </summary>
        async void ListRecordTypes_Clicked(object sender, EventArgs e)
        {
            await ListRecordTypesAsync(_enabledEntityNames.SelectedValues).ConfigureAwait(true);
        }

        async Task ListRecordTypesAsync(object[] valuesToSelect)
        {
            try
            {
                // Stays disabled for the whole call. The finally block re-enables it on every
                // path, including the early return after an error phrase.
                _listRecordTypes.Enabled = false;
                var http = HttpClientFactory.Default.CreateHttpClient(inner =>
                    ((WorkbooksAddin)base.Addin).CreateLoggingHttpHandler(inner));
                var client = new WorkbooksApiClient(http, _apiKey.Value);
                await client.LoginAsync().ConfigureAwait(true);
                // Metadata is requested only for the built-in class names. Rows whose class has no
                // display-name entry are skipped below.
                var classNames = WorkbooksSettings.BuiltInClassDisplayNames.Keys.ToArray();
                var types = await client.GetMetadataTypesAsync(classNames).ConfigureAwait(true);
                _enabledEntityNames.Items.Clear();
                foreach (var rt in types.Data)
                {
                    var displayName = WorkbooksSettings.BuiltInClassDisplayNames.TryGetValue(
                        rt.ClassName, out var dn) ? dn : "";
                    if (string.IsNullOrEmpty(displayName)) continue;
                    _enabledEntityNames.Items.Add(new OptionList.ListItem(displayName,
                        rt.HumanClassNamePlural, false, _enabledEntityNames));
                }
                // Fetch custom record types that have a phone-like field
                var fields = await client.GetCustomFieldsAsync(new[] { "phone_link" }, Array.Empty<string>()).ConfigureAwait(true);
                // Custom record types are offered only if they own a phone_link field. Field
                // resource types that start with the custom prefix are collected once each, then
                // looked up by resource_type.
                var customTables = fields.Data
                    .Where(f => f.ResourceType.StartsWith(WorkbooksSettings.CustomClassNamePrefix))
                    .Select(f => f.ResourceType)
                    .Distinct()
                    .ToArray();
                var customRecordTypes = await client.GetCustomRecordTypesAsync(
                    "resource_type", customTables).ConfigureAwait(true);
                foreach (var crt in customRecordTypes.Data)
                    _enabledEntityNames.Items.Add(new OptionList.ListItem(
                        crt.NamePlural, crt.NamePlural, false, _enabledEntityNames));

                // The selection is restored only after all items exist; a null list clears it.
                _enabledEntityNames.SelectedValues = valuesToSelect ?? Array.Empty<object>();
            }
            catch (HttpResponseException ex)
            {
                Logger.Exception(ex);
                try
                {
                    // The response body may carry a JSON failure_message. If the body can't be
                    // parsed or the phrase is empty, the empty catch falls through and the status
                    // code is shown instead.
                    string errorPhrase = (string)JObject.Parse(ex.Content)["failure_message"];
                    if (!string.IsNullOrEmpty(errorPhrase))
                    {
                        _error.Value = errorPhrase;
                        return;
                    }
                }
                catch { }
                _error.Value = string.Format("Error: {0}", ex.StatusCode);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                _error.Value = ex.Message;
            }
            finally
            {
                _listRecordTypes.Enabled = true;
            }
        }
    }
}
