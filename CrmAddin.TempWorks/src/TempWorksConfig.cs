using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Storage;

namespace CrmAddin.TempWorks {
	/// <summary>
	/// Settings screen; it edits its own copy of the settings, which the add-in reads only the next
	/// time it loads.
	/// </summary>
	public class TempWorksConfig : CrmConfiguration {

		public TempWorksConfig(TempWorksAddin addin) : base(addin) {
			// Controls are created before LoadConfig runs, so _currentSettings is still null here
			// and fields start empty until LoadConfig fills them.
			CreateControls();
		}

		TextBox _AccountSID; // account sid to use tempworks api with
		TextBox _AuthToken; // auth token to use with sid
		TextBox _Subdomain; // sub domain on tempworks site.
		OptionList _SearchMethod; // advanced or universal
		OptionList _enabledEntityNames; // list of entities to update
		TempWorksSettings _currentSettings;

		readonly List<BaseControl> _controls = new List<BaseControl>();

		public override BaseControl[] Controls => _controls.ToArray();

		public override Task SaveConfig(IKeyValueStorage storage) {
			// update addin settings with control values before saving
			_currentSettings.AccountSID = _AccountSID.Value;
			_currentSettings.AuthToken = _AuthToken.Value;
			_currentSettings.Subdomain = _Subdomain.Value;

			TempWorksSettings.SearchMethodEnum searchMethod = TempWorksSettings.SearchMethodEnum.Advanced;
			// If the stored value cannot be parsed, TryParse sets the default enum value, not the
			// Advanced value assigned above.
			Enum.TryParse((string)_SearchMethod.Value, out searchMethod);

			_currentSettings.SearchMethod = searchMethod;
            // Non-string selections become null entries in the saved list.
            _currentSettings.EnabledRecordTypeNames = _enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();
			return this._currentSettings.SaveTo(storage);
		}

		public override async Task LoadConfig(IKeyValueStorage storage) {
			// this gets called after load so load config is called again after addin is constructed
			if (storage == null)
				_currentSettings = new TempWorksSettings();
			else
				_currentSettings = await TempWorksSettings.LoadAsync(storage).ConfigureAwait(false);

			// get control values from addin settings
			_AccountSID.Value = _currentSettings.AccountSID ?? "";
			_AuthToken.Value = _currentSettings.AuthToken ?? "";
			_Subdomain.Value = _currentSettings.Subdomain ?? "";
			_SearchMethod.Value = _currentSettings.SearchMethod.ToString();
            // No stored list means all supported types are selected, matching the default for a
            // fresh install.
            _enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ?? TempWorksAddin.SupportedRecordTypeNames;
		}

		// creates controls based on de/serialized addin settings
		private void CreateControls() {
			var addin = (TempWorksAddin) Addin;

			// create controls and initialize values from addin settings.

			// account sid control
			_AccountSID = new TextBox {
				Label = "Account SID",
				Value = _currentSettings?.AccountSID ?? ""
			};

			_AuthToken = new TextBox {
				Label = "Auth Token",
				Value = _currentSettings?.AuthToken ?? ""
			};

			_Subdomain = new TextBox {
				Label = "Subdomain",
				Value = _currentSettings?.Subdomain ?? ""
			};


			// search method control type
			_SearchMethod = new OptionList(
				Enum.GetNames(typeof(TempWorksSettings.SearchMethodEnum))
		 ) {
				// Radio buttons allow one search method at a time, using the enum names as stored
				// values.
				Enabled = true,
				Label = "Live Search Method",
				ListType = OptionList.OptionListType.SelectionBox,
			};


			// create entity names control 
			_enabledEntityNames = new OptionList(TempWorksAddin.SupportedRecordTypeNames) {
				Label = "Entities",
				ListType = OptionList.OptionListType.Grid,
                SelectedValues = _currentSettings?.EnabledRecordTypeNames ?? TempWorksAddin.SupportedRecordTypeNames
            };


			// add all controls to control list
			_controls.Clear();
			_controls.AddRange(
				new BaseControl[]
				{
				   _AccountSID, _AuthToken, _Subdomain, _SearchMethod, _enabledEntityNames
				}
			);
		}
	}

}
