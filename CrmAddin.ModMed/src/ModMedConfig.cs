/*
 * Builds seven controls for the settings screen. LoadConfig reads the stored settings into those
 * controls and keeps the settings object, and SaveConfig copies the control values back onto that
 * object and writes it to storage. SaveConfig depends on LoadConfig having run first, since
 * _currentSettings is null until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.ModMed
{
	public class ModMedConfig : CrmConfiguration
	{
		private readonly List<BaseControl> _controls = new List<BaseControl>();
		private TextBox _username;
		private TextBox _password;
		private TextBox _APIKey;
		private TextBox _firmUrlPrefix;
		private TextBox _popUrl;
		private TextBox _apptPopUrl;
		private OptionList _systemType;
		/// <summary>
		/// This holds the object from the last LoadConfig, so settings the form does not show, such
		/// as the version and saved tokens, keep their loaded values when SaveConfig writes.
		/// </summary>
		private ModMedSettings _currentSettings;

		public override BaseControl[] Controls => _controls.ToArray();
        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.Username = _username.Value;
			_currentSettings.Password = _password.Value;
			_currentSettings.APIKey = _APIKey.Value;
			_currentSettings.FirmUrlPrefix = _firmUrlPrefix.Value;
			_currentSettings.PopUrl = _popUrl.Value;
			_currentSettings.ApptPopUrl = _apptPopUrl.Value;
			_currentSettings.SystemType = (string)_systemType.Value;
			return _currentSettings.SaveTo(storage);
		}

        public override async Task LoadConfig(IKeyValueStorage storage)
		{
			_currentSettings = storage == null ? new ModMedSettings() : await ModMedSettings.LoadAsync(storage).ConfigureAwait(false);

			_username.Value = _currentSettings.Username;
			_password.Value = _currentSettings.Password;
			_APIKey.Value = _currentSettings.APIKey;
			_firmUrlPrefix.Value = _currentSettings.FirmUrlPrefix;
			_popUrl.Value = _currentSettings.PopUrl;
			_apptPopUrl.Value = _currentSettings.ApptPopUrl;
			_systemType.Value = _currentSettings.SystemType;
		}

        private void CreateControls()
		{
			// The constructor calls this before any settings are loaded, so every text box starts
			// empty and the environment list has no value until LoadConfig fills them.
			_username = new TextBox { Label = "Username", Value = _currentSettings?.Username ?? "" };
			_password = new TextBox { Label = "Password", Value = _currentSettings?.Password ?? "", IsPassword = true };
			_APIKey = new TextBox { Label = "API key", Value = _currentSettings?.APIKey ?? "", IsPassword = true };
			_firmUrlPrefix = new TextBox { Label = "Firm URL prefix", Value = _currentSettings?.FirmUrlPrefix ?? "" };
			_popUrl = new TextBox { Label = "Pop URL", Value = _currentSettings?.PopUrl ?? "" };
			_apptPopUrl = new TextBox { Label = "Appointment Pop URL", Value = _currentSettings?.ApptPopUrl ?? "" };
			_systemType = new OptionList(new[] { "Staging", "Testing", "Production" }) { Label = "Environment", ListType = OptionList.OptionListType.ComboBox };
			// Clearing first keeps the list from growing if the controls are ever rebuilt.
			_controls.Clear();
			_controls.AddRange(new BaseControl[] { _username, _password, _APIKey, _firmUrlPrefix, _popUrl, _apptPopUrl, _systemType });

		}
		public ModMedConfig(ModMedAddin addin) : base(addin)
		{
			CreateControls();
		}
	}
}
