using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.CurrentRms
{
    // Settings page: the system's subdomain, the API key and the owner of new organisations.
    public class CurrentRmsConfig : CrmConfiguration
    {
        private readonly TextBox _subdomain = new TextBox { Label = "Subdomain" };
        private readonly TextBox _apiKey = new TextBox { Label = "API key", IsPassword = true };
        private readonly TextBox _owner = new TextBox { Label = "Owner id for new organisations" };
        private CurrentRmsSettings _settings;

        public CurrentRmsConfig(CurrentRmsAddin addin) : base(addin)
        {
        }

        public override BaseControl[] Controls => new BaseControl[] { _subdomain, _apiKey, _owner };

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            _settings = storage == null ? new CurrentRmsSettings() : await CurrentRmsSettings.LoadAsync(storage).ConfigureAwait(false);
            _subdomain.Value = _settings.Subdomain;
            _apiKey.Value = _settings.ApiKey;
            _owner.Value = _settings.NewRecordOwner == 0 ? "" : _settings.NewRecordOwner.ToString();
        }

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _settings.Subdomain = _subdomain.Value?.Trim();
            _settings.ApiKey = _apiKey.Value?.Trim();
            _settings.NewRecordOwner = long.TryParse(_owner.Value, out var owner) ? owner : 0;
            return _settings.SaveTo(storage);
        }
    }
}
