/*
 * Defines the settings page for the Adapt add-in as a fixed set of text boxes and option lists
 * created in the constructor. LoadConfig reads the stored settings (or defaults when no storage is
 * given) into those controls and keeps the settings object, and SaveConfig writes the control
 * values back into that same object and stores it, so LoadConfig must run before SaveConfig. Date
 * and time formats are kept as indices into the enum name lists, and the enabled entities default
 * to all supported record types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Adapt
{
	public class AdaptConfig : CrmConfiguration
	{
		private readonly List<BaseControl> _controls = new List<BaseControl>();

		private TextBox _url;
		private TextBox _domain;
		private TextBox _username;
		private TextBox _password;
		private TextBox _profile;
		private TextBox _locale;
		private OptionList _dateFormat;
		private TextBox _timeZone;
		private OptionList _timeFormat;
		private OptionList _enabledEntityNames;
		/// <summary>
		/// Assigned only in LoadConfig; SaveConfig reuses it, so settings fields without a control
		/// keep their loaded values.
		/// </summary>
		private AdaptSettings _currentSettings;

		public override BaseControl[] Controls => _controls.ToArray();

		public AdaptConfig(AdaptAddin addin) : base(addin)
		{
			CreateControls();
		}

		public override Task SaveConfig(IKeyValueStorage storage)
		{
			_currentSettings.BaseUrl = _url.Value;
			_currentSettings.Domain = _domain.Value;
			_currentSettings.Username = _username.Value;
			_currentSettings.Password = _password.Value;
			_currentSettings.Profile = _profile.Value;
			_currentSettings.Locale = _locale.Value;
			// Only the first selected index is stored; the number is the position in the enum's
			// name list built in CreateControls.
			_currentSettings.DateFormat = _dateFormat.SelectedIndices[0];
			_currentSettings.TimeZone = _timeZone.Value;
			_currentSettings.TimeFormat = _timeFormat.SelectedIndices[0];
			_currentSettings.EnabledRecordTypeNames =
				((object[])_enabledEntityNames.SelectedValues).Select(v => v as string).ToArray();
			return _currentSettings.SaveTo(storage);
		}

		public override async Task LoadConfig(IKeyValueStorage storage)
		{
			if (storage == null)
			{
				_currentSettings = new AdaptSettings();
			}
			else
			{
				_currentSettings = await AdaptSettings.LoadAsync(storage).ConfigureAwait(false);
			}

			_url.Value = _currentSettings.BaseUrl;
			_domain.Value = _currentSettings.Domain;
			_username.Value = _currentSettings.Username;
			_password.Value = _currentSettings.Password;
			_profile.Value = _currentSettings.Profile;
			_locale.Value = _currentSettings.Locale;
			_dateFormat.SelectedIndices = new[] { _currentSettings.DateFormat };
			_timeZone.Value = _currentSettings.TimeZone;
			_timeFormat.SelectedIndices = new[] { _currentSettings.TimeFormat };
			// A stored null list selects every supported record type.
			_enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ?? AdaptAddin.SupportedRecordTypeNames;
		}

		private void CreateControls()
		{
			_url = new TextBox
			{
				Label = "URL"
			};
			_domain = new TextBox
			{
				Label = "Domain"
			};
			_username = new TextBox
			{
				Label = "Username"
			};
			_password = new TextBox
			{
				Label = "Password",
				IsPassword = true
			};
			
			_profile = new TextBox
			{
				Label = "Profile"
			};
			_locale = new TextBox
			{
				Label = "Locale",
				Value = "en_GB"
			};
			_dateFormat = new OptionList(Enum.GetNames(typeof(Api.AdaptDateFormat)))
			{
				Label = "Date format"
			};
			_timeZone = new TextBox
			{
				Label = "Time zone",
				Value = "UTC"
			};
			_timeFormat = new OptionList(Enum.GetNames(typeof(Api.AdaptTimeFormat)))
			{
				Label = "Time format"
			};
			_enabledEntityNames = new OptionList(AdaptAddin.SupportedRecordTypeNames)
			{
				Label = "Entities",
				ListType = OptionList.OptionListType.Grid,
				SelectedValues = _currentSettings?.EnabledRecordTypeNames ?? AdaptAddin.SupportedRecordTypeNames
			};

			// Clearing first keeps the list to one copy of each control if this method runs again.
			_controls.Clear();
			_controls.AddRange(new BaseControl[] { _url, _domain, _username, _password, _profile, _locale, _dateFormat, _timeZone, _timeFormat, _enabledEntityNames });
		}
	}
}
