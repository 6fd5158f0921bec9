/*
 * Builds the configuration form for the add-in, loads saved settings into its controls, and writes
 * the control values back on save. The controls are created once in the constructor, so LoadConfig
 * and SaveConfig can use them directly. An OAuth client is built lazily from the current URL, ID
 * and secret, and is rebuilt whenever those change. Authorizing exchanges the entered code for
 * tokens, then probes the API with them to report the state shown in the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CrmAddin.Kommo.Api;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Kommo
{
	/// <summary>
	/// Provides configuration UI for the add-in.
	/// </summary>
	public class KommoConfig : CrmConfiguration
	{
		private readonly List<BaseControl> _controls = new List<BaseControl>();

		private TextBox _url;
		private TextBox _clientId;
		private TextBox _clientSecret;
		private TextBox _authCode;
		private Button _authorize;
		private Tip _authState;
		private OptionList _enabledEntityNames;

		private OAuthClient _oauth;

		/// <summary>
		/// Null until LoadConfig runs; SaveConfig and InitOAuthClient assume it has been loaded.
		/// </summary>
		private KommoSettings _currentSettings;

		/// <summary>
		/// Gets/Creates controls.
		/// </summary>
		public override BaseControl[] Controls => _controls.ToArray();

		/// <summary>
		/// Save configuration.
		/// </summary>
		/// <param name="storage">Settings storage.</param>
		/// <returns>Task.</returns>
		public override Task SaveConfig(IKeyValueStorage storage)
		{
			// A trailing slash is removed so that "/oauth2/access_token" is appended without
			// doubling it.
			_currentSettings.Url = _url.Value.StripSuffix("/");
			_currentSettings.ClientId = _clientId.Value;
			_currentSettings.ClientSecret = _clientSecret.Value;
			_currentSettings.OAuthTokens = _oauth?.Tokens?.Json?.ToString();
			
			// Selected values that aren't strings become null entries.
			_currentSettings.EnabledRecordTypeNames = _enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();

			return _currentSettings.SaveTo(storage);
		}

		/// <summary>
		/// Load configuration.
		/// </summary>
		/// <param name="storage">Settings storage.</param>
		/// <returns>Task.</returns>
		public override async Task LoadConfig(IKeyValueStorage storage)
		{
			_currentSettings = storage == null ? new KommoSettings() : await KommoSettings.LoadAsync(storage).ConfigureAwait(false);

			_url.Value = _currentSettings.Url;
			_clientId.Value = _currentSettings.ClientId;
			_clientSecret.Value = _currentSettings.ClientSecret;

			// Fetch the existing tokens if we had previously authorized, then fetch the auth status.
			if (!string.IsNullOrEmpty(_currentSettings.OAuthTokens))
			{
				InitOAuthClient();

				// Fetch the auth state in a new Task so control returns without waiting for GetOAuthStateAsync.
				_ = Task.Run(async () => _authState.Value = await GetOAuthStateAsync(_oauth).ConfigureAwait(true));
			}
			else
				_authState.Value = "Not authorized";

			// With no saved selection, every supported record type is selected.
			_enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ?? KommoAddin.SupportedRecordTypeNames;
		}

		private void CreateControls()
		{
			// Throws InvalidCastException when the base Addin is not a KommoAddin.
			_ = (KommoAddin)Addin;
			_url = new TextBox { Label = "URL" };
			_clientSecret = new TextBox { Label = "Secret key", IsPassword = true };
			_clientId = new TextBox { Label = "Integration ID" };
			_authCode = new TextBox { Label = "Authorization code", IsPassword = true };
			_authorize = new Button { Label = "Authorize..." };
			_authorize.Clicked += Authorize_Clicked;
			_authState = new Tip { Value = "Not authorized" };
			_enabledEntityNames = new OptionList(KommoAddin.SupportedRecordTypeNames)
			{
				Label = "Entities",
				ListType = OptionList.OptionListType.Grid,
				SelectedValues = _currentSettings?.EnabledRecordTypeNames ?? KommoAddin.SupportedRecordTypeNames
			};

			_controls.Clear();
			_controls.AddRange(new BaseControl[] { _url, _clientSecret, _clientId, _authCode, _authorize, _authState, _enabledEntityNames });
		}

		/// <summary>
		/// Create controls for configuration.
		/// </summary>
		public KommoConfig(KommoAddin addin)
			: base(addin)
		{
			CreateControls();
		}

		/// <summary>
		/// Async void event handler: every exception is caught so none escapes, and the button is
		/// disabled until the exchange ends.
		/// </summary>
		private async void Authorize_Clicked(object sender, EventArgs e)
		{
			try
			{
				_authorize.Enabled = false;

				InitOAuthClient();

				var p = new OAuthParams
				{
					AlternativeClientAuth = true,
					TokenUri = _url.Value.AddSuffix("/") + "oauth2/access_token",
					ClientId = _clientId.Value,
					ClientSecret = _clientSecret.Value,
					GrantType = "authorization_code",
					RedirectUri = "http://localhost:10080/kommo",
				};

				var parameters = p.CreateExchangeTokenParameters(_authCode.Value);

				// Exchanges the typed authorization code for tokens; a cancellation is reported
				// separately from other errors below.
				var t = await OAuthProvider.Default.RequestAccessToken(parameters, p).ConfigureAwait(true);

				_oauth.Tokens = t;

				_authState.Value = await GetOAuthStateAsync(_oauth).ConfigureAwait(true);
			}
			catch (TaskCanceledException)
			{
				_authState.Value = "Authorization cancelled";
			}
			catch (Exception ex)
			{
				_authState.Value = "Error: " + ex.Message;
			}
			finally
			{
				_authorize.Enabled = true;
			}
		}

		private void InitOAuthClient()
		{
			// The client is rebuilt when the client ID or secret changed, or when its token
			// endpoint no longer starts with the typed URL, compared without regard to case.
			if (_oauth?.ClientId != _clientId.Value ||
				!(_oauth?.TokenEndpoint?.ToString()?.StartsWith(_url.Value, System.StringComparison.OrdinalIgnoreCase) == true) ||
				_oauth?.ClientSecret != _clientSecret.Value)
			{
				_oauth?.Dispose();

				// These values are written into the loaded settings right away, before any save,
				// because CreateOAuthClient reads them from there.
				_currentSettings.Url = _url.Value.StripSuffix("/");
				_currentSettings.ClientId = _clientId.Value;
				_currentSettings.ClientSecret = _clientSecret.Value;
				_oauth = KommoAddin.CreateOAuthClient(_currentSettings);
			}
		}

		private async Task<string> GetOAuthStateAsync(OAuthClient oauth)
		{
			try
			{
				// A successful contact fields request using these tokens counts as authorized; any
				// failure is logged and shown with its message.
				await (Addin as KommoAddin).CreateApiClient(oauth).GetContactFieldsAsync().ConfigureAwait(true);

				return "Authorized";
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);

				return $"Not authorized. Error: {ex.Message}";
			}
		}
	}
}
