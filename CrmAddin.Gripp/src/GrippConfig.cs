/*
 * Builds the settings form for the Gripp add-in and moves values between its four controls and a
 * GrippSettings object. The constructor creates the controls. LoadConfig must run before
 * SaveConfig, because SaveConfig writes into the settings object that LoadConfig creates. With no
 * storage, LoadConfig starts from default settings, and an unset entity list falls back to every
 * supported record type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Gripp
{
	public class GrippConfig : CrmConfiguration
	{
		private TextBox _domain;
		private TextBox _apiKey;
		private OptionButton _includeInactive;
		private OptionList _enabledEntityNames;
		private GrippSettings _currentSettings;
		private readonly List<BaseControl> _controls = new List<BaseControl>();

		public GrippConfig(GrippAddin addin) : base(addin)
		{
			CreateControls();
		}

		public override BaseControl[] Controls => _controls.ToArray();

		public override Task SaveConfig(IKeyValueStorage storage)
		{
			_currentSettings.IncludeInactive = _includeInactive.Selected;
			_currentSettings.ApiKey = _apiKey.Value;
			_currentSettings.Domain = _domain.Value;
			// Each selected value is cast with as, so any non-string option becomes null in the
			// saved array.
			_currentSettings.EnabledRecordTypeNames = _enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();

			return _currentSettings.SaveTo(storage);
		}

		public override async Task LoadConfig(IKeyValueStorage storage)
		{
			_currentSettings = storage == null ? new GrippSettings() : await GrippSettings.LoadAsync(storage).ConfigureAwait(false);

			_includeInactive.Selected = _currentSettings.IncludeInactive;
			_apiKey.Value = _currentSettings.ApiKey;
			_domain.Value = _currentSettings.Domain;
			_enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ?? GrippAddin.SupportedRecordTypeNames;
		}

		private void CreateControls()
		{
			_domain = new TextBox
			{
				Label = "Domain",
			};
			
			_apiKey = new TextBox
			{
				Label = "API key",
				IsPassword = true,
			};

			_includeInactive = new OptionButton
			{
				Label = "Include inactive records",
				Selected = true
			};

			_enabledEntityNames = new OptionList(GrippAddin.SupportedRecordTypeNames)
			{
				Label = "Entities",
				ListType = OptionList.OptionListType.Grid
			};
			// _currentSettings is still null when the constructor calls this, so the list starts
			// with every supported type selected until LoadConfig runs.
			_enabledEntityNames.SelectedValues = _currentSettings?.EnabledRecordTypeNames ?? GrippAddin.SupportedRecordTypeNames;

			_controls.Clear();
			// Controls returns a copy of this list in this order: domain, API key, inactive
			// switch, entity list.
			_controls.AddRange(new BaseControl[] { _domain, _apiKey, _includeInactive, _enabledEntityNames });	
		}
	}
}
