using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.NetSuite
{
    public class NetSuiteConfig : CrmConfiguration
    {
        private readonly TextBox _account = new TextBox { Label = "Account ID" };
        private readonly TextBox _consumerKey = new TextBox { Label = "Consumer key" };
        private readonly TextBox _consumerSecret = new TextBox { Label = "Consumer secret", IsPassword = true };
        private readonly TextBox _tokenId = new TextBox { Label = "Token ID" };
        private readonly TextBox _tokenSecret = new TextBox { Label = "Token secret", IsPassword = true };
        private readonly TextBox _subsidiary = new TextBox { Label = "Subsidiary ID for new records" };
        private NetSuiteSettings _settings;

        public NetSuiteConfig(NetSuiteAddin addin) : base(addin)
        {
        }

        public override BaseControl[] Controls => new BaseControl[] { _account, _consumerKey, _consumerSecret, _tokenId, _tokenSecret, _subsidiary };

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            _settings = await NetSuiteSettings.LoadAsync(storage).ConfigureAwait(false);
            _account.Value = _settings.Account;
            _consumerKey.Value = _settings.ConsumerKey;
            _consumerSecret.Value = _settings.ConsumerSecret;
            _tokenId.Value = _settings.TokenId;
            _tokenSecret.Value = _settings.TokenSecret;
            _subsidiary.Value = _settings.SubsidiaryId;
        }

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _settings ??= new NetSuiteSettings();
            _settings.Account = _account.Value?.Trim();
            _settings.ConsumerKey = _consumerKey.Value?.Trim();
            _settings.ConsumerSecret = _consumerSecret.Value?.Trim();
            _settings.TokenId = _tokenId.Value?.Trim();
            _settings.TokenSecret = _tokenSecret.Value?.Trim();
            _settings.SubsidiaryId = _subsidiary.Value?.Trim();
            return _settings.SaveTo(storage);
        }
    }
}
