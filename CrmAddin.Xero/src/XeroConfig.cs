using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Xero.Accounting
{
    public class XeroConfig : CrmConfiguration
    {
        private readonly TextBox _clientId = new TextBox { Label = "Client ID" };
        private readonly TextBox _clientSecret = new TextBox { Label = "Client secret", IsPassword = true };
        private XeroSettings _currentSettings;

        public XeroConfig(XeroAccountingAddin addin) : base(addin)
        {
        }

        public override BaseControl[] Controls => new BaseControl[] { _clientId, _clientSecret };

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.ClientId = _clientId.Value?.Trim();
            _currentSettings.ClientSecret = _clientSecret.Value;
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            _currentSettings = storage == null ? new XeroSettings() : await XeroSettings.LoadAsync(storage).ConfigureAwait(false);
            _clientId.Value = _currentSettings.ClientId;
            _clientSecret.Value = _currentSettings.ClientSecret;
        }
    }
}
