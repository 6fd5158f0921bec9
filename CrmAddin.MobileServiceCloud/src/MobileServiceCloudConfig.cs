/*
 * Gives the configuration screen an API key field and a call-type list. LoadConfig reads stored
 * settings into these controls, and SaveConfig writes the control values back. SaveConfig relies
 * on _currentSettings, which only LoadConfig sets, so LoadConfig must come first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CrmAddin.Common.Events;
using CrmAddin.Common.Settings;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.MobileServiceCloud
{
	public class MobileServiceCloudConfig : CrmConfiguration
	{
		private readonly List<BaseControl> _controls		= new List<BaseControl>();
		private TextBox _apiKey;
		private OptionList _callTypes;
		private MobileServiceCloudSettings _currentSettings;

		public override BaseControl[] Controls { get { return _controls.ToArray(); } }

		public MobileServiceCloudConfig(MobileServiceCloudAddin addin)
			: base(addin)
		{
			CreateControls();
		}

		public override Task SaveConfig(IKeyValueStorage storage)
		{
			_currentSettings.ApiKey = _apiKey.Value;
			// The option texts are stored directly as call directions, matching the defaults in
			// MobileServiceCloudSettings.
			_currentSettings.EventSettings.CallDirections = _callTypes.SelectedValues.Cast<string>().ToArray();
			return _currentSettings.SaveTo(storage);
		}

		public override async Task LoadConfig(IKeyValueStorage storage)
		{
			if (storage == null)
			{
				_currentSettings = new MobileServiceCloudSettings();
			}
			else
			{
				_currentSettings = await SettingsBase.LoadAsync<MobileServiceCloudSettings>(storage)
					.ConfigureAwait(false);
			}

			_apiKey.Value = _currentSettings.ApiKey;
			foreach (OptionList.ListItem li in _callTypes.Items)
			{
				// An item is ticked only when its text appears in the stored directions, so an
				// empty array leaves all items unticked.
				li.Selected = _currentSettings.EventSettings.CallDirections.Contains(li.Value);
			}
		}

		private void CreateControls()
		{
			// CreateControls runs in the constructor before LoadConfig, so _currentSettings is
			// still null and the field starts empty.
			_apiKey				= new TextBox { Label = "API key", Value = _currentSettings?.ApiKey ?? "", IsPassword = true };
			_callTypes			= new OptionList(new [] { "External inbound", "External outbound", "Internal (any direction)" }) { ListType = OptionList.OptionListType.Grid, Label = "Call types" };

			_controls.Clear();
			_controls.AddRange(new BaseControl[] { _apiKey, _callTypes });
		}
	}
}
