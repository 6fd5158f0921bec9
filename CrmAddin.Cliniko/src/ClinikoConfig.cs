/*
 * Builds the configuration page with an API key text box and a grid of record-type choices.
 * LoadConfig fills both from stored settings, and SaveConfig writes them back. SaveConfig uses the
 * settings object that LoadConfig created, so LoadConfig has to run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Cliniko
{
	using IXRIRIX.Common.CrmAddin;

	public class ClinikoConfig : CrmConfiguration
	{
		public override BaseControl[] Controls => _controls.ToArray();

		private readonly List<BaseControl> _controls = new List<BaseControl>();
		private IXRIRIX.Common.CrmAddin.TextBox _ApiKey;
		private OptionList _enabledEntityNames;
		private ClinikoSettings _currentSettings;

		public ClinikoConfig(ClinikoAddin addin) : base(addin)
		{
			this.CreateControls();
		}

		public override Task SaveConfig(IKeyValueStorage storage)
		{
			_currentSettings.ApiKey = this._ApiKey.Value;
			// Assigning ApiKey first also derives the shard and the API base URL from it, before
			// the whole object is written.
			_currentSettings.EnabledRecordTypeNames = _enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();
			return _currentSettings.SaveTo(storage);
		}

		public override async Task LoadConfig(IKeyValueStorage storage)
		{
			if (storage == null)
			{
				_currentSettings = new ClinikoSettings();
			}
			else
			{
				_currentSettings = await ClinikoSettings.LoadAsync(storage).ConfigureAwait(false);
			}
			_ApiKey.Value = _currentSettings.ApiKey;
			// If nothing was stored, all supported record types start selected.
			this._enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ?? ClinikoAddin.SupportedRecordTypeNames;
		}

		private void CreateControls()
		{
			_ = (ClinikoAddin)Addin;
			_ApiKey = new IXRIRIX.Common.CrmAddin.TextBox()
			{
				Label = "Api Key",
				Value = _currentSettings?.ApiKey ?? ""
			};
			this._enabledEntityNames = new OptionList(ClinikoAddin.SupportedRecordTypeNames)
			{
				Label = "Entities",
				ListType = OptionList.OptionListType.Grid
			};
			// No settings are loaded yet at construction, so the key starts empty and every type
			// starts selected until LoadConfig runs.
			this._enabledEntityNames.SelectedValues = _currentSettings?.EnabledRecordTypeNames ?? ClinikoAddin.SupportedRecordTypeNames;
			_controls.Clear();
			_controls.AddRange(new BaseControl[]
			{
				_ApiKey,
				_enabledEntityNames
			});
		}

	}
}
