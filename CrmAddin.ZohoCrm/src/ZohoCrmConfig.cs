/*
 * Drives the add-in's settings form: the constructor builds the client id, client secret,
 * Authorize button, status tip and module list, and LoadConfig fills them from stored settings.
 * LoadConfig must run before SaveConfig or an Authorize click, because both use the settings
 * object it creates. Stored tokens are refreshed in the background only to update the status tip.
 * A successful authorization writes the new tokens into the settings, and SaveConfig writes the
 * ticked module names.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using System.Net;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Storage;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Extensions;

using TextBox = IXRIRIX.Common.CrmAddin.TextBox;
using Button = IXRIRIX.Common.CrmAddin.Button;
using Tip = IXRIRIX.Common.CrmAddin.Tip;

using Newtonsoft.Json.Linq;
using static IXRIRIX.Common.CrmAddin.OptionList;

namespace CrmAddin.ZohoCrm
{
	public class ZohoCrmConfig : CrmConfiguration
	{
		public ZohoCrmConfig (ZohoCrmAddin addin) : base (addin)
		{
			CreateControls ();
		}

		readonly List<BaseControl> _controls = new List<BaseControl> ();
		private TextBox _clientId;
		private TextBox _clientSecret;
		private Button _authorize;
		private Tip _authTip;
		private OptionList _modules;
		/// <summary>
		/// Shared by loading, saving and authorization; it stays null until LoadConfig runs.
		/// </summary>
		private ZohoCrmSettings _currentSettings;

		public override BaseControl [] Controls => _controls.ToArray ();

		public override Task SaveConfig(IKeyValueStorage storage)
		{
			// Stamps the settings format; the obsolete Modules array is never written, so the
			// enabled names set next carry the module choice.
			_currentSettings.Version = 2;
			_currentSettings.EnabledModuleNames = _modules.SelectedValues.Cast<string>().ToArray();
			return _currentSettings.SaveTo (storage);
		}

		public override async Task LoadConfig(IKeyValueStorage storage)
		{
			if (storage == null)
				_currentSettings = new ZohoCrmSettings ();
			else
				_currentSettings = await ZohoCrmSettings.LoadAsync (storage).ConfigureAwait (true);

			_clientId.Value = _currentSettings?.ClientId;
			_clientSecret.Value = _currentSettings?.ClientSecret;

			// A client id equal to this literal is cleared along with the secret and the stored
			// tokens, which sends the user back through authorization.
			if (_clientId.Value == "YOUR_LEGACY_CLIENT_ID")
			{
				_clientId.Value = String.Empty;
				_clientSecret.Value = String.Empty;
				_currentSettings.Tokens = String.Empty;
			}

			if (String.IsNullOrEmpty (_currentSettings.Tokens) || String.IsNullOrEmpty (_clientId.Value))
				_authTip.Value = "Authorization required";
			else
			{
				try
				{
					_authTip.Value = "Checking authorization...";
					var tokens = new OAuthResult (null, JObject.Parse (_currentSettings.Tokens), null);
					// The old refresh token is put back into the refreshed JSON, so the saved
					// tokens keep it.
					var oldRefresh = tokens.RefreshToken;
					if (!String.IsNullOrEmpty (tokens.AccessToken) && !String.IsNullOrEmpty (oldRefresh))
						Task.Run (async () =>
						{
							// This refresh runs on a pool thread and is not awaited, so LoadConfig
							// returns while the tip still shows the checking text;
							// SetAuthTipFromTokenResponse updates it later and stores the new
							// tokens.
							var r = await ZohoCrmAddin.RefreshTokens (_currentSettings).ConfigureAwait(true);
							tokens = r;
							tokens.Json["refresh_token"] = oldRefresh;
							SetAuthTipFromTokenResponse(tokens);
						});
					else
						_authTip.Value = "Authorization required";
				}
				catch (Exception ex)
				{
					Logger.Exception (ex);
					_authTip.Value = "Authorization required";
				}
			}

			// A stored Modules array, kept only for upgrading, replaces EnabledModuleNames with
			// the plural names of its enabled entries.
			var modules = _currentSettings.Modules;
			if (modules != null)
				_currentSettings.EnabledModuleNames = modules.Where ((ZohoCrmModule m) => { return m.Enabled; }).Select ((ZohoCrmModule m) => { return m.PluralName; }).ToArray ();
			// An item is ticked when its value is in EnabledModuleNames, and also when that array
			// is null, since null is not equal to false; e.g. ["Leads"] ticks only Leads.
			foreach (ListItem item in this._modules.Items)
				item.Selected = _currentSettings.EnabledModuleNames?.Contains (item.Value) != false;
		}

		private void CreateControls ()
		{
			_clientId = new TextBox { Label = "Client id" };
			_clientSecret = new TextBox { Label = "Client secret", IsPassword = true };
			_modules = new OptionList (Enumerable.Empty<ZohoCrmModule> ()) { Label = "Modules", ListType = OptionList.OptionListType.Grid };
			foreach (var module in ZohoCrmModule.DefaultModuleNames)
				_modules.Items.Add (new ListItem (module, module, true, _modules));
			_authorize = new Button { Label = "Authorize" };
			_authorize.Clicked += Authorize_Clicked;
			_authTip = new Tip () { Value = "Not authorized" };
			_controls.Clear();
			_controls.AddRange(new BaseControl[] { _clientId, _clientSecret, _authorize, _authTip, _modules });
		}

		/// <summary>
		/// Nothing awaits an async void handler, so every exception is caught here; the button
		/// stays disabled for the whole request and finally re-enables it on success or failure.
		/// </summary>
		private async void Authorize_Clicked(object sender, EventArgs e)
		{
			try
			{
				_authorize.Enabled = false;
				if (String.IsNullOrEmpty(_clientId.Value) || "YOUR_LEGACY_CLIENT_ID".Equals(_clientId.Value))
				{
					_clientId.Value = OAuthDetails.BrandingClientId;
					_clientSecret.Value = OAuthDetails.BrandingClientSecret;
				}
				_currentSettings.ClientId = _clientId.Value;
				_currentSettings.ClientSecret = _clientSecret.Value;
				var tokens = await ZohoCrmAddin.AuthorizeAsync(_currentSettings).ConfigureAwait(true);
				SetAuthTipFromTokenResponse(tokens);
			}
			catch(Exception ex)
			{
				Logger.Exception (ex);
				_authTip.Value = "Authorization failed: " + ex.Message;	
			}
			finally
			{
				_authorize.Enabled = true;
			}
		}

		private void SetAuthTipFromTokenResponse(OAuthResult tokens)
		{
			// A missing access token counts as failure, and the tip shows the response's error and
			// error_description, e.g. Authorization failed: invalid_grant (no description) when
			// only error is present.
			if (String.IsNullOrEmpty(tokens?.AccessToken))
				_authTip.Value = String.Format("Authorization failed: {0}", tokens?.Json["error"] ?? "unknown error")
					+ String.Format(" ({0})", tokens?.Json["error_description"] ?? "no description");
			else
			{
				_authTip.Value = $"Authorized";
				_currentSettings.Tokens = tokens.Json.ToString();
				if (_currentSettings.Storage != null)
					_currentSettings.Save();
			}
		}
	}
}
