/*
 * Builds and runs a settings panel for an Act! connection. The panel has a database picker,
 * credentials, tab and call-activity choices, entity selection, plugin buttons and two optional
 * field-mapping grids. LoadConfig fills the controls from stored settings, or from defaults when
 * no storage is given, and merges saved mappings into the grids. SaveConfig copies the controls
 * back into that same settings object and writes it out, so LoadConfig has to run first.
 * RefreshPluginState shows or hides the plugin buttons from PluginHelper.State, and each grid's
 * guess action maps database columns to fields by their names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;
using EnvSpecialFolder = System.Environment.SpecialFolder;

namespace CrmAddin.Act
{
	class ActConfig : CrmConfiguration
	{
		private FilePicker _database;
		private TextBox _username, _password;
		private OptionList _popTab;
		private OptionList _callActivityType;
		private OptionButton _useCustomFieldMaps;
		private FieldMap _contactFields, _companyFields;
		private OptionList _entities;
		private Tip _pluginStatus;
		private Button _checkPluginState;
		private Button _repairPlugin;
		private Button _installPlugin;
		/// <summary>
		/// Stays null until LoadConfig assigns it; SaveConfig writes into this instance rather than
		/// building a new one.
		/// </summary>
		private ActSettings _currentSettings;
		private PluginHelper.PluginStates _pluginState;

		private readonly List<BaseControl> _controls = new List<BaseControl>();
		/// <summary>
		/// Returns a fresh array on each read, in the order the controls were added.
		/// </summary>
		public override BaseControl[] Controls => _controls.ToArray();

		public ActConfig(ActAddin addin) : base(addin)
		{
			CreateControls();
		}

		private void CreateControls()
		{
			_database = new FilePicker { Label = "Database", Filter = "Act! Databases|*.pad", InitialDirectory = EnvSpecialFolder.Personal };
			_username = new TextBox { Label = "Username" };
			_password = new TextBox { Label = "Password", IsPassword = true };
			_popTab = new OptionList(ActSettings.ContactTabs.Keys) { Label = "Pop to tab", ListType = OptionList.OptionListType.ComboBox };
			_callActivityType = new OptionList(ActSettings.CallActivityTypes) { Label = "Call activity type", SelectedIndices = new[] { 0 } };
			// Item index 0 is Contacts and 1 is Companies; LoadConfig and SaveConfig both depend
			// on these positions.
			_entities = new OptionList(new[] { "Contacts", "Companies" }) { Label = "Entity types", ListType = OptionList.OptionListType.Grid, SelectedIndices = new[] { 0, 1 } };
			_companyFields = new FieldMap(ActSettings.DefaultCompanyFieldMappings, ActSettings.CompanyColumns) { Label = "Company fields", Visible = false };
			_companyFields.GuessMappings += (sender, e) => GuessMaps(_companyFields);
			_contactFields = new FieldMap(ActSettings.DefaultContactFieldMappings, ActSettings.ContactColumns) { Label = "Contact fields", Visible = false };
			_contactFields.GuessMappings += (sender, e) => GuessMaps(_contactFields);
			_useCustomFieldMaps = new OptionButton { Label = "Customize fields (advanced)" };
			// Both grids are shown and enabled together only while this option is selected;
			// changes to other properties are ignored.
			_useCustomFieldMaps.PropertyChanged += (sender, e) =>
			{
				if (e.PropertyName == "Selected")
					_companyFields.Visible = _contactFields.Visible = _companyFields.Enabled = _contactFields.Enabled = _useCustomFieldMaps.Selected;
			};
			// Holds only a placeholder until the RefreshPluginState call at the end of this method
			// replaces it.
			_pluginStatus = new Tip { Value = $"Plugin state: {PluginHelper.PluginStates.Unknown}." };
			_installPlugin = new Button { Label = "Install" };
			_installPlugin.Clicked += InstallPluginAsync;
			_repairPlugin = new Button { Label = "Repair" };
			_repairPlugin.Clicked += RepairPlugin;
			_checkPluginState = new Button { Label = "Check" };
			_checkPluginState.Clicked += (sender, e) => RefreshPluginState();

			_controls.AddRange(new BaseControl[]
			{
				_database, _username, _password, _popTab, _callActivityType, _entities,
				_pluginStatus, _installPlugin, _repairPlugin, _checkPluginState,
				_useCustomFieldMaps, _contactFields, _companyFields
			});

			// Runs last because it sets the visibility and labels of buttons created above.
			RefreshPluginState();
		}

		private PluginHelper.PluginStates RefreshPluginState()
		{
			// Hides all three buttons first, so each case only turns on what it needs; a state not
			// listed below leaves them all hidden.
			_installPlugin.Visible = _repairPlugin.Visible = _checkPluginState.Visible = false;
			_pluginState = PluginHelper.State;
			// RestartRequired is shown as an instruction instead of the enum name.
			_pluginStatus.Value = $"Plugin state: {(_pluginState == PluginHelper.PluginStates.RestartRequired ? "Restart Act! to check" : _pluginState.ToString())}.";
			switch (_pluginState)
			{
				case PluginHelper.PluginStates.Unavailable:
				case PluginHelper.PluginStates.RestartRequired:
					_checkPluginState.Visible = true;
					break;
				case PluginHelper.PluginStates.Unknown:
				case PluginHelper.PluginStates.Missing:
					_installPlugin.Label = "Install";
					_installPlugin.Visible = true;
					break;
				case PluginHelper.PluginStates.Working:
					_installPlugin.Label = "Re-install";
					_installPlugin.Visible = true;
					break;
				case PluginHelper.PluginStates.Outdated:
					_installPlugin.Label = "Update";
					_installPlugin.Visible = true;
					break;
				case PluginHelper.PluginStates.Broken:
					_repairPlugin.Visible = true;
					break;
			}

			return _pluginState;
		}

		private void RepairPlugin(object sender, EventArgs e)
		{
			// If TryRepair returns false, the refresh on this line is skipped by short-circuiting.
			// If the repair succeeds but the state is still Broken, the error is shown as well.
			if (!PluginHelper.TryRepair() || RefreshPluginState() == PluginHelper.PluginStates.Broken)
				Platform.Current.ShowError("Act! Plugin Repair", "Could not repair plugin. Contact your helpdesk.");
			// Refreshes again, so the buttons match the current state whichever branch ran above.
			RefreshPluginState();
		}

		private async void InstallPluginAsync(object sender, EventArgs e)
		{
			// ConfigureAwait(true) resumes on the captured context, so the refresh below updates
			// the controls there.
			await PluginHelper.TryInstallAsync(false).ConfigureAwait(true);
			RefreshPluginState();
		}

		public override async Task LoadConfig(IKeyValueStorage storage)
		{
			// A null storage gives a default ActSettings instead of loading.
			_currentSettings = storage == null ? new ActSettings() : await ActSettings.LoadAsync(storage).ConfigureAwait(true);

			_database.Value = _currentSettings.Database;
			_username.Value = _currentSettings.Username;
			_password.Value = _currentSettings.Password;
			_popTab.Value = _currentSettings.PopTab;
			_callActivityType.Value = _currentSettings.CallActivityType;
			_entities.Items[0].Selected = _currentSettings.UseContacts;
			_entities.Items[1].Selected = _currentSettings.UseCompanies;
			_useCustomFieldMaps.Selected = _currentSettings.UseCustomFieldMaps;
			// A saved mapping overwrites the type and column of the grid entry with the same
			// DescriptorName, or is appended when there is none. For example, a saved "Phone"
			// entry updates the existing Phone row instead of adding a second one.
			if (_currentSettings.CompanyMappings != null)
				foreach (var map in _currentSettings.CompanyMappings)
				{
					var guessed = _companyFields.Mappings.FirstOrDefault(m => m.DescriptorName == map.DescriptorName);
					if (guessed == null)
						_companyFields.Mappings.Add(map);
					else
					{
						guessed.DescriptorTypeName = map.DescriptorTypeName;
						guessed.ColumnName = map.ColumnName;
					}
				}

			if (_currentSettings.ContactMappings != null)
				foreach (var map in _currentSettings.ContactMappings)
				{
					var guessed = _contactFields.Mappings.FirstOrDefault(m => m.DescriptorName == map.DescriptorName);
					if (guessed == null)
						_contactFields.Mappings.Add(map);
					else
					{
						guessed.DescriptorTypeName = map.DescriptorTypeName;
						guessed.ColumnName = map.ColumnName;
					}
				}

			// The button is visible only for Unknown, Missing, Working or Outdated, so loading
			// calls TryInstallAsync(true) in those states and then refreshes.
			if (_installPlugin.Visible)
			{
				await PluginHelper.TryInstallAsync(true).ConfigureAwait(true);
				RefreshPluginState();
			}
		}

		public override async Task SaveConfig(IKeyValueStorage storage)
		{
			_currentSettings.Database = _database.Value;
			_currentSettings.Username = _username.Value;
			_currentSettings.Password = _password.Value;
			_currentSettings.PopTab = _popTab.Text;
			_currentSettings.CallActivityType = _callActivityType.Text;
			_currentSettings.UseContacts = _entities.SelectedIndices.Any(i => i == 0);
			_currentSettings.UseCompanies = _entities.SelectedIndices.Any(i => i == 1);
			_currentSettings.UseCustomFieldMaps = _useCustomFieldMaps.Selected;  
			// Drops entries whose column is empty or the "(none)" placeholder, so only mapped
			// fields are stored.
			_currentSettings.CompanyMappings = _companyFields.Mappings.Where(m => !string.IsNullOrEmpty(m.ColumnName) && !"(none)".Equals(m.ColumnName, StringComparison.Ordinal)).ToArray();
			_currentSettings.ContactMappings = _contactFields.Mappings.Where(m => !string.IsNullOrEmpty(m.ColumnName) && !"(none)".Equals(m.ColumnName, StringComparison.Ordinal)).ToArray();

			// Nothing after this await touches controls, so the context is not captured.
			await _currentSettings.SaveTo(storage).ConfigureAwait(false);
		}

		/// <summary>
		/// Exact names are checked first, then the WebAddress suffix, then the segment after the
		/// first underscore. "Fax_Phone" gives Fax, "Business_Phone" gives Phone, "Home_City" gives
		/// City, and anything else gives Custom. A null name would throw on the first Equals.
		/// </summary>
		private static FieldWellKnownName GuessFieldType(string columnName)
		{
			if (columnName.Equals("Name", StringComparison.OrdinalIgnoreCase) || columnName.Equals("CompanyName", StringComparison.OrdinalIgnoreCase))
				return FieldWellKnownName.CompanyName;
			if (columnName.Equals("FullName", StringComparison.OrdinalIgnoreCase))
				return FieldWellKnownName.ContactName;
			if (columnName.Equals("Description", StringComparison.OrdinalIgnoreCase))
				return FieldWellKnownName.Notes;
			if (columnName.Equals("Department", StringComparison.OrdinalIgnoreCase))
				return FieldWellKnownName.Department;
			if (columnName.Equals("JobTitle", StringComparison.OrdinalIgnoreCase))
				return FieldWellKnownName.Title;
			if (columnName.EndsWith("WebAddress", StringComparison.OrdinalIgnoreCase))
				return FieldWellKnownName.Website;
			// Phone, Email, Address
			var parts = columnName.Split('_');
			// Only parts[1] is examined, so "A_Email_B" still counts as Email.
			if (parts.Length > 1)
				switch (parts[1].ToUpperInvariant())
				{
					case "EMAIL":
						return FieldWellKnownName.Email;
					case "PHONE":
						if ("FAX".Equals(parts[0], StringComparison.OrdinalIgnoreCase))
							return FieldWellKnownName.Fax;
						return FieldWellKnownName.Phone;
					case "LINE1":
					case "LINE2":
					case "LINE3":
						return FieldWellKnownName.Street;
					case "CITY":
						return FieldWellKnownName.City;
					case "STATE":
						return FieldWellKnownName.State;
					case "POSTALCODE":
						return FieldWellKnownName.PostalCode;
					case "COUNTRYNAME":
						return FieldWellKnownName.Country;
				}

			return FieldWellKnownName.Custom;
		}

		private void GuessMaps(FieldMap fieldMap)
		{
			// The query is lazy and is re-evaluated on every TryMapBuiltInField call, so an entry
			// filled by one column is no longer offered to the next. With two phone columns, the
			// first fills the built-in Phone entry and the second becomes a new mapping. Entries
			// pointing at a column missing from DatabaseColumns also count as unmapped.
			var unmappedFields = fieldMap.Mappings.Where(m => string.IsNullOrEmpty(m.ColumnName) || "(none)".Equals(m.ColumnName, StringComparison.Ordinal) || !fieldMap.DatabaseColumns.Contains(m.ColumnName, StringComparer.OrdinalIgnoreCase));
			// Visits only columns that no mapping already uses, compared case-insensitively.
			foreach (var columnName in fieldMap.DatabaseColumns.Where(c => !fieldMap.Mappings.Any(m => c.Equals(m.ColumnName, StringComparison.OrdinalIgnoreCase))))
			{
				var guessedFieldType = GuessFieldType(columnName);
				switch (guessedFieldType)
				{
					case FieldWellKnownName.Phone:
						if (TryMapBuiltInField(unmappedFields, "Phone", columnName))
							continue;

						// A phone column that no free built-in Phone entry can take gets its own
						// mapping, named after the column.
						fieldMap.Mappings.Add(new FieldMap.Mapping() { ColumnName = columnName, DescriptorName = columnName, DescriptorTypeName = "Phone" });
						break;
					case FieldWellKnownName.ContactName:
					case FieldWellKnownName.CompanyName:
					case FieldWellKnownName.Notes:
						// The regex inserts a space at each lower-to-upper boundary, so
						// ContactName becomes "Contact Name" and Notes stays "Notes". If no free
						// entry has that name, the column stays unmapped.
						TryMapBuiltInField(unmappedFields, System.Text.RegularExpressions.Regex.Replace(guessedFieldType.ToString(), "([a-z])([A-Z])", "$1 $2", System.Text.RegularExpressions.RegexOptions.Compiled), columnName);
						break;
					case FieldWellKnownName.Custom:
						// Columns that cannot be classified are never mapped automatically.
						break;
					default:
						// Other types become new mappings whose type name is the spaced enum name,
						// such as PostalCode becoming "Postal Code".
						fieldMap.Mappings.Add(new FieldMap.Mapping() { ColumnName = columnName, DescriptorName = columnName, DescriptorTypeName = System.Text.RegularExpressions.Regex.Replace(guessedFieldType.ToString(), "([a-z])([A-Z])", "$1 $2", System.Text.RegularExpressions.RegexOptions.Compiled) });
						break;
				}
			}

			// Walks backwards so RemoveAt does not shift entries not yet visited; custom entries
			// left without a column are removed.
			for (var i = fieldMap.Mappings.Count - 1; i >= 0; i--)
				if (fieldMap.Mappings[i].Custom)
					if (string.IsNullOrEmpty(fieldMap.Mappings[i].ColumnName) || "(none)".Equals(fieldMap.Mappings[i].ColumnName, StringComparison.Ordinal))
						fieldMap.Mappings.RemoveAt(i);
		}

		private static bool TryMapBuiltInField(IEnumerable<FieldMap.Mapping> unmappedFields, string fieldName, string columnName)
		{
			// The name match is case-sensitive and the first match wins.
			var field = unmappedFields.FirstOrDefault(umf => umf.DescriptorName.Equals(fieldName, StringComparison.Ordinal));
			if (field != null)
				field.ColumnName = columnName;
			return field != null;
		}
	}
}
