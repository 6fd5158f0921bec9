/*
 * Builds the add-in's settings form and moves values between its controls and a
 * SmartOfficeSettings object. The constructor creates the controls once. LoadConfig reads settings
 * from storage, or uses defaults when storage is null, fills the controls and keeps that object.
 * SaveConfig copies the control values back onto the same object and writes it to the given
 * storage. Settings the form does not show, such as the version or API key, are left as they were
 * loaded, because SaveConfig edits the loaded object instead of building a new one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.SmartOffice
{
    public class SmartOfficeConfig : CrmConfiguration
    {
        private readonly List<BaseControl> _controls = new List<BaseControl>();

        /// <summary>
        /// ToArray returns a fresh copy on each call, so callers cannot change the form's own
        /// control list.
        /// </summary>
        public override BaseControl[] Controls => _controls.ToArray();

        private TextBox _ApiSiteName;
        private TextBox _ApiUserName;
        private TextBox _AppUrl;
        private OptionButton _SandboxInstance;
        private TextBox _OfficeName;
        private TextBox _Username;
        private TextBox _Password;
        private OptionList _enabledEntityNames;
        /// <summary>
        /// This is the object SaveConfig edits and saves, so edits to it stay between a load and
        /// the next save.
        /// </summary>
        private SmartOfficeSettings _currentSettings;

        public SmartOfficeConfig(SmartOfficeAddin addin) : base(addin)
        {
            CreateControls();
        }

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // LoadConfig must run before saving, because _currentSettings is only set there.
            _currentSettings.ApiSiteName = _ApiSiteName.Value;
            _currentSettings.ApiUserName = _ApiUserName.Value;
            _currentSettings.AppUrl = _AppUrl.Value;
            _currentSettings.OfficeName = _OfficeName.Value;
            _currentSettings.Username = _Username.Value;
            _currentSettings.Password = _Password.Value;
            // Only the selected entity names are stored; Load turns them back into record types by
            // plural name.
            _currentSettings.EnabledRecordTypeNames = _enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();
            // The sandbox flag comes from the checkbox's Selected state, not from a text value.
            _currentSettings.SandboxInstance = _SandboxInstance.Selected;

            // Writes to the storage passed here, which need not be the one LoadConfig read from.
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // A null storage gives fresh default settings, the same fallback SmartOfficeAddin uses
            // when it loads.
            if (storage == null)
            {
                _currentSettings = new SmartOfficeSettings();
            }
            else
            {
                _currentSettings = await SmartOfficeSettings.LoadAsync(storage).ConfigureAwait(false);
            }

            _ApiSiteName.Value = _currentSettings.ApiSiteName;
            _ApiUserName.Value = _currentSettings.ApiUserName;
            _AppUrl.Value = _currentSettings.AppUrl;
            _OfficeName.Value = _currentSettings.OfficeName;
            _Username.Value = _currentSettings.Username;
            _Password.Value = _currentSettings.Password;
            _SandboxInstance.Selected = _currentSettings.SandboxInstance;
            // When no entity list has been stored, every supported type is preselected.
            _enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ?? SmartOfficeAddin.SupportedRecordTypeNames;
        }

        private void CreateControls()
        {
            _SandboxInstance = new OptionButton
            {
                Type = OptionButton.OptionButtonType.CheckBox,
                Label = "Sandbox instance"
            };
            _ApiSiteName = new TextBox { Label = "API site name" };
            _ApiUserName = new TextBox { Label = "API user name" };
            _AppUrl = new TextBox { Label = "Application URL" };
            _OfficeName = new TextBox { Label = "Office name" };
            _Username = new TextBox { Label = "Username" };
            _Password = new TextBox { Label = "Password", IsPassword = true };
            // The grid offers exactly the plural names in SupportedRecordTypeNames, the names that
            // SmartOfficeAddin.Load matches without regard to case.
            _enabledEntityNames = new OptionList(SmartOfficeAddin.SupportedRecordTypeNames)
            {
                Label = "Entities",
                ListType = OptionList.OptionListType.Grid
            };
            // _currentSettings is still null during construction, so this always selects every
            // supported type until LoadConfig replaces the selection.
            _enabledEntityNames.SelectedValues = _currentSettings?.EnabledRecordTypeNames ?? SmartOfficeAddin.SupportedRecordTypeNames;

            // Clearing first means a second call would not list any control twice.
            _controls.Clear();
            // This order sets the display order of the settings form.
            _controls.AddRange(new BaseControl[]
            {
                _AppUrl,
                _SandboxInstance,
                _ApiSiteName,
                _ApiUserName,
                _OfficeName,
                _Username,
                _Password,
                _enabledEntityNames
            });
        }
    }
}
