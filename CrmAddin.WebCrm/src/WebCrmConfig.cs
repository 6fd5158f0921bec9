/*
 * Shows a masked app-token box and a grid of record types, fills them from stored settings in
 * LoadConfig, and writes the edited values back in SaveConfig. LoadConfig must run first, because
 * SaveConfig updates the settings object that only LoadConfig creates.
 */
using CrmAddin.WebCrm.Api;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace CrmAddin.WebCrm
{
	public class WebCrmConfig : CrmConfiguration
	{
		#region Fields

		/// <summary>
		/// Filled once in the constructor; Controls returns a new array copy on each read.
		/// </summary>
		private readonly List<BaseControl> _controls = new List<BaseControl>();

		private TextBox _appToken;
		private OptionList _enabledEntityNames;

		private WebCrmSettings _currentSettings;

		#endregion Fields

		public override BaseControl[] Controls => _controls.ToArray();

		public WebCrmConfig(WebCrmAddin addin) : base(addin)
		{
			CreateControls();
		}

		public override async Task SaveConfig(IKeyValueStorage storage)
		{
			_currentSettings.AppToken = _appToken.Value;
			// Values are converted with as, so a selection that is not a string is stored as null.
			_currentSettings.EnabledRecordTypeNames = _enabledEntityNames.SelectedValues.Cast<object>().Select(v => v as string).ToArray();

			await _currentSettings.SaveTo(storage).ConfigureAwait(false);
		}

		public override async Task LoadConfig(IKeyValueStorage storage)
		{
			if (storage != null)
			{
				_currentSettings = await WebCrmSettings.LoadAsync(storage).ConfigureAwait(false);
			}
			else
			{
				_currentSettings = new WebCrmSettings();
			}

			_appToken.Value = _currentSettings.AppToken;
			// If no list is stored, every supported type is selected.
			_enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ?? WebCrmAddin.SupportedRecordTypeNames;
		}

		private void CreateControls()
		{
			_appToken = new TextBox
			{
				Label = "App token",
				IsPassword = true,
			};

			_enabledEntityNames = new OptionList(WebCrmAddin.SupportedRecordTypeNames)
			{
				Label = "Entities",
				ListType = OptionList.OptionListType.Grid
			};
			// During construction _currentSettings is still null, so every supported type starts
			// selected until LoadConfig runs.
			_enabledEntityNames.SelectedValues = _currentSettings?.EnabledRecordTypeNames ?? WebCrmAddin.SupportedRecordTypeNames;

			_controls.Clear();
			_controls.AddRange(new BaseControl[] { _appToken, _enabledEntityNames });
		}
	}
}
