/*
 * Builds the add-in's configuration form and moves values between its controls and RevIOSettings.
 * LoadConfig must run before SaveConfig, because _currentSettings is only assigned there and
 * SaveConfig writes the control values into that instance before saving it to the given storage.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using IXRIRIX.Common.Storage;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.RevIO
{
    public class RevIOConfig : CrmConfiguration
    {
        private readonly List<BaseControl> _controls = new List<BaseControl>();
        private TextBox _Username;
        private TextBox _Password;
        private OptionList _enabledEntityNames;
        private RevIOSettings _currentSettings;

        public override BaseControl[] Controls => _controls.ToArray();

        public RevIOConfig(RevIOAddin addin) : base(addin)
        {
            CreateControls();
        }

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.Username = _Username.Value;
            _currentSettings.Password = _Password.Value;

            // Selected values are cast to string; any value that is not a string becomes null in
            // the stored array.
            _currentSettings.EnabledRecordTypeNames = _enabledEntityNames.SelectedValues.Cast<object>().Select(v => v as string).ToArray();

            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            _currentSettings = storage == null
                ? new RevIOSettings()
                : await RevIOSettings.LoadAsync(storage).ConfigureAwait(false);

            // Missing credentials are shown as empty text rather than null.
            _Username.Value = _currentSettings.Username ?? "";
            _Password.Value = _currentSettings.Password ?? "";

            // Stored settings without enabled names select every supported record type.
            _enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ?? RevIOAddin.SupportedRecordTypeNames;
        }

        private void CreateControls()
        {
            var parent = (RevIOAddin)Addin;

            _Username = new TextBox
            {
                Label = "Username",
                Value = _currentSettings?.Username ?? "",
            };
            _Password = new TextBox
            {
                Label = "Password",
                Value = _currentSettings?.Password ?? "",
            };

            _enabledEntityNames = new OptionList(RevIOAddin.SupportedRecordTypeNames)
            {
                Label = "Entities",
                ListType = OptionList.OptionListType.Grid,
            };
            _enabledEntityNames.SelectedValues = _currentSettings?.EnabledRecordTypeNames ?? RevIOAddin.SupportedRecordTypeNames;

            // Clearing first keeps the list free of duplicates if the controls are built again.
            _controls.Clear();
            _controls.AddRange(new BaseControl[]
            {
                _Username,
                _Password,
            });
        }
    }
}
