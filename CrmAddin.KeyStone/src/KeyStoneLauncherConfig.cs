/*
 * Builds the settings form for the launcher and moves values between its controls and the stored
 * settings. The constructor creates the controls, LoadConfig reads the stored settings and selects
 * matching items, falling back to defaults for missing values, and SaveConfig copies the control
 * values back onto the same settings object and saves it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Storage;

namespace CrmAddin.KeyStone
{
	public class KeyStoneLauncherConfig : CrmConfiguration
	{
		private TextBox _popApp;
		private Tip _appTip;
		private TextBox _popArgs;
		private Tip _argsTip;
		private OptionList _direction;
		private OptionList _state;
		private OptionList _telFormat;
 
		/// <summary>
		/// Set only by LoadConfig, so SaveConfig needs LoadConfig to have run first.
		/// </summary>
		private KeyStoneLauncherSettings _currentSettings;

		public KeyStoneLauncherConfig(KeyStoneLauncherAddin addin)
			: base(addin)
		{
			CreateControls();
		}

		/// <summary>
		/// A new array is built on each read from the list that CreateControls fills.
		/// </summary>
		public override BaseControl[] Controls => _controls.ToArray();

		public override Task SaveConfig(IKeyValueStorage storage)
		{
			_currentSettings.PopApp = _popApp.Value;
			_currentSettings.Url = _popArgs.Value;
			_currentSettings.EventSettings.CallDirections = _direction.SelectedValues.Cast<string>().ToArray();
			// The state list yields one choice, so the saved CallTypes always has a single entry,
			// replacing the two-entry default.
			_currentSettings.EventSettings.CallTypes = new[] { _state.Text };
			_currentSettings.TelephoneNumberFormat = _telFormat.Text;

			return _currentSettings.SaveTo(storage);
		}

		public override async Task LoadConfig(IKeyValueStorage storage)
		{
			_currentSettings = storage == null ? new KeyStoneLauncherSettings() : await KeyStoneLauncherSettings.LoadAsync<KeyStoneLauncherSettings>(storage).ConfigureAwait(false);

			_popApp.Value = _currentSettings.PopApp;
			_popArgs.Value = _currentSettings.Url;
			// Defaults apply when the stored EventSettings or the field is null: both external
			// directions, the Connected state, and the E.164 format.
			SelectItem(_direction, _currentSettings.EventSettings?.CallDirections ?? new[] { "External inbound", "External outbound" });
			SelectItem(_state, _currentSettings.EventSettings?.CallTypes?.FirstOrDefault() ?? "Connected");
			SelectItem(_telFormat, _currentSettings.TelephoneNumberFormat ?? KeyStoneLauncherSettings.E164Format);
		}

		/// <summary>
		/// Sets Selected on every item whose Value is among values; Text takes the label of the
		/// last selected item and stays unchanged when none match.
		/// </summary>
		private static void SelectItem(OptionList list, params string[] values)
		{
			foreach(var setting in list.Items)
			{
				setting.Selected = values.Contains(setting.Value);
				if (setting.Selected)
				{
					list.Text = setting.Label;
				}
			}
		}

		private readonly List<BaseControl> _controls = new List<BaseControl>();

		private void CreateControls()
		{
			_popApp = new TextBox { Label = "Pop app" };
			_appTip = new Tip { Value = "Leave blank to use default browser" };
			_popArgs = new TextBox { Label = "Pop args" };
			_argsTip = new Tip { Value = "Use {{tel}} as phone number placeholder" };
			_direction = new OptionList(new[] { "External inbound", "External outbound", "Internal (any direction)" }) { Label = "Direction", ListType = OptionList.OptionListType.Grid };
			_state = new OptionList(new[] { "Ringing", "Connected" }) { Label = "State", Value = "Ringing" };
			_telFormat = new OptionList(KeyStoneLauncherSettings.NumberFormats) { Label = "Number format", Value = KeyStoneLauncherSettings.E164Format };

			_controls.Clear();
			_controls.AddRange(new BaseControl[] { _popApp, _appTip, _popArgs, _argsTip, _direction, _state, _telFormat, });
		}
	}
}
