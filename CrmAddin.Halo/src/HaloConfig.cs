/*
 * Builds and drives the Halo settings panel: text fields for the authorization and API servers,
 * tenant and client id, an authorize button with a cancel button, an entity check list and a
 * get-all-data option. LoadConfig fills the controls from stored settings, restores saved tokens
 * and verifies them. SaveConfig copies the controls back into the settings and saves them.
 * Authorizing runs an OAuth flow, then CheckTokens reads the agent id from the id token and
 * fetches that agent to show who is signed in. Tokens changed by the OAuth client are saved to
 * storage right away.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Storage;
using CrmAddin.Halo.Api;

namespace CrmAddin.Halo
{

	public sealed class HaloConfig : CrmConfiguration, IDisposable
	{
		private TextBox _authUrl, _tenant, _clientId, _apiUrl;
		private Button _authorize, _cancelAuth;
		private Tip _state;
		private OptionList _enabledEntityNames;
		private OptionButton _getAllData;

		/// <summary>
		/// Null until LoadConfig runs, so SaveConfig needs a prior load.
		/// </summary>
		private HaloSettings _currentSettings;
		/// <summary>
		/// Set only while an authorization is running. The cancel button uses it, and the finally
		/// block disposes and clears it.
		/// </summary>
		private CancellationTokenSource _authCancel;

		private OAuthClient _oauthClient;
		private OAuthResult _tokens;

		public override BaseControl[] Controls => _controls.ToArray();
		private readonly List<BaseControl> _controls = new List<BaseControl>();

		public HaloConfig(HaloAddin addin) : base(addin)
		{
			CreateControls();
		}

		public override Task SaveConfig(IKeyValueStorage storage)
		{
			// Selected values are stored as strings; any value that is not a string becomes null.
			_currentSettings.EnabledRecordTypeNames = _enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();
			// Tokens are kept as compact JSON, or null when there are none.
			_currentSettings.Tokens = _tokens?.Json?.ToString(Formatting.None);
			_currentSettings.AuthServer = _authUrl.Value;
			_currentSettings.ClientId = _clientId.Value;
			_currentSettings.Tenant = _tenant.Value;
			_currentSettings.ResourceServer = _apiUrl.Value;
			_currentSettings.GetAllData = _getAllData.Selected;
			return _currentSettings.SaveTo(storage);
		}

		public override async Task LoadConfig(IKeyValueStorage storage)
		{
			// Without storage, default settings are used.
			_currentSettings = storage != null ? await HaloSettings.LoadAsync(storage).ConfigureAwait(false) : new HaloSettings();
			_authUrl.Value = _currentSettings.AuthServer;
			_clientId.Value = _currentSettings.ClientId;
			_tenant.Value = _currentSettings.Tenant;
			_apiUrl.Value = _currentSettings.ResourceServer;
			_getAllData.Selected = _currentSettings.GetAllData;

			// The OAuth client is built here only when both the auth URL and the client id are
			// set. Otherwise it is created on the first Authorize click.
			if (!string.IsNullOrWhiteSpace(_authUrl.Value) && !string.IsNullOrEmpty(_clientId.Value))
			{
				InitOAuthClient();
			}

			if (!string.IsNullOrEmpty(_currentSettings.Tokens))
			{
				// Malformed saved token JSON is logged and skipped, and the state stays "Not
				// authorized".
				if (TryLoadTokensFromConfig())
				{
					await CheckTokens().ConfigureAwait(true);
				}
			}

			// With no saved selection, every supported record type is enabled.
			_enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ?? HaloAddin.SupportedRecordTypeNames;
		}

		private bool TryLoadTokensFromConfig()
		{
			try
			{
				var json = JObject.Parse(_currentSettings.Tokens);
				_tokens = new OAuthResult(null, json, null);
				return true;
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
				return false;
			}
		}

		private void CreateControls()
		{
			var addin = (HaloAddin) Addin;
			_state = new Tip { Value = "Not authorized", };
			_authUrl = new TextBox { Label = "Authorization Server URL" };
			// The API URL has no change handler, so only the auth URL, tenant and client id reset
			// the tokens.
			_authUrl.PropertyChanged += ConfigChanged;
			_apiUrl = new TextBox { Label = "Resource Server URL" };
			_tenant = new TextBox { Label = "Tenant" };
			_tenant.PropertyChanged += ConfigChanged;
			_clientId = new TextBox { Label = "Client id" };
			_clientId.PropertyChanged += ConfigChanged;
			_authorize = new Button { Label = "Authorize..." };
			_authorize.Clicked += AuthorizeAsync;
			_cancelAuth = new Button { Label = "Cancel", Visible = false };
			_cancelAuth.Clicked += CancelAuthAsync;
			_enabledEntityNames = new OptionList(HaloAddin.SupportedRecordTypeNames) { Label = "Entities", ListType = OptionList.OptionListType.CheckBoxes };
			// When called from the constructor, _currentSettings is still null, so this falls back
			// to all supported types.
			_enabledEntityNames.SelectedValues = _currentSettings?.EnabledRecordTypeNames ?? HaloAddin.SupportedRecordTypeNames;
			_getAllData = new OptionButton { Label = "Get all data (slower)" };
			_controls.Clear();
			// The cancel button is in this list but hidden; only its Visible flag changes during
			// authorization.
			_controls.AddRange(new BaseControl[] { _apiUrl, _authUrl, _tenant, _clientId, _authorize, _cancelAuth, _state, _enabledEntityNames, _getAllData, });
		}

		private void ConfigChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Any edit to the watched fields drops the current tokens, because they were obtained
			// under the old values.
			_tokens = null;
			_state.Value = "Not authorized";
		}

		private void CancelAuthAsync(object sender, EventArgs e)
		{
			_authCancel?.Cancel();
		}

		private async void AuthorizeAsync(object sender, EventArgs e)
		{
			try
			{
				_authCancel = new CancellationTokenSource();
				_authorize.Visible = false;
				_cancelAuth.Visible = true;
				// Rebuilds the client when the client id or the auth URL differs from the one it
				// was built with. The endpoint is compared as the URL without a trailing slash
				// plus "/authorize".
				if (_oauthClient == null || _oauthClient.ClientId != _clientId.Value || _oauthClient.AuthorizationEndpoint?.ToString() != _authUrl.Value.TrimEnd('/') + "/authorize")
				{
					InitOAuthClient();
				}
				// ConfigureAwait(true) resumes on the captured context, so the controls can be
				// updated afterwards.
				_tokens = await _oauthClient.AuthorizeAsync(_authCancel.Token).ConfigureAwait(true);
				Logger.Trace("Received tokens" + (_tokens?.Json != null ? "" : " (none)"));
				await CheckTokens().ConfigureAwait(true);
			}
			catch (OperationCanceledException)
			{
				_state.Value = "Authorization cancelled";
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
				_state.Value = $"Authorization failed: {ex.Message}";
			}
			finally
			{
				// Runs after success, cancellation and failure alike: it restores the buttons and
				// releases the cancellation source.
				_cancelAuth.Visible = false;
				_authCancel.Dispose();
				_authCancel = null;
				_authorize.Visible = true;
			}
		}

		private void InitOAuthClient()
		{
			_oauthClient?.Dispose();
			// Passes the current tokens, if any, to the new client.
			_oauthClient = HaloAddin.CreateOAuthClient(_authUrl.Value, _clientId.Value, _tenant.Value, ((HaloAddin)Addin).WebServer, _tokens);
			// Keeps this copy of the tokens in step with the client and saves at once when the
			// settings have storage, so changed tokens persist without an explicit save.
			_oauthClient.TokensChanged += (tokensChangedSender, tokensChangedE) =>
			{
				_tokens = _oauthClient.Tokens;
				if (_currentSettings?.Storage != null)
				{
					_currentSettings.Tokens = _tokens.Json.ToString(Formatting.None);
					_currentSettings.Save();
				}
			};
		}

		private async Task CheckTokens()
		{
			if (string.IsNullOrEmpty(_tokens?.Json?.ToString()))
			{
				_state.Value = "Not authorized";
				return;
			}
			try
			{
				if (string.IsNullOrEmpty(_tokens.AccessToken))
				{
					_state.Value = "Not authorized";
					return;
				}
				_oauthClient.Tokens = _tokens;
				// The id token is a JWT of header, payload and signature separated by dots. Only
				// the payload is read, and its "id" value names the agent.
				var encodedHeaderPayloadSignature = ((string) _tokens.Json["id_token"]).Split('.').ToArray();
				var payloadBase64 = encodedHeaderPayloadSignature[1].Replace('-', '+').Replace('_', '/'); //No need to verify signature.
				// Base64url omits padding, so '=' is added up to a multiple of four; for example,
				// length 22 gets 2 and length 24 gets none.
				payloadBase64 = payloadBase64.PadRight(payloadBase64.Length + ((4 - (payloadBase64.Length % 4)) % 4), '=');
				var payloadJson = Encoding.UTF8.GetString(Convert.FromBase64String(payloadBase64));
				var payload = JObject.Parse(payloadJson);
				var agentId = (string) payload["id"];
				// Builds a separate HTTP client from the fields as entered, and each request is
				// authorized with the OAuth client's token.
				var httpClient = HttpClientFactory.Default.CreateHttpClient(hch => new AuthorizingHandler(((HaloAddin) Addin).CreateLoggingHttpHandler(hch), _oauthClient.RetryRequired, _oauthClient.GetAccessTokenAsync, _tokens.TokenType));
				// The trailing slash makes relative paths such as "Agent/7" resolve under the API
				// URL instead of replacing its last segment.
				httpClient.BaseAddress = new Uri(_apiUrl.Value.TrimEnd('/') + "/");
				var apiClient = new HaloApiClient(httpClient);
				var agentResponse = await apiClient.GetSingle("Agent/" + agentId).ConfigureAwait(true);
				_state.Value = $"Authorized as {(string) agentResponse["name"]}";
			}
			catch (Exception ex)
			{
				// Any failure, such as a missing id token or a rejected request, is reported as a
				// possible configuration problem.
				Logger.Exception(ex);
				_state.Value = "Authorization failed. Configuration may be incorrect.";
				return;
			}
		}

		public void Dispose()
		{
			// Cancels an authorization still in progress before releasing its source.
			_authCancel?.Cancel();
			_authCancel?.Dispose();
			_authCancel = null;
			_oauthClient?.Dispose();
			_oauthClient = null;
		}
	}
}
