using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.ServiceTitan
{
    public class ServiceTitanConfig : CrmConfiguration
    {
        private readonly TextBox _tenantId = new TextBox { Label = "Tenant ID" };
        private readonly TextBox _clientId = new TextBox { Label = "Client ID" };
        private readonly TextBox _clientSecret = new TextBox { Label = "Client secret", IsPassword = true };
        private readonly TextBox _appKey = new TextBox { Label = "App key", IsPassword = true };
        private ServiceTitanSettings _currentSettings;

        public ServiceTitanConfig(ServiceTitanAddin addin) : base(addin)
        {
        }

        public override BaseControl[] Controls => new BaseControl[] { _tenantId, _clientId, _clientSecret, _appKey };

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // Another tenant's export positions mean nothing here.
            if (_currentSettings.TenantId != _tenantId.Value?.Trim())
                _currentSettings.ContinuationTokens.Clear();
            _currentSettings.TenantId = _tenantId.Value?.Trim();
            _currentSettings.ClientId = _clientId.Value?.Trim();
            _currentSettings.ClientSecret = _clientSecret.Value;
            _currentSettings.AppKey = _appKey.Value;
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            _currentSettings = storage == null ? new ServiceTitanSettings() : await ServiceTitanSettings.LoadAsync(storage).ConfigureAwait(false);
            _tenantId.Value = _currentSettings.TenantId;
            _clientId.Value = _currentSettings.ClientId;
            _clientSecret.Value = _currentSettings.ClientSecret;
            _appKey.Value = _currentSettings.AppKey;
        }
    }
}
