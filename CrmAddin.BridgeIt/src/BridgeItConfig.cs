/*
 * Builds the settings sheet and copies values between its controls and a BridgeItSettings object.
 * LoadConfig reads stored settings, or defaults when storage is null, and fills the controls.
 * SaveConfig writes the control values back into that same object before saving, so LoadConfig
 * must have run first. Toggling the call events option enables the scope and direction lists and
 * disables the multiple-match option and its tip, or the reverse.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.BridgeIt
{
	public class BridgeItConfig : CrmConfiguration
	{
		private readonly List<BaseControl> _controls = new List<BaseControl>();
		private TextBox _url;
		private TextBox _apiKey;
		private TextBox _clientId;
		private OptionButton _useEvents;
		private OptionButton _preventMultipleSearchResults;
		private Tip _preventMultipleWarning;
		private OptionList _scope;
		private OptionList _direction;
		/// <summary>
		/// Created by LoadConfig and reused by SaveConfig, so settings not shown on the sheet keep
		/// their loaded values when saved.
		/// </summary>
		private BridgeItSettings _currentSettings;

		public BridgeItConfig(BridgeItAddin addin) : base(addin) => CreateControls();

		/// <summary>
		/// ToArray hands callers a copy, so they cannot add or remove controls from the sheet's
		/// list.
		/// </summary>
		public override BaseControl[] Controls => _controls.ToArray();
		public override Task SaveConfig(IKeyValueStorage storage)
		{
			_currentSettings.Url = _url.Value;
			_currentSettings.ApiKey = _apiKey.Value;
			_currentSettings.ClientId = _clientId.Value;
			_currentSettings.UseEvents = _useEvents.Selected;
			_currentSettings.EventSettings.Scope = _scope.Text;
			_currentSettings.EventSettings.Direction = _direction.Text;
			_currentSettings.PreventMultipleSearchResults = _preventMultipleSearchResults.Selected;
			return _currentSettings.SaveTo(storage);
		}
		public override async Task LoadConfig(IKeyValueStorage storage)
		{
			_currentSettings = storage == null ? new BridgeItSettings() : await global::CrmAddin.Common.Settings.SettingsBase.LoadAsync<BridgeItSettings>(storage).ConfigureAwait(false);

			_url.Value = _currentSettings.Url;
			_apiKey.Value = _currentSettings.ApiKey;
			_clientId.Value = _currentSettings.ClientId;

			// Setting Selected raises the handler wired in CreateControls when the value changes,
			// so the enabled state of the dependent controls follows the loaded mode.
			_useEvents.Selected = _currentSettings.UseEvents;
			_scope.Value = _currentSettings.EventSettings.Scope;
			_direction.Value = _currentSettings.EventSettings.Direction;

			_preventMultipleSearchResults.Selected = _currentSettings.PreventMultipleSearchResults;
		}
		private void CreateControls()
		{
			_url = new TextBox { Label = "API URL" };
			_apiKey = new TextBox { Label = "API key", IsPassword = true };
			_clientId = new TextBox { Label = "Client" };
			_preventMultipleSearchResults = new OptionButton { Label = "Prevent multiple matches on Preview window" };
			_preventMultipleWarning = new Tip { Value = "Only applies to live mode. May affect accuracy of names in call history." };
			_useEvents = new OptionButton { Label = "Use call events" };
			// The handler reads _scope and _direction, which are assigned further down. It only
			// runs when Selected changes, and nothing here sets Selected before those lists exist.
			_useEvents.PropertyChanged += (object sender, PropertyChangedEventArgs e) =>
			{
				if (e.PropertyName == nameof(OptionButton.Selected))
				{
					_scope.Enabled = _direction.Enabled = _useEvents.Selected;
					// The multiple-match option only affects searches when events are off, so it
					// is disabled while events are on.
					_preventMultipleSearchResults.Enabled = _preventMultipleWarning.Enabled = !_useEvents.Selected;
				}
			};
			_scope = new OptionList(new string[] { "All", "Internal", "External" }) { Label = "Scope" };
			_direction = new OptionList(new string[] { "All", "Inbound", "Outbound" }) { Label = "Direction" };

			_controls.Clear();
			_controls.AddRange(new BaseControl[]
			{
					_url,
					_apiKey,
					_clientId,
					_useEvents,
					_scope,
					_direction,
					_preventMultipleSearchResults,
					_preventMultipleWarning,
			});
		}
	}
}
