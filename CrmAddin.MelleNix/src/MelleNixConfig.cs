/*
 * Builds the settings form (API key, user email, acceptance checkbox and entity grid) and copies
 * values between those controls and a MelleNixSettings instance. LoadConfig creates that instance
 * and fills the controls. SaveConfig writes the control values back into the same instance and
 * stores it as a whole, so LoadConfig must run first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.MelleNix
{
    public class MelleNixConfig : CrmConfiguration
    {
        private readonly List<BaseControl> _controls = new List<BaseControl>();

        private TextBox _APIKey;
        private TextBox _UserEmail;
        private OptionButton _acceptanceEnvironment;
        private OptionList _enabledEntityNames;

        /// <summary>
        /// Set only by LoadConfig; SaveConfig writes into it, so settings not shown on the form
        /// keep their loaded values.
        /// </summary>
        private MelleNixSettings _currentSettings;

        /// <summary>
        /// Constructs a future configurator.
        /// </summary>
        /// <param name="addin">The parent <see cref="MelleNixAddin"/></param>
        public MelleNixConfig(MelleNixAddin addin) : base(addin)
        {
            CreateControls();
        }

        /// <summary>
        /// Returns a new array on each call.
        /// </summary>
        public override BaseControl[] Controls => _controls.ToArray();

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.APIKey = _APIKey.Value;
            _currentSettings.UserEmail = _UserEmail.Value;
            _currentSettings.AcceptanceEnvironment = _acceptanceEnvironment.Selected;
            // Selected values are cast to string; a value that is not a string becomes null.
            _currentSettings.EnabledRecordTypeNames = _enabledEntityNames.SelectedValues
                .Select(v => v as string)
                .ToArray();

            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            _currentSettings = (storage == null) ? new MelleNixSettings() : await MelleNixSettings.LoadAsync(storage).ConfigureAwait(false);

            _APIKey.Value = _currentSettings.APIKey;
            _UserEmail.Value = _currentSettings.UserEmail;
            _acceptanceEnvironment.Selected = _currentSettings.AcceptanceEnvironment;
            // A missing list falls back to all supported types, so every entity starts checked.
            _enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ?? MelleNixAddin.SupportedRecordTypeNames;
        }

        private void CreateControls()
        {
            _APIKey = new TextBox { Label = "API key", IsPassword = true };

            _UserEmail = new TextBox { Label = "User email" };

            _acceptanceEnvironment = new OptionButton { Label = "Acceptance environment", Type = OptionButton.OptionButtonType.CheckBox };

            _enabledEntityNames = new OptionList(MelleNixAddin.SupportedRecordTypeNames)
            {
                Label = "Entities",
                ListType = OptionList.OptionListType.Grid,
            };
            // During construction _currentSettings is still null, so every supported type is
            // selected until LoadConfig runs.
            _enabledEntityNames.SelectedValues = _currentSettings?.EnabledRecordTypeNames ?? MelleNixAddin.SupportedRecordTypeNames;

            // Clearing first keeps a repeated call from adding the controls twice.
            _controls.Clear();
            _controls.AddRange(new BaseControl[]
            {
                _APIKey,
                _UserEmail,
                _acceptanceEnvironment,
                _enabledEntityNames,
            });
        }
    }
}
