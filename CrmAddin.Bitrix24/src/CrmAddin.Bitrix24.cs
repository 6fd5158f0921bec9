/*
 * Settings screen for the Bitrix24 add-in. It builds text boxes, buttons, a status tip and an
 * entity option list, fills them from stored Bitrix24Settings in LoadConfig and copies them back
 * in SaveConfig. Authorize runs an OAuth sign-in against the entered domain, exchanges the
 * returned code for tokens at the token endpoint and shows the result in the tip. Refreshed tokens
 * reported by the OAuth client are written into the settings and saved to the store they were
 * loaded from.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Storage;
using CrmAddin.Bitrix24.Api;
using System.Threading;
using System.Net;
using System.Net.Http;
using IXRIRIX.Common.Logging;
using Newtonsoft.Json.Converters;

namespace CrmAddin.Bitrix24 {
	public class Bitrix24Config : CrmConfiguration, IDisposable {

		readonly List<BaseControl> _controls = new List<BaseControl>();

		TextBox _Domain;

		TextBox _AppId;

		TextBox _AppSecret;

		Button _authorize;

		Button _cancelAuth;

		Tip _authTip;

		OptionList _enabledEntityNames;

		Bitrix24Settings _currentSettings;

		CancellationTokenSource _cts;

		OAuthResult _tokens;

		OAuthClient _oauthClient;

		bool _disposed;

		public Bitrix24Config(Bitrix24Addin addin)
			: base(addin) {
			CreateControls();
		}

		public override BaseControl[] Controls => _controls.ToArray();

		/// <summary>
		/// Must run after LoadConfig, which creates _currentSettings. It copies the control values
		/// and current tokens into those settings; with no sign-in, Tokens becomes null.
		/// </summary>
		public override Task SaveConfig(IKeyValueStorage storage) {
			_currentSettings.Domain = _Domain.Value;
			_currentSettings.AppId = _AppId.Value;
			_currentSettings.AppSecret = _AppSecret.Value;
			// Any selected value that is not a string is stored as null.
			_currentSettings.EnabledEntityTypeNames = _enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();
			_currentSettings.Tokens = _tokens?.Json?.ToString();
			return _currentSettings.SaveTo(storage);
		}

		public override async Task LoadConfig(IKeyValueStorage storage) {
			// A null store gives default settings with no Storage, so token refreshes on this
			// screen are then not persisted.
			_currentSettings = (storage != null) ? await Bitrix24Settings.LoadAsync(storage).ConfigureAwait(false) : new Bitrix24Settings();

			_Domain.Value = _currentSettings.Domain;
			_AppId.Value = _currentSettings.AppId;
			_AppSecret.Value = _currentSettings.AppSecret;
			_enabledEntityNames.SelectedValues = _currentSettings.EnabledEntityTypeNames ?? Bitrix24Addin.SupportedEntityTypes.Select(et => et.PluralName).ToArray();

			_authTip.Value = "";
			if (!string.IsNullOrEmpty(_currentSettings.Tokens)) {
				// Stored tokens are parsed back into an OAuthResult, a client is built from the
				// saved domain and credentials, and the tip is updated in the background.
				_tokens = new OAuthResult(null, JObject.Parse(_currentSettings.Tokens), null);
				ResetOAuthClient(_currentSettings.BaseURL, _currentSettings.AppId, _currentSettings.AppSecret);
				Task.Run(async () => await CheckTokensAsync().ConfigureAwait(false));
			}
		}

		/// <summary>
		/// Runs from the constructor before LoadConfig, so _currentSettings is still null and every
		/// control starts from its default.
		/// </summary>
		void CreateControls() {
			var addin = (Bitrix24Addin)Addin;
			_Domain = new TextBox { Label = "Domain", Value = _currentSettings?.Domain ?? "" };
			_authorize = new Button { Label = "Authorize" };
			_authorize.Clicked += Authorize_Clicked;
			_cancelAuth = new Button { Label = "Cancel", Visible = false };
			_cancelAuth.Clicked += Cancel_Clicked;
			_authTip = new Tip { Value = "Not authorized" };
			_AppId = new TextBox { Label = "App Id", Value = _currentSettings?.AppId ?? "" };
			_AppSecret = new TextBox { Label = "App Secret", Value = _currentSettings?.AppSecret ?? "" };
			_enabledEntityNames = new OptionList(Bitrix24Addin.SupportedEntityTypes.Select(et => et.PluralName)) {
				Label = "Entities", ListType = OptionList.OptionListType.Grid
			};
			_enabledEntityNames.SelectedValues = _currentSettings?.EnabledEntityTypeNames ?? Bitrix24Addin.SupportedEntityTypes.Select(et => et.PluralName).ToArray();

			_controls.Clear();
			_controls.AddRange(new BaseControl[] { _Domain, _authorize, _cancelAuth, _authTip, _AppId, _AppSecret, _enabledEntityNames });
		}

		/// <summary>
		/// During a sign-in, cancelling the token makes the pending await throw
		/// OperationCanceledException, and the finally block swaps the buttons back. With no
		/// sign-in running, the buttons are swapped here instead.
		/// </summary>
		void Cancel_Clicked(object sender, EventArgs e) {
			if (_cts != null)
				_cts.Cancel();
			else {
				_cancelAuth.Visible = false;
				_authorize.Visible = true;
			}
		}

		async void Authorize_Clicked(object sender, EventArgs e) {
			try {
				_authorize.Visible = false;
				_cancelAuth.Visible = true;
				_authTip.Value = "Authorizing...";

				var url = _Domain.Value;
				if (url.IndexOf("://", StringComparison.Ordinal) == -1)
					url = $"https://{url}";
				ResetOAuthClient(url, _AppId.Value, _AppSecret.Value);

				// The sign-in is also cancelled after five minutes, which shows the same
				// "Authorization cancelled" tip.
				_cts = new CancellationTokenSource(TimeSpan.FromMinutes(5));
				// Clears whatever token endpoint the new client was created with, so only a
				// server_domain from this sign-in sets it.
				_oauthClient.TokenEndpoint = null;
				var res = await _oauthClient.AuthorizeAsync(_cts.Token).ConfigureAwait(true);
				_tokens = res;
				// The redirect query, which the client has matched to this sign-in by its state, may
				// name the server that issues tokens, and the code exchange is then sent there.
				var query = HttpUtility.ParseQueryString(_tokens.Uri.Query);
				if (!string.IsNullOrEmpty(query["server_domain"]))
					_oauthClient.TokenEndpoint = new Uri($"https://{query["server_domain"]}/oauth/token/");

				// Authorization-code exchange fields, taken from the client built above and the
				// code returned by the sign-in.
				var requestParams = new Dictionary<string, string> {
					["grant_type"] = _oauthClient.GrantType,
					["code"] = _tokens.Code,
					["client_secret"] = _oauthClient.ClientSecret,
					["client_id"] = _oauthClient.ClientId,
					["redirect_uri"] = _oauthClient.RedirectEndpoint.ToString(),
				};
				res = await OAuthProvider.Default.RequestAccessToken(requestParams, _oauthClient.TokenEndpoint.ToString(), true, true).ConfigureAwait(true);
				_tokens = res;
				Logger.Trace("Received tokens");
				// Shows "Authorized" only if the exchange returned an access token, and in that
				// case hands the tokens to the client.
				await CheckTokensAsync().ConfigureAwait(true);

			} catch (OperationCanceledException x) {
				Logger.Warning(x.Message);
				_authTip.Value = "Authorization cancelled";
			} catch (Exception x) {
				Logger.Exception(x);
				_authTip.Value = "Authorization failed";
			} finally {
				_cancelAuth.Visible = false;
				_cts?.Dispose();
				_cts = null;
				_authorize.Visible = true;
			}
		}

		/// <summary>
		/// Contains no await, so it finishes synchronously. A missing access token leaves the
		/// client's tokens unchanged.
		/// </summary>
		async Task CheckTokensAsync() {
			if (string.IsNullOrEmpty(_tokens?.Json?.ToString()))
				_authTip.Value = "Not authorized";
			else
				try {
					if (string.IsNullOrEmpty(_tokens.AccessToken))
						_authTip.Value = "Not authorized";
					else {
						_oauthClient.Tokens = _tokens;
						_authTip.Value = "Authorized";
					}
				} catch (Exception e) {
					Logger.Exception(e);
					_authTip.Value = $"Authorization failed. {e.Message}";
				}
		}

		void ResetOAuthClient(string baseUrl, string clientId, string secret) {
			_oauthClient?.Dispose();
			_oauthClient = Bitrix24Addin.CreateOAuthClient(Addin as Bitrix24Addin, baseUrl, clientId, secret, _tokens);
			// Whenever the client replaces its tokens, they are kept here and, when the settings
			// came from a store, saved there without waiting.
			_oauthClient.TokensChanged += (sender, e) => {
				_tokens = _oauthClient.Tokens;
				if (_tokens.Json?.ToString() is string tokensString) {
					_currentSettings.Tokens = tokensString;
					if (_currentSettings.Storage != null)
						_ = _currentSettings.Save();
				}
			};
		}

		/// <summary>
		/// Managed resources are released only when this is called from Dispose, and repeated calls
		/// do nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (!_disposed) {
				if (disposing) {
					_cts?.Dispose();
					_cts = null;
					_oauthClient?.Dispose();
					_oauthClient = null;
				}

				_disposed = true;
			}
		}

		public void Dispose() {
			// Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
	}
}
