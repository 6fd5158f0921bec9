/*
 * Builds the add-in's settings form and copies values between its controls and a
 * TeamleaderSettings record held in key-value storage. The constructor creates the controls, so
 * LoadConfig and SaveConfig run against controls that already exist; SaveConfig writes into the
 * _currentSettings that LoadConfig created, so a load must come first. When tokens were saved,
 * loading rebuilds the OAuth client in the background and checks it by fetching the current user,
 * which sets the status tip. While an authorization runs, the Authorize button is swapped for
 * Cancel, and both share _authCancel to stop it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Crm;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Storage;
using Button = IXRIRIX.Common.CrmAddin.Button;
using TextBox = IXRIRIX.Common.CrmAddin.TextBox;
using Tip = IXRIRIX.Common.CrmAddin.Tip;

namespace CrmAddin.Teamleader
{
	public class TeamleaderConfig : CrmConfiguration
	{
		private readonly List<BaseControl> _controls = new List<BaseControl>();

		private TextBox _clientId;
		private TextBox _clientSecret;
		private Button _authorize;
		private Button _cancelAuth;
		private Tip _oauthState;
		private OptionList _enabledEntityNames;
		private OptionButton _extraContactInfo;

		private OAuthClient _oauth;
		private CancellationTokenSource _authCancel;
		private TeamleaderSettings _currentSettings;

		/// <summary>
		/// ToArray hands out a copy, so callers cannot change the form's own list.
		/// </summary>
		public override BaseControl[] Controls => _controls.ToArray();

		public override Task SaveConfig(IKeyValueStorage storage)
		{
			_currentSettings.ClientId = _clientId.Value;
			_currentSettings.ClientSecret = _clientSecret.Value;
			// Tokens are stored as JSON text, or null when no client exists yet or it holds no
			// tokens.
			_currentSettings.Tokens = _oauth?.Tokens?.Json?.ToString();
			_currentSettings.EnabledEntityTypeNames = _enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();
			_currentSettings.RetrieveExtraData = _extraContactInfo.Selected;

			return _currentSettings.SaveTo(storage);
		}

		public override async Task LoadConfig(IKeyValueStorage storage)
		{
			// A null storage gives default settings, which enable every supported entity type.
			_currentSettings = (storage == null) ? new TeamleaderSettings() : await TeamleaderSettings.LoadAsync(storage).ConfigureAwait(false);

			_clientId.Value = _currentSettings.ClientId;
			_clientSecret.Value = _currentSettings.ClientSecret;

			if (!String.IsNullOrEmpty(_currentSettings.Tokens))
			{
				// Not awaited, so loading returns at once and the status tip changes later when
				// the check finishes.
				_ = Task.Run(async () =>
				{
					ReInitOAuth(_currentSettings.Tokens);
					await CheckOAuth().ConfigureAwait(true);
				});
			}

			// A null stored list falls back to the plural names of all supported entity types.
			_enabledEntityNames.SelectedValues = _currentSettings.EnabledEntityTypeNames ?? TeamleaderAddin.SupportedEntityTypes.Select(et => et.PluralName).ToArray();

			_extraContactInfo.Selected = _currentSettings.RetrieveExtraData;
		}

		private void ReInitOAuth(string tokens = null)
		{
			// Re-init if not done yet, or Once the ClientId/Secret is changed
			if (_oauth?.ClientId != _clientId.Value || _oauth?.ClientSecret != _clientSecret.Value)
			{
				var addin = Addin as TeamleaderAddin;
				_oauth = TeamleaderOAuth.CreateOAuthClient(addin, _clientId.Value, _clientSecret.Value, tokens);
			}
		}

		private async Task CheckOAuth()
		{
			try
			{
				var addin = Addin as TeamleaderAddin;
				// Requests go through the authorizing handler, which adds the bearer token taken
				// from _oauth.
				using var http = IXRIRIX.Common.Networking.HttpClientFactory.Default.CreateHttpClient(hch => TeamleaderOAuth.CreateAuthorizingHandler(hch, addin, _oauth));
				var client = new Teamleader.Api.ApiClient(http);

				var me = await client.GetMeAsync().ConfigureAwait(true);
				
				// Trim drops the trailing space when the last name is empty, e.g. first name "Ann"
				// with an empty last name gives "Authorized as: Ann".
				_oauthState.Value = $"Authorized as: {me.FirstName} {me.LastName}".Trim();
			}
			catch (Exception ex)
			{
				Logger.Error($"Could not initialize OAuth: {ex}");
				_oauthState.Value = "Not authorized";
			}
		}

		private void CreateControls()
		{
			var addin = (TeamleaderAddin)Addin;

			_clientId = new TextBox() { Label = "Client id" };

			_clientSecret = new TextBox() { Label = "Client secret", IsPassword = true };

			_authorize = new Button() { Label = "Authorize" };
			_authorize.Clicked += Authorize_Clicked;

			_cancelAuth = new Button() { Label = "Cancel", Visible = false };
			_cancelAuth.Clicked += CancelAuth_Clicked;

			_oauthState = new Tip() { Label = "Not authorized" };

			_extraContactInfo = new OptionButton() { Label = "Retrieve extra data (slower)" };

			// Called from the constructor before any load, so _currentSettings is still null here
			// and every supported type starts selected.
			_enabledEntityNames = new OptionList(TeamleaderAddin.SupportedEntityTypes.Select(et => et.PluralName))
			{
				Label = "Entities",
				ListType = OptionList.OptionListType.Grid,
				SelectedValues = _currentSettings?.EnabledEntityTypeNames ?? TeamleaderAddin.SupportedEntityTypes.Select(et => et.PluralName).ToArray()
			};

			_controls.Clear();
			_controls.AddRange(new BaseControl[] { _clientId, _clientSecret, _authorize, _cancelAuth, _oauthState, _enabledEntityNames, _extraContactInfo });
		}

		private void CancelAuth_Clicked(object sender, EventArgs e)
		{
			_authCancel?.Cancel();
		}

		/// <summary>
		/// async void because it is an event handler; every exception is caught here, since none
		/// could reach the caller.
		/// </summary>
		private async void Authorize_Clicked(object sender, EventArgs e)
		{
			try
			{
				// Only Cancel is offered while authorization runs; the finally block restores the
				// buttons on every outcome.
				_authorize.Enabled = false;
				_cancelAuth.Visible = true;
				_authorize.Visible = false;

				ReInitOAuth();

				// The previous token source is disposed before a new one replaces it, so Cancel
				// targets the current attempt.
				_authCancel?.Dispose();
				using (_authCancel = new CancellationTokenSource())
				{
					await _oauth.AuthorizeAsync(_authCancel.Token).ConfigureAwait(true);
				}

				await CheckOAuth().ConfigureAwait(true);
			}
			catch (OAuthException oex)
			{
				Logger.Exception(oex);
				_oauthState.Value = "Authorization failed: " + oex.Message;
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
				_oauthState.Value = "Authorization failed";
			}
			finally
			{
				_authorize.Visible = true;
				_cancelAuth.Visible = false;
				_authorize.Enabled = true;
			}
		}

		public TeamleaderConfig(TeamleaderAddin addin)
			: base(addin)
		{
			CreateControls();
		}
	}
}
