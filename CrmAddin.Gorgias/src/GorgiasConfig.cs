using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Gorgias
{
    public class GorgiasConfig : CrmConfiguration
    {
        private readonly List<BaseControl> _controls = new List<BaseControl>();
        private TextBox _domain;
        private TextBox _username;
        private TextBox _apiKey;
        private GorgiasSettings _currentSettings;

        public GorgiasConfig(GorgiasAddin addin) : base(addin)
        {
            _domain = new TextBox { Label = "Domain" };
            _username = new TextBox { Label = "Username" };
            _apiKey = new TextBox { Label = "API key", IsPassword = true };
            _controls.AddRange(new BaseControl[] { _domain, _username, _apiKey });
        }

        public override BaseControl[] Controls => _controls.ToArray();

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.Domain = _domain.Value?.Trim();
            _currentSettings.Username = _username.Value?.Trim();
            _currentSettings.ApiKey = _apiKey.Value;
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            _currentSettings = storage == null ? new GorgiasSettings() : await GorgiasSettings.LoadAsync(storage).ConfigureAwait(false);
            _domain.Value = _currentSettings.Domain;
            _username.Value = _currentSettings.Username;
            _apiKey.Value = _currentSettings.ApiKey;
        }
    }
}
