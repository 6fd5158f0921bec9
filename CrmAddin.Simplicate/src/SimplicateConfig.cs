using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CrmAddin.Simplicate.Api;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Simplicate
{
	/// <summary>
	/// Configuration page for the add-in; it copies values between the settings object and its
	/// input controls in both directions.
	/// </summary>
	public class SimplicateConfig : CrmConfiguration
	{
		public SimplicateConfig(SimplicateAddin addin) : base(addin)
		{
			CreateControls();
		}

		/// <summary>
		/// Returns a fresh array each call, so callers cannot change the internal list.
		/// </summary>
		public override BaseControl[] Controls => _controls.ToArray();

		public override Task SaveConfig(IKeyValueStorage storage)
		{
			// Control values are copied into the loaded settings object rather than a new one, so
			// LastCacheUtc and LastCacheResetUtc survive a save.
			_currentSettings.Url = _url.Value;
			_currentSettings.ApiSecret = _apiSecret.Value;
			_currentSettings.ApiKey = _apiKey.Value;
			// Only string entries are kept; any selected value that is not a string becomes null
			// in the array.
			_currentSettings.EnabledRecordTypeNames = _enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();
			_currentSettings.IncludeInactive = _includeInactive.Selected;

			// Save the new settings.
			return _currentSettings.SaveTo(storage);
		}

		/// <summary>
		/// With no storage, defaults are used and the settings keep no storage to save back to
		/// later.
		/// </summary>
		public override async Task LoadConfig(IKeyValueStorage storage)
		{
			// Load the existing configuration.
			_currentSettings = storage == null ? new SimplicateSettings() : await SimplicateSettings.LoadAsync(storage).ConfigureAwait(false);

			// Update the controls
			_url.Value = _currentSettings.Url;
			_apiKey.Value = _currentSettings.ApiKey;
			_apiSecret.Value = _currentSettings.ApiSecret;
			// Stored settings with no list fall back to every supported type being selected.
			_enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ?? SimplicateAddin.SupportedRecordTypeNames;
			_includeInactive.Selected = _currentSettings.IncludeInactive;
		}

		private void CreateControls()
		{
			_url = new TextBox {Label = "URL"};
			_apiKey = new TextBox {Label = "API key"};
			_apiSecret = new TextBox {Label = "API secret", IsPassword = true};
			_includeInactive = new OptionButton {Label = "Include inactive records"};
			_enabledEntityNames = new OptionList(SimplicateAddin.SupportedRecordTypeNames) {Label = "Entities", ListType = OptionList.OptionListType.Grid};
			// In the constructor _currentSettings is still null, so this always selects every
			// supported type until LoadConfig runs.
			_enabledEntityNames.SelectedValues = _currentSettings?.EnabledRecordTypeNames ?? SimplicateAddin.SupportedRecordTypeNames;
			// Clearing first keeps the list from holding controls twice if this method runs again.
			_controls.Clear();
			_controls.AddRange(new BaseControl[] {_url, _apiKey, _apiSecret, _includeInactive, _enabledEntityNames});
		}

		// Note : Beware of accidently renaming any config control field
		// It might then not be found and saved if the 'Designer addin mode' is used
		// so if the 'Reset Designer Addin Mode' didn't work, this might be the cause.
		private TextBox _url;
		private TextBox _apiKey;
		private TextBox _apiSecret;
		private OptionButton _includeInactive;
		private OptionList _enabledEntityNames;
		private readonly List<BaseControl> _controls = new List<BaseControl>();
		private SimplicateSettings _currentSettings;
	}
}
