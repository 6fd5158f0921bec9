using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.ReAmaze
{
    // Settings page: the account's subdomain, and the login e-mail and API token it is reached with.
    public class ReAmazeConfig : CrmConfiguration
    {
        private readonly TextBox _subdomain = new TextBox { Label = "Subdomain" };
        private readonly TextBox _loginEmail = new TextBox { Label = "Login e-mail" };
        private readonly TextBox _apiToken = new TextBox { Label = "API token", IsPassword = true };
        private ReAmazeSettings _settings;

        public ReAmazeConfig(ReAmazeAddin addin) : base(addin)
        {
        }

        public override BaseControl[] Controls => new BaseControl[] { _subdomain, _loginEmail, _apiToken };

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            _settings = storage == null ? new ReAmazeSettings() : await ReAmazeSettings.LoadAsync(storage).ConfigureAwait(false);
            _subdomain.Value = _settings.Subdomain;
            _loginEmail.Value = _settings.LoginEmail;
            _apiToken.Value = _settings.ApiToken;
        }

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _settings.Subdomain = _subdomain.Value?.Trim();
            _settings.LoginEmail = _loginEmail.Value?.Trim();
            _settings.ApiToken = _apiToken.Value?.Trim();
            return _settings.SaveTo(storage);
        }
    }
}
