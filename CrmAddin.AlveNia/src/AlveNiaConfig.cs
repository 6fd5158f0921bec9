/*
 * Holds the two settings text boxes shown for this addin, the API URL and a masked API token, and
 * moves their values to and from the stored settings. LoadConfig must run before SaveConfig,
 * because SaveConfig writes into the settings object that LoadConfig creates.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.AlveNia
{
    public class AlveNiaConfig : CrmConfiguration
    {
        private TextBox _apiToken;
        private TextBox _baseUrl;

        public override BaseControl[] Controls => _controls.ToArray();

        private readonly List<BaseControl> _controls = new List<BaseControl>();
        private AlveNiaSettings _currentSettings;

        public AlveNiaConfig(AlveNiaAddin addin) : base(addin)
        {
            // The controls are created here, before any settings are loaded, so they start empty
            // and LoadConfig fills them.
            CreateControls();
        }

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.BaseUrl = _baseUrl.Value;
            _currentSettings.ApiToken = _apiToken.Value;

            // Writes to the storage passed in, which may differ from the one the settings were
            // loaded from.
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // With no storage, the default settings are shown.
            _currentSettings = storage == null ? new AlveNiaSettings() : await AlveNiaSettings.LoadAsync(storage).ConfigureAwait(false);

            _baseUrl.Value = _currentSettings.BaseUrl;
            _apiToken.Value = _currentSettings.ApiToken;
        }

        private void CreateControls()
        {
            _apiToken = new TextBox
            {
                Label = "API token",
                Value = _currentSettings?.ApiToken ?? "",
                IsPassword = true
            };

            _baseUrl = new TextBox
            {
                Label = "API URL",
                Value = _currentSettings?.BaseUrl ?? ""
            };

            _controls.Clear();
            _controls.AddRange(new BaseControl[]
            {
                _baseUrl, _apiToken
            });
        }
    }
}
