/*
 * Builds and runs the Halo configuration page: text boxes for the server URLs, tenant and client
 * id; Authorize and Cancel buttons; a status tip; an entity picker; and a get-all-data option.
 * LoadConfig fills the controls from stored HaloSettings, creates the OAuth client and verifies
 * saved tokens by requesting "Agent/me". SaveConfig copies the controls back into the settings.
 * Editing the auth URL, tenant or client id drops the tokens, so the user has to authorize again.
 * Token refreshes reported by the OAuth client are saved at once when the settings came from
 * storage.
 */
namespace CrmAddin.Halo
{
	using IXRIRIX.Common.Logging;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using IXRIRIX.Common.CrmAddin;
	using IXRIRIX.Common.OAuth;
	using Halo.Api;

	public class HaloConfigBase : CrmConfiguration, IDisposable
	{
		public HaloConfigBase(HaloAddinBase addin) : base(addin)
		{
			this.CreateControls();
		}




		private void CreateControls()
		{
			this._state = new Tip { Value = "Not authorized" };

			this._authUrl = new TextBox { Label = "Authorization Server URL" };
			// Only the auth URL, tenant and client id are hooked up, so changing the resource URL
			// keeps the current tokens.
			this._authUrl.PropertyChanged += this.ConfigChanged;

			this._apiUrl = new TextBox { Label = "Resource Server URL" };


			this._tenant = new TextBox { Label = "Tenant" };
			this._tenant.PropertyChanged += this.ConfigChanged;

			this._clientId = new TextBox { Label = "Client id" };
			this._clientId.PropertyChanged += this.ConfigChanged;

			this._authorize = new Button { Label = "Authorize..." };
			this._authorize.Clicked += this.AuthorizeAsync;

			this._cancelAuth = new Button { Label = "Cancel", Visible = false };
			this._cancelAuth.Clicked += this.CancelAuthAsync;

			this._enabledEntityNames = new OptionList(HaloAddinBase.SupportedRecordTypeNames) { Label = "Entities", ListType = OptionList.OptionListType.Grid };
			// The constructor runs this before any settings are loaded, so _currentSettings is
			// null and every supported entity starts selected.
			this._enabledEntityNames.SelectedValues = this._currentSettings?.EnabledRecordTypeNames ?? HaloAddinBase.SupportedRecordTypeNames;

			this._getAllData = new OptionButton { Label = "Get all data (slower)" };

			this._controls.Clear();
			// This order is the order the controls are shown in. The cancel button is in the list
			// but hidden until authorization starts.
			this._controls.AddRange(new BaseControl[] { this._apiUrl, this._authUrl, this._tenant, this._clientId, this._authorize, this._cancelAuth, this._state,
				this._enabledEntityNames, this._getAllData });
		}

		public override Task SaveConfig(IXRIRIX.Common.Storage.IKeyValueStorage storage)
		{
			// A selected value that is not a string is stored as null.
			this._currentSettings.EnabledRecordTypeNames = this._enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();
			// Stays null when no authorization has happened.
			this._currentSettings.Tokens = this._tokens?.Json?.ToString(Newtonsoft.Json.Formatting.None);

			this._currentSettings.AuthServer = this._authUrl.Value;
			this._currentSettings.ClientId = this._clientId.Value;
			this._currentSettings.Tenant = this._tenant.Value;
			this._currentSettings.ResourceServer = this._apiUrl.Value;
			this._currentSettings.GetAllData = this._getAllData.Selected;
			// Throws ArgumentNullException when storage is null.
			return this._currentSettings.SaveTo(storage);
		}

		public override async Task LoadConfig(IXRIRIX.Common.Storage.IKeyValueStorage storage)
		{
			// Settings built for a null storage have no Storage, so the token-refresh handler does
			// not persist them.
			this._currentSettings = (storage == null) ?
				new HaloSettings() :
				await HaloSettings.LoadAsync(storage).ConfigureAwait(false);
			this._authUrl.Value = this._currentSettings.AuthServer;
			this._clientId.Value = this._currentSettings.ClientId;
			this._tenant.Value = this._currentSettings.Tenant;
			this._apiUrl.Value = this._currentSettings.ResourceServer;
			this._getAllData.Selected = this._currentSettings.GetAllData;

			// An OAuth client is created only when both an auth URL and a client id are present.
			if (!String.IsNullOrWhiteSpace(_authUrl.Value) && (!String.IsNullOrEmpty(this._clientId.Value)))
			{
				this.InitOAuthClient();
			}

			// Tokens are parsed after the text boxes are filled, so a ConfigChanged fired by those
			// assignments runs before they exist and cannot clear them.
			if ((!String.IsNullOrEmpty(this._currentSettings.Tokens)) &&
				this.TryLoadTokensFromConfig())
			{
				// If no OAuth client was created, CheckTokens fails inside its try and shows the
				// failure message.
				await this.CheckTokens().ConfigureAwait(true);
			}

			// A null stored list falls back to all supported record types.
			this._enabledEntityNames.SelectedValues = this._currentSettings.EnabledRecordTypeNames ?? HaloAddinBase.SupportedRecordTypeNames;
		}

		private bool TryLoadTokensFromConfig()
		{
			try
			{
				var tokens = Newtonsoft.Json.Linq.JObject.Parse(this._currentSettings.Tokens);
				// A parse failure is logged and returns false, which leaves the tokens unchecked
				// and the status unchanged.
				this._tokens = new OAuthResult(null, tokens);
				return true;
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
				return false;
			}
		}


		private void ConfigChanged(object sender, PropertyChangedEventArgs e)
		{
			this._tokens = null;
			this._state.Value = "Not authorized";
		}

		private void CancelAuthAsync(object sender, EventArgs e)
		{
			this._authCancel?.Cancel();
		}

		/// <summary>
		/// Runs as an async void event handler, so every exception is caught here. The finally
		/// block restores the buttons and releases the cancellation source whatever the outcome.
		/// </summary>
		private async void AuthorizeAsync(object sender, EventArgs e)
		{
			try
			{
				this._authCancel = new CancellationTokenSource();
				this._authorize.Visible = false;
				this._cancelAuth.Visible = true;

				// The client is rebuilt when it is missing, the client id differs, or the endpoint
				// is not the auth URL without a trailing slash plus "/authorize". For example,
				// ".../auth/" is compared as ".../auth/authorize". A tenant change alone does not
				// rebuild it.
				if ((this._oauthClient == null) ||
					(this._oauthClient.ClientId != this._clientId.Value) ||
					(this._oauthClient.AuthorizationEndpoint?.ToString() != this._authUrl.Value.TrimEnd('/') + "/authorize"))
				{
					this.InitOAuthClient();
				}

				// The continuation stays on the captured context because the controls are updated
				// afterwards.
				var result = await this._oauthClient.AuthorizeAsync(this._authCancel.Token).ConfigureAwait(true);
				this._tokens = result;
				Logger.Trace("Received tokens.");

				await this.CheckTokens().ConfigureAwait(true);
				return;
			}
			catch (OperationCanceledException)
			{
				this._state.Value = "Authorization cancelled";
				return;
			}
			catch (Exception exception)
			{
				Logger.Exception(exception);
				this._state.Value = "Authorization failed: " + exception.Message;
				return;
			}
			finally
			{
				this._cancelAuth.Visible = false;
				this._authCancel.Dispose();
				this._authCancel = null;
				this._authorize.Visible = true;
			}
		}

		/// <summary>
		/// The previous client is disposed before being replaced, and the current _tokens are
		/// handed to the new one.
		/// </summary>
		private void InitOAuthClient()
		{
			var addin = this.Addin as HaloAddinBase;
			this._oauthClient?.Dispose();
			this._oauthClient = HaloAddinBase.CreateOAuthClient(
				addin.Description,
				addin.GetImage("Addin"),
				this._authUrl.Value,
				this._clientId.Value,
				this._tenant.Value,
				addin.WebServer, this._tokens);
			// Keeps _tokens in step with refreshed tokens and writes them to storage straight
			// away.
			this._oauthClient.TokensChanged += (tokensChangedSender, tokensChangedE) =>
			{
				this._tokens = this._oauthClient.Tokens;
				if (this._currentSettings?.Storage != null)
				{
					this._currentSettings.Tokens = this._tokens.Json.ToString(Newtonsoft.Json.Formatting.None);
					this._currentSettings.Save();
				}
			};
		}

		/// <summary>
		/// Proves the tokens work by calling the API, and writes the outcome into the status tip.
		/// </summary>
		private async Task CheckTokens()
		{
			if (String.IsNullOrEmpty(this._tokens?.Json?.ToString()))
			{
				this._state.Value = "Not authorized";
				return;
			}

			try
			{
				if (String.IsNullOrEmpty(this._tokens.AccessToken))
				{
					this._state.Value = "Not authorized";
					return;
				}

				this._oauthClient.Tokens = this._tokens;
				// The handler chain logs requests and adds the access token of the stored token
				// type, using the OAuth client to decide retries and to fetch fresh tokens.
				var httpClient = IXRIRIX.Common.Networking.HttpClientFactory.Default.CreateHttpClient(
					hch => new IXRIRIX.Common.Networking.AuthorizingHandler(
						((this.Addin as CrmAddinBase).CreateLoggingHttpHandler(hch)),
						this._oauthClient.RetryRequired,
						this._oauthClient.GetAccessTokenAsync,
						this._tokens.TokenType
					));
				// The trailing slash makes relative paths resolve under the API path: ".../api"
				// becomes ".../api/", and "Agent/me" resolves to ".../api/Agent/me" instead of
				// ".../Agent/me".
				httpClient.BaseAddress = new Uri(this._apiUrl.Value.TrimEnd('/') + "/");
				var client = new HaloApiClient(httpClient);
				var me = await client.GetSingle("Agent/me").ConfigureAwait(true);
				// A missing name shows as "unnamed agent".
				this._state.Value = "Authorized as " + ((string)me["name"] ?? "unnamed agent") + ".";
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
				this._state.Value = "Authorization failed. Configuration may be incorrect.";
				return;
			}
		}




		/// <summary>
		/// Cancels any pending authorization and releases the OAuth client.
		/// </summary>
		public void Dispose()
		{
			this._authCancel?.Cancel();
			this._authCancel?.Dispose();
			this._authCancel = null;

			this._oauthClient?.Dispose();
			this._oauthClient = null;

			GC.SuppressFinalize(this);
		}

		#region Children

		public override BaseControl[] Controls
		{
			get
			{
				return this._controls.ToArray();
			}
		}

		private readonly List<BaseControl> _controls = new List<BaseControl>();

		private TextBox _authUrl;
		private TextBox _tenant;
		private TextBox _clientId;
		private TextBox _apiUrl;
		private Button _authorize;
		private Button _cancelAuth;
		private Tip _state;
		private OptionList _enabledEntityNames;
		private OptionButton _getAllData;

		private HaloSettings _currentSettings;

		private CancellationTokenSource _authCancel;
		private OAuthClient _oauthClient;
		private OAuthResult _tokens;
		#endregion
	}
}
