/*
 * Builds the settings form for the addin and moves values between its controls and a
 * ZalraTorSettings instance. CreateControls runs in the constructor. LoadConfig must run before
 * SaveConfig, because it assigns the settings object that SaveConfig edits and writes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CrmAddin.Common.Settings;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;

namespace CrmAddin.ZalraTor
{
	/// <summary>
	///   Contains the configuration interface components/WIDGETS, so manage this class and interface together.
	/// </summary>
	public class ZalraTorConfig : CrmConfiguration
	{
		/// <summary>
		/// Controls returns a copy of this list, in the order CreateControls added the controls.
		/// </summary>
		private readonly List<BaseControl> _controls = new List<BaseControl>();
		private ZalraTorSettings _currentSettings;

		private TextBox _host;
		private TextBox _oauthKey;
		private TextBox _clientId;
		private TextBox _clientSecret;
		private TextBox _appName;
		private TextBox _appVersion;
		private Tip _eventLabel;
		private OptionList _scope;
		private OptionList _direction;
		private OptionButton _useE164Format;


		public override BaseControl[] Controls => _controls.ToArray();


		public ZalraTorConfig(ZalraTorAddin addin) : base(addin)
		{
			CreateControls();
		}

		/// <summary>
		/// When the host, client id, client secret or OAuth key differs from the loaded value, the
		/// stored OAuth reply is cleared. The next Load then finds no tokens and requests a new one
		/// instead of refreshing. All four are then written together, while the other fields are
		/// copied every time.
		/// </summary>
		public override Task SaveConfig(IKeyValueStorage storage)
		{
			// If API properties have changed, we need to request OAuth details again
			if (_currentSettings.Host != _host.Value || _currentSettings.ClientId != _clientId.Value || _currentSettings.ClientSecret != _clientSecret.Value || _currentSettings.OAuthKey != _oauthKey.Value)
			{
				_currentSettings.OAuthJson = null;

				_currentSettings.Host = _host.Value;
				_currentSettings.OAuthKey = _oauthKey.Value;
				_currentSettings.ClientId = _clientId.Value;
				_currentSettings.ClientSecret = _clientSecret.Value;
			}

			_currentSettings.AppName = _appName.Value;
			_currentSettings.AppVersion = _appVersion.Value;
			_currentSettings.UseE164Format = _useE164Format.Selected;

			_currentSettings.EventSettings.Scope = _scope.Text;
			_currentSettings.EventSettings.Direction = _direction.Text;

			return _currentSettings.SaveTo(storage);
		}


		/// <summary>
		/// Without storage the form shows the default settings.
		/// </summary>
		public override async Task LoadConfig(IKeyValueStorage storage)
		{
			if (storage == null)
				_currentSettings = new ZalraTorSettings();
			else
				_currentSettings = await SettingsBase.LoadAsync<ZalraTorSettings>(storage).ConfigureAwait(false);

			_host.Value = _currentSettings.Host;

			_oauthKey.Value = _currentSettings.OAuthKey;
			_clientId.Value = _currentSettings.ClientId;
			_clientSecret.Value = _currentSettings.ClientSecret;
			_useE164Format.Selected = _currentSettings.UseE164Format;

			_appName.Value = _currentSettings.AppName;
			_appVersion.Value = _currentSettings.AppVersion;

			_scope.Value = _currentSettings.EventSettings.Scope;
			_direction.Value = _currentSettings.EventSettings.Direction;
		}


		private void CreateControls()
		{
			_host = new TextBox
			{
				Label = "Host",
			};

			_oauthKey = new TextBox
			{
				Label = "OAuth key",
				IsPassword = true
			};

			_clientId = new TextBox
			{
				Label = "Client id"
			};

			_clientSecret = new TextBox
			{
				Label = "Client secret",
				IsPassword = true
			};

			_appName = new TextBox
			{
				Label = "App name"
			};

			_appVersion = new TextBox
			{
				Label = "App version"
			};

			_eventLabel = new Tip
			{
				IsSubHeading = true,
				Value = "Call types"
			};

			// SaveConfig stores the selected text in EventSettings, so these strings are the saved
			// values; "All" matches the default there.
			_scope = new OptionList(new[] { "All", "Internal", "External" })
			{
				Label = "Scope"
			};

			_direction = new OptionList(new[] { "All", "Inbound", "Outbound" })
			{
				Label = "Direction"
			};

			_useE164Format = new OptionButton
			{
				Label = "Send E.164 formatted numbers"
			};

			// Clearing first keeps the list free of duplicates if CreateControls runs again.
			_controls.Clear();
			_controls.AddRange(new BaseControl[]
			{
				_host,
				_oauthKey, _clientId, _clientSecret,
				_appName ,_appVersion,
				_eventLabel,
				_scope, _direction,
				_useE164Format
			});
		}
	}
}
