/*
 * Settings screen for the add-in. It shows seven controls, fills them from stored settings in
 * LoadConfig, and copies them back and writes them in SaveConfig. The constructor builds the
 * controls before any settings exist, so LoadConfig must run before SaveConfig, which depends on
 * _currentSettings. InitOAuthClient rebuilds an OAuth client whenever the entered credentials
 * differ from the settings, and GetOAuthStateAsync checks such a client by running a small list
 * query.
 */
using CrmAddin.Acumatica.Api;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Acumatica
{
    public class AcumaticaConfig : CrmConfiguration
    {
        private readonly List<BaseControl> _controls = new List<BaseControl>();

        public AcumaticaConfig(AcumaticaAddin addin)
            : base(addin)
        {
            CreateControls();
        }

        public override BaseControl[] Controls { get { return _controls.ToArray(); } }
        
        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.ClientId = _clientId.Value;
            _currentSettings.ClientSecret = _clientSecret.Value;
            _currentSettings.Username = _username.Value;
            _currentSettings.Password = _password.Value;
            _currentSettings.Instance = _instance.Value;
            _currentSettings.PopAccountInsteadOfCustomer = _popAccountInsteadOfCustomer.Selected;
            // When no OAuth client was built on this screen, this writes null and so clears any
            // stored tokens.
            _currentSettings.OAuthTokens = _oauth?.Tokens?.Json?.ToString();
            // Each selected value is cast with as, so a value that is not a string is saved as
            // null.
            _currentSettings.EnabledRecordTypeNames = _enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();

            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            _currentSettings = storage == null ? new AcumaticaSettings() : await AcumaticaSettings.LoadAsync(storage).ConfigureAwait(false);

            _clientId.Value = _currentSettings.ClientId;
            _clientSecret.Value = _currentSettings.ClientSecret;
            _username.Value = _currentSettings.Username;
            _password.Value = _currentSettings.Password;
            _instance.Value = _currentSettings.Instance;
            _popAccountInsteadOfCustomer.Selected = _currentSettings.PopAccountInsteadOfCustomer;

            // When no entity list is stored, every supported record type starts out selected.
            _enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ?? AcumaticaAddin.SupportedRecordTypeNames;
        }

        private void CreateControls()
        {
            var crm = (AcumaticaAddin)Addin;

            _clientId = new TextBox
            {
                Label = "Client id",
            };
            _clientSecret = new TextBox
            {
                Label = "Client secret",
                IsPassword = true,
            };

            _username = new TextBox
            {
                Label = "Username",
            };

            _password = new TextBox
            {
                Label = "Password",
                IsPassword = true,
            };

            _instance = new TextBox
            {
                Label = "Instance URL",
            };

            _popAccountInsteadOfCustomer = new OptionButton
            {
                Label = "Pop Account instead of Customer/Contact",
                Type = OptionButton.OptionButtonType.CheckBox,
            };

            _enabledEntityNames = new OptionList(AcumaticaAddin.SupportedRecordTypeNames)
            {
                Label = "Entities",
                ListType = OptionList.OptionListType.Grid,
                SelectedValues = _currentSettings?.EnabledRecordTypeNames ?? AcumaticaAddin.SupportedRecordTypeNames
            };

            // Clearing first means that a second call replaces the controls and does not add a
            // duplicate set.
            _controls.Clear();
            _controls.AddRange(new BaseControl[] {
                _clientId,
                _clientSecret,
                _username,
                _password,
                _instance,
                _popAccountInsteadOfCustomer,
                _enabledEntityNames,
            });
        }

        private TextBox _clientId;
        private TextBox _clientSecret;
        private TextBox _username;
        private TextBox _password;
        private TextBox _instance;
        private OptionButton _popAccountInsteadOfCustomer;
        private OptionList _enabledEntityNames;
        private OAuthClient _oauth;
        private AcumaticaSettings _currentSettings;

        private void InitOAuthClient()
        {
            // A rebuild happens when any credential field differs from the settings, or when the
            // client id differs from that of the current OAuth client, which also covers the case
            // where no client exists yet.
            if (_oauth?.ClientId != _clientId.Value ||
                _clientId.Value != _currentSettings.ClientId ||
                _clientSecret.Value != _currentSettings.ClientSecret ||
                _username.Value != _currentSettings.Username ||
                _password.Value != _currentSettings.Password ||
                _instance.Value != _currentSettings.Instance)
            {
                // The old client is disposed before it is replaced.
                _oauth?.Dispose();

                // The entered values are copied into the settings first, so the next check finds
                // no change and the new client reads these values.
                _currentSettings.ClientId = _clientId.Value;
                _currentSettings.ClientSecret = _clientSecret.Value;
                _currentSettings.Username = _username.Value;
                _currentSettings.Password = _password.Value;
                _currentSettings.Instance = _instance.Value;

                _oauth = AcumaticaAddin.CreateOAuthClient(_currentSettings);
            }
        }

        private async Task<string> GetOAuthStateAsync(AcumaticaClient client)
        {
            try
            {
                await client.GetList("Customer?$expand=MainContact,MainContact/Address", 1, 10).ConfigureAwait(false);
                return "Authorized";
            }
            catch (Exception ex)
            {
                // Every failure, whatever its cause, is logged and reported as not authorized,
                // together with the exception message.
                Logger.Exception(ex);
                return "Not authorized. Error: " + ex.Message;
            }
        }
    }
}
