using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Arthur
{
	/// <summary>
	/// Settings page: the OAuth application's id and secret, the companies as "entity id=path" pairs, the record types
	/// and a sign-in button.
	/// </summary>
	public class ArthurConfig : CrmConfiguration
	{
		private readonly List<BaseControl> _controls = new List<BaseControl>();
		private TextBox _clientId;
		private TextBox _clientSecret;
		private TextBox _companies;
		private OptionList _enabledEntityNames;
		private Button _authorize;
		private Tip _authState;
		private OAuthClient _oauth;
		private ArthurSettings _currentSettings;

		public ArthurConfig(ArthurAddin addin) : base(addin)
		{
			CreateControls();
		}

		public override BaseControl[] Controls => _controls.ToArray();

		public override Task SaveConfig(IKeyValueStorage storage)
		{
			_currentSettings.ClientId = _clientId.Value;
			_currentSettings.ClientSecret = _clientSecret.Value;
			_currentSettings.Companies = (_companies.Value ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(c => c.Split('='))
				.Select(p => new ArthurCompany { EntityId = p[0].Trim(), PopPath = p.Length > 1 ? p[1].Trim() : "" })
				.ToList();
			_currentSettings.EnabledRecordTypeNames = _enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();
			// A sign-in done on this page replaces the stored tokens.
			_currentSettings.OAuthTokens = _oauth?.Tokens?.Json?.ToString() ?? _currentSettings.OAuthTokens;
			return _currentSettings.SaveTo(storage);
		}

		public override async Task LoadConfig(IKeyValueStorage storage)
		{
			_currentSettings = storage == null ? new ArthurSettings() : await ArthurSettings.LoadAsync(storage).ConfigureAwait(false);

			_clientId.Value = _currentSettings.ClientId ?? "";
			_clientSecret.Value = _currentSettings.ClientSecret ?? "";
			_companies.Value = string.Join(", ", _currentSettings.Companies.Select(c => c.EntityId + "=" + c.PopPath));
			_enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ?? ArthurAddin.SupportedRecordTypeNames;
			_authState.Value = string.IsNullOrEmpty(_currentSettings.OAuthTokens) ? "Not authorized" : "Authorized";
		}

		private void CreateControls()
		{
			_clientId = new TextBox { Label = "Client Id" };
			_clientSecret = new TextBox { Label = "Client Secret", IsPassword = true };
			_companies = new TextBox { Label = "Companies" };
			_enabledEntityNames = new OptionList(ArthurAddin.SupportedRecordTypeNames) { Label = "Entities", ListType = OptionList.OptionListType.Grid, SelectedValues = ArthurAddin.SupportedRecordTypeNames };
			_authorize = new Button { Label = "Authorize..." };
			_authorize.Clicked += Authorize_Clicked;
			_authState = new Tip { Value = "Not authorized" };

			_controls.Clear();
			_controls.AddRange(new BaseControl[] { _clientId, _clientSecret, _companies, _enabledEntityNames, _authorize, _authState });
		}

		private async void Authorize_Clicked(object sender, EventArgs e)
		{
			try
			{
				_oauth = ArthurAddin.CreateOAuthClient(new ArthurSettings { ClientId = _clientId.Value, ClientSecret = _clientSecret.Value });
				await _oauth.AuthorizeAsync(CancellationToken.None);
				_authState.Value = "Authorized";
			}
			catch (Exception ex)
			{
				_authState.Value = $"Error: {ex.Message}";
			}
		}
	}
}
