/*
 * Builds the addin's settings form and moves values between its controls and the stored settings.
 * LoadConfig fills the form from storage and, when a token is stored, checks it in the background.
 * SaveConfig writes the control values, the chosen shop and the current token back. The Authorize
 * button requests a token with the client-credentials grant, then CheckAccessTokenAsync uses that
 * token to fill the shop list. LoadConfig has to run before SaveConfig or any token check, because
 * both read the settings object it creates.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Tekmetric
{
	/// <summary>
	///     Config UI for the addin.
	/// </summary>
	public class TekmetricConfig : CrmConfiguration
	{
		TextBox _clientId;
		TextBox _clientSecret;
		OptionButton _useSandbox;
		Button _authorize;
		Tip _authState;
		OptionList _shop;

		readonly List<BaseControl> _controls = new List<BaseControl>();

		/// <summary>
		/// Created by LoadConfig. SaveConfig changes and writes this same instance, so settings
		/// that are not on the form keep their loaded values.
		/// </summary>
		TekmetricSettings _currentSettings;

		/// <summary>
		/// Holds the stored token or the one from the latest authorization. SaveConfig stores it as
		/// is, whether or not it has been checked.
		/// </summary>
		string _accessToken;
		/// <summary>
		/// Gets all the controls that will be shown in the addin config.
		/// </summary>
		public override BaseControl[] Controls => _controls.ToArray();

		/// <summary>
		///     Initializes a new instance of the <see cref="TekmetricConfig" /> class.
		/// </summary>
		public TekmetricConfig(TekmetricAddin addin) : base(addin)
		{
			CreateControls();
		}

		/// <summary>
		/// Save the config from the controls to durable storage.
		/// </summary>
		/// <param name="storage">The storage instance to save to.</param>
		public override Task SaveConfig(IKeyValueStorage storage)
		{
			_currentSettings.ClientId = _clientId.Value;
			_currentSettings.ClientSecret = _clientSecret.Value;
			_currentSettings.Sandbox = _useSandbox.Selected;
			// A missing selection, or a selected value that is not a shop, stores 0.
			_currentSettings.ShopId = (_shop.Value as TekmetricShop)?.Id ?? 0;
			_currentSettings.AccessToken = _accessToken;
			return _currentSettings.SaveTo(storage);
		}

		/// <summary>
		/// Load the config from durable storage to the controls.
		/// </summary>
		/// <param name="storage">The storage instance to load from.</param>
		public override async Task LoadConfig(IKeyValueStorage storage)
		{
			// A null storage starts the form from a new settings object instead of reading one.
			_currentSettings = storage == null
				? new TekmetricSettings()
				: await TekmetricSettings.LoadAsync(storage).ConfigureAwait(false);
			_clientId.Value = _currentSettings.ClientId;
			_clientSecret.Value = _currentSettings.ClientSecret;
			_useSandbox.Selected = _currentSettings.Sandbox;

			_accessToken = _currentSettings.AccessToken;
			if (!string.IsNullOrEmpty(_accessToken))
			{
				// Runs without being awaited, so LoadConfig returns before the shop list is
				// filled. Errors are caught and logged inside CheckAccessTokenAsync.
				_ = Task.Run(async () =>
							 {
								 await CheckAccessTokenAsync().ConfigureAwait(true);
							 });
			}
			else
			{
				_authState.Value = "Not authorized";
			}
		}

		void CreateControls()
		{
			var addin = (TekmetricAddin)Addin;

			_clientId = new TextBox { Label = "Client id"};
			_clientSecret = new TextBox { Label = "Client secret", IsPassword = true };
			_useSandbox = new OptionButton { Label = "Use sandbox" };
			_authorize = new Button { Label = "Authorize..." };
			_authorize.Clicked += Authorize_Clicked;
			_authState = new Tip { Value = "Not authorized" };
			// Starts empty and is filled only by a successful token check.
			_shop = new OptionList(Enumerable.Empty<TekmetricShop>()) { Label = "Shop", ListType = OptionList.OptionListType.ComboBox };

			// Clearing first keeps a repeated call from duplicating controls.
			_controls.Clear();
			_controls.AddRange(new BaseControl[]
			{
				_clientId,
				_clientSecret,
				_useSandbox,
				_authorize,
				_authState,
				_shop
			});
		}

		/// <summary>
		/// This is an event handler, so nothing awaits it and every failure must be caught here.
		/// The button stays disabled until the request ends, which prevents overlapping requests.
		/// </summary>
		async void Authorize_Clicked(object sender, EventArgs e)
		{
			try
			{
				_authorize.Enabled = false;

				using (var oac = new OAuthClient(
						   ((TekmetricAddin)Addin).Description,
						   TekmetricAddin.GetImage("Addin"),
						   (hrm, t) => Task.FromResult(false))
				{
					ClientId = _clientId.Value,
					ClientSecret = _clientSecret.Value,
					GrantType = "client_credentials",
					ResponseMethod = OAuthResponseMethod.Query
				})
				{
					// The endpoint follows the sandbox option as it stands at click time, not the
					// saved setting.
					oac.TokenEndpoint = new Uri($"https://{(_useSandbox.Selected ? "sandbox" : "shop")}.tekmetric.com/api/v1/oauth/token");

					var result = await oac.AuthorizeAsync(CancellationToken.None).ConfigureAwait(true);
					// The new token stays in memory only until SaveConfig stores it.
					_accessToken = result.AccessToken;
				}

				// Listing shops both validates the new token and refreshes the shop list.
				await CheckAccessTokenAsync().ConfigureAwait(true);
			}
			catch (HttpResponseException ex)
			{
				Logger.Exception(ex);
				// A 401 means the id or secret was rejected. Any other status shows its number;
				// for example, a 500 shows "Error 500.".
				if (ex.StatusCode == HttpStatusCode.Unauthorized)
				{
					_authState.Value = "Not authorized. Check your settings and try again.";
				}
				else
				{
					_authState.Value = $"Not authorized. Error {(int)ex.StatusCode}.";
				}
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
				_authState.Value = "An error occurred.";
			}
			finally
			{
				_authorize.Enabled = true;
			}
		}

		/// <summary>
		/// Builds a temporary client from the current token and sandbox option, then lists the
		/// shops it can reach. Any failure is logged and shown in the status text, never thrown.
		/// </summary>
		async Task CheckAccessTokenAsync()
		{
			try
			{
				var shops = await ((TekmetricAddin)Addin).CreateApiClient(
					new TekmetricSettings
					{
						AccessToken = _accessToken,
						Sandbox = _useSandbox.Selected
					})
					.ListShopsAsync().ConfigureAwait(false);

				// Old items are cleared so a second authorization does not duplicate shops. Each
				// item gets a flag that is true only when its id equals the saved ShopId.
				_shop.Items.Clear();
				foreach (var shop in shops)
				{
					_shop.Items.Add(
						new OptionList.ListItem(
							shop, $"{shop.Id}: {shop.Name}", shop.Id == _currentSettings.ShopId, _shop));
				}

				// Set only after the shop list has been rebuilt.
				_authState.Value = "Authorized";
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
				_authState.Value = "Not authorized. Error: " + ex.Message;
			}
		}
	}
}
