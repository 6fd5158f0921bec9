/*
 * Builds the settings form and moves values between it and the stored settings. The constructor
 * creates the controls. LoadConfig fills them from the stored settings object and keeps that
 * object, and SaveConfig copies the edited values back onto it and writes it, so LoadConfig must
 * run before SaveConfig. The add-in reads settings and builds its API client in its own Load, not
 * here.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.OptifiNow
{
    public class OptifiNowConfig : CrmConfiguration
    {
        /// <summary>
        /// The order of this list is the order in which the form shows its controls.
        /// </summary>
        private readonly List<BaseControl> _controls = new List<BaseControl>();

        private TextBox _account;
        private TextBox _lookupUsername;
        private TextBox _lookupPassword;
        private TextBox _callsUsername;
        private TextBox _callsPassword;
        private OptionButton _staging;

        private OptifiNowSettings _currentSettings;

        public OptifiNowConfig(OptifiNowAddin addin) : base(addin)
        {
            CreateControls();
        }

        public override BaseControl[] Controls => _controls.ToArray();

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // Writes onto the object kept from LoadConfig, so Version and other loaded values are
            // saved unchanged alongside the edited fields.
            _currentSettings.LookupUsername = _lookupUsername.Value;
            _currentSettings.LookupPassword = _lookupPassword.Value;
            _currentSettings.CallerUsername = _callsUsername.Value;
            _currentSettings.CallerPassword = _callsPassword.Value;
            _currentSettings.Account = _account.Value;
            _currentSettings.Staging = _staging.Selected;
            // Saves to the storage passed in here, which need not be the one the settings were
            // loaded from.
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // Without storage the form starts from default settings.
            if (storage == null)
                _currentSettings = new OptifiNowSettings();
            else
                _currentSettings = await OptifiNowSettings.LoadAsync(storage).ConfigureAwait(false);

            _lookupUsername.Value = _currentSettings.LookupUsername;
            _lookupPassword.Value = _currentSettings.LookupPassword;
            _callsUsername.Value = _currentSettings.CallerUsername;
            _callsPassword.Value = _currentSettings.CallerPassword;
            _account.Value = _currentSettings.Account;
            _staging.Selected = _currentSettings.Staging;
        }

        private void CreateControls()
        {
            _account = new TextBox()
            {
                Label = "Account",
            };
            // Heading for the credential pair sent to the caller lookup endpoint.
            var lookupHeading = new Tip()
            {
                IsSubHeading = true,
                Value = "Caller lookup API",
            };
            _lookupUsername = new TextBox()
            {
                Label = "Username"
            };
            _lookupPassword = new TextBox()
            {
                Label = "Password",
                IsPassword = true,
            };
            // Heading for the credential pair used when reporting completed calls.
            var completeHeading = new Tip()
            {
                IsSubHeading = true,
                Value = "Completed call API",
            };
            _callsUsername = new TextBox()
            {
                Label = "Username"
            };
            _callsPassword = new TextBox()
            {
                Label = "Password",
                IsPassword = true,
            };
            _staging = new OptionButton()
            {
                Label = "Staging environment",
                Type = OptionButton.OptionButtonType.CheckBox,
            };

            // Clearing first keeps the list free of duplicates if the controls are built again.
            _controls.Clear();
            // Account and the staging switch come first because together they decide the API base
            // address.
            _controls.AddRange(new BaseControl[]
            {
                _account,
                _staging,
                lookupHeading,
                _lookupUsername,
                _lookupPassword,
                completeHeading,
                _callsUsername,
                _callsPassword,
            });
        }
    }
}
