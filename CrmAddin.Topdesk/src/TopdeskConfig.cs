/*
 * Builds the add-in's settings form (host, username, password and an entity grid) and moves values
 * between it and TopdeskSettings. LoadConfig reads settings from storage, or uses defaults when no
 * storage is given, and fills the controls. SaveConfig copies the controls back into those same
 * settings and writes them out. Only LoadConfig assigns the settings object, so it must run before
 * SaveConfig.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Topdesk
{
    public class TopdeskConfig : CrmConfiguration
    {
        public TopdeskConfig(TopdeskAddin addin)
        : base(addin)
        {
            CreateControls();
        }

        /// <summary>
        /// Returns a new array on each call, so callers cannot alter the held control list.
        /// </summary>
        public override BaseControl[] Controls => _controls.ToArray();

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.Url = _url.Value;
            _currentSettings.Username = _username.Value;
            _currentSettings.Password = _password.Value;
            // Any selected value that is not a string becomes a null entry.
            _currentSettings.EnabledRecordTypeNames =
                _enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // A null storage gives default settings that are not tied to any storage. SaveConfig
            // still works afterwards because it writes to the storage it is passed.
            _currentSettings = storage == null ? new TopdeskSettings() : await TopdeskSettings.LoadAsync(storage).ConfigureAwait(false);
            _url.Value = _currentSettings.Url;
            _username.Value = _currentSettings.Username;
            _password.Value = _currentSettings.Password;
            _enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ?? TopdeskAddin.SupportedRecordTypeNames;
        }

        private void CreateControls()
        {
            _url = new TextBox
                       {
                           Label = "Host"
                       };
            _username = new TextBox
                            {
                                Label = "Username"
                            };
            _password = new TextBox
                            {
                                Label = "Application password",
                                IsPassword = true
                            };
            _enabledEntityNames = new OptionList(TopdeskAddin.SupportedRecordTypeNames)
                                      {
                                          Label = "Entities",
                                          ListType = OptionList.OptionListType.Grid
                                      };
            // At construction no settings are loaded yet, so this selects every supported record
            // type.
            _enabledEntityNames.SelectedValues = _currentSettings?.EnabledRecordTypeNames ??
                                                 TopdeskAddin.SupportedRecordTypeNames;
            // Clearing first keeps the list at exactly these four controls if the method runs
            // again.
            _controls.Clear();
            _controls.AddRange(
                new BaseControl[]
                    {
                        _url, _username, _password, _enabledEntityNames
                    });
        }

        private TextBox _url;
        private TextBox _username;
        private TextBox _password;
        private OptionList _enabledEntityNames;
        private readonly List<BaseControl> _controls = new();
        private TopdeskSettings _currentSettings;
    }
}
