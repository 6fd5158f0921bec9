/*
 * Builds the settings form: the constructor creates the username, password,
 * development-environment and entity controls. LoadConfig fills them from stored settings, or from
 * defaults when storage is null. SaveConfig copies the control values back into the same settings
 * object and writes it to storage, so LoadConfig must run before SaveConfig to set
 * _currentSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Redtail
{
    public class RedtailConfig : CrmConfiguration
    {
        /// <summary>
        /// Holds the controls in the order that Controls returns them; Controls hands out a new
        /// array copy each time.
        /// </summary>
        private readonly List<BaseControl> _controls = new List<BaseControl>();

        public RedtailConfig(RedtailAddin addin)
            : base(addin)
        {
            CreateControls();
        }

        private TextBox _Username;
        private TextBox _Password;
        private OptionButton _DevEnvironment;
        private OptionList _enabledEntityNames;
        private RedtailSettings _currentSettings;
        public override BaseControl[] Controls => _controls.ToArray();

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.Username = _Username.Value;
            _currentSettings.Password = _Password.Value;
            // Selected values that are not strings become null entries.
            _currentSettings.EnabledRecordTypeNames = _enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();
            _currentSettings.DevEnvironment = _DevEnvironment.Selected;
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            _currentSettings = (null == storage)
                ? new RedtailSettings()
                : await RedtailSettings.LoadAsync(storage).ConfigureAwait(false);            
            _Username.Value = _currentSettings.Username;
            _Password.Value = _currentSettings.Password;
            _DevEnvironment.Selected = _currentSettings.DevEnvironment;
            // When no enabled names are stored, every supported record type is selected.
            _enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ?? RedtailAddin.SupportedRecordTypeNames;

        }

        /// <summary>
        /// Runs from the constructor before LoadConfig, when _currentSettings is still null, so the
        /// fallbacks give empty text and select all supported record types.
        /// </summary>
        private void CreateControls()
        {
            _Username = new TextBox { Label = "Username", Value = _currentSettings?.Username ?? "" };

            _Password = new TextBox { Label = "Password", Value = _currentSettings?.Password ?? "", IsPassword = true };

            _DevEnvironment = new OptionButton { Label = "Development Environment",Type=OptionButton.OptionButtonType.CheckBox };

            _enabledEntityNames = new OptionList(RedtailAddin.SupportedRecordTypeNames) { Label = "Entities", ListType = OptionList.OptionListType.Grid, SelectedValues = _currentSettings?.EnabledRecordTypeNames ?? RedtailAddin.SupportedRecordTypeNames };

            // Clearing first means a repeated call does not add the controls twice.
            _controls.Clear();
            // _enabledEntityNames is added to the visible controls, so the user can change its
            // selection.
            _controls.AddRange(new BaseControl[] { _Username, _Password, _DevEnvironment, _enabledEntityNames });

        }

    }
}
