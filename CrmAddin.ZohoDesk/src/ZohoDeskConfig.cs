using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Storage;

namespace CrmAddin.ZohoDesk
{
    // Settings page: client credentials, an Authorize button with its status, the department for automatic call logs
    // and the modules to search.
    public class ZohoDeskConfig : CrmConfiguration
    {
        private readonly ZohoDeskAddin _addin;
        private readonly TextBox _clientId = new TextBox { Label = "Client id" };
        private readonly TextBox _clientSecret = new TextBox { Label = "Client secret", IsPassword = true };
        private readonly TextBox _department = new TextBox { Label = "Department id for automatic call logs" };
        private readonly Button _authorize = new Button { Label = "Authorize" };
        private readonly Tip _authTip = new Tip { Value = "Authorization required" };
        private readonly OptionList _modules = new OptionList(ZohoDeskAddin.DefaultModuleNames) { Label = "Modules", ListType = OptionList.OptionListType.Grid };
        private ZohoDeskSettings _settings = new ZohoDeskSettings();

        public ZohoDeskConfig(ZohoDeskAddin addin) : base(addin)
        {
            _addin = addin;
            _authorize.Clicked += Authorize_Clicked;
        }

        public override BaseControl[] Controls => new BaseControl[] { _clientId, _clientSecret, _authorize, _authTip, _department, _modules };

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            _settings = await ZohoDeskSettings.LoadAsync(storage).ConfigureAwait(true);
            _clientId.Value = _settings.ClientId;
            _clientSecret.Value = _settings.ClientSecret;
            _department.Value = _settings.DepartmentIdForAutomaticCallLogs;
            _authTip.Value = string.IsNullOrEmpty(_settings.Tokens) ? "Authorization required" : "Authorized";
            _modules.SelectedValues = _modules.Items.Select(i => i.Value).Where(v => _settings.EnabledModuleNames.Contains(v)).ToArray();
        }

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _settings.ClientId = _clientId.Value;
            _settings.ClientSecret = _clientSecret.Value;
            _settings.DepartmentIdForAutomaticCallLogs = _department.Value;
            _settings.EnabledModuleNames = _modules.SelectedValues.Cast<string>().ToArray();
            return _settings.SaveTo(storage);
        }

        private async void Authorize_Clicked(object sender, EventArgs e)
        {
            try
            {
                _authorize.Enabled = false;
                var state = Guid.NewGuid().ToString("N");
                var accounts = await ZohoDeskAddin.GetAccountServerAsync(_settings.Location).ConfigureAwait(true);
                var result = await OAuthProvider.Default.PerformOAuth(_addin.GetDescription(), _addin.GetIcons(), new OAuthParams
                {
                    AuthorizeUri = accounts + "/oauth/v2/auth",
                    ClientId = _clientId.Value,
                    ResponseType = "code",
                    Scope = "Desk.basic.READ,Desk.contacts.ALL,Desk.tickets.READ,Desk.activities.calls.CREATE,Desk.products.READ",
                    RedirectUri = _addin.OAuthRedirectUri,
                    State = state,
                    ExchangeCodeForToken = false,
                }, OAuthResponseMethod.Query).ConfigureAwait(true);
                var query = HttpUtility.ParseQueryString(result?.Uri?.Query ?? "");
                if (result?.Uri == null || !string.IsNullOrEmpty(query["error"]) || query["state"] != state)
                {
                    _authTip.Value = "Authorization failed: " + (query["error"] ?? "cancelled");
                    return;
                }
                _settings.Location = query["location"] ?? _settings.Location;
                _settings.ClientId = _clientId.Value;
                _settings.ClientSecret = _clientSecret.Value;
                var tokens = await _addin.RequestTokens(_settings, query["code"]).ConfigureAwait(true);
                if (string.IsNullOrEmpty(tokens?.AccessToken))
                {
                    _authTip.Value = $"Authorization failed: {tokens?.Json?["error"]}";
                    return;
                }
                _settings.Tokens = tokens.Json.ToString();
                _authTip.Value = "Authorized";
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                _authTip.Value = "Authorization failed: " + ex.Message;
            }
            finally
            {
                _authorize.Enabled = true;
            }
        }
    }
}
