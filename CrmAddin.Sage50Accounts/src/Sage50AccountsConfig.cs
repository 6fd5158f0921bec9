/*
 * Builds and fills the add-in's settings page: data path, ODBC driver choice, username, password
 * and the enabled record types. The constructor creates the controls and prefills the data path
 * from a shared ini file and the driver list from installed ODBC drivers. LoadConfig copies stored
 * settings into the controls and maps the stored driver file back to its driver entry name;
 * SaveConfig reverses that by reading the chosen entry's Driver value from the machine registry.
 * SaveConfig writes into the settings object that LoadConfig creates, so LoadConfig must run
 * first.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Sage50Accounts
{
    public class Sage50AccountsConfig : CrmConfiguration
    {
        private TextBox _DataPath = null;
        private OptionList _DriverVersion = null;
        /// <summary>
        /// Data path found in the ini file when the controls were built; LoadConfig falls back to
        /// it when the stored settings have no data path.
        /// </summary>
        private string lastDataPath = "";
        private TextBox _Username = null;
        private TextBox _Password = null;
        private OptionList _enabledEntityNames = null;
        private readonly List<BaseControl> _controls = new List<BaseControl>();

        public Sage50AccountsConfig(Sage50AccountsAddin addin) : base(addin) { CreateControls(); }

        public override BaseControl[] Controls => _controls.ToArray();
        private Sage50AccountsSettings _currentSettings;

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.DataPath = _DataPath.Value;
			// Settings keep the chosen entry's Driver value, a driver file path, not the entry
			// name; if the entry's key cannot be opened, the previously stored Driver stays.
			using (RegistryKey rkODBC_Drivers = Registry.LocalMachine.OpenSubKey("software\\odbc\\odbcinst.ini\\" + _DriverVersion.Value?.ToString(), false))
			{
				if (rkODBC_Drivers != null)
				{
					_currentSettings.Driver = rkODBC_Drivers.GetValue("Driver", "").ToString();
				}
			}
            _currentSettings.Username = _Username.Value;
            _currentSettings.Password = _Password.Value;
            // Entries that are not strings become null here.
            _currentSettings.EnabledRecordTypeNames =
                _enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            _currentSettings = storage != null
                ? await Sage50AccountsSettings.LoadAsync(storage).ConfigureAwait(false)
                : new Sage50AccountsSettings();

            if(!string.IsNullOrEmpty(_currentSettings.DataPath))
										_DataPath.Value = _currentSettings.DataPath;
            else
										_DataPath.Value = lastDataPath;

			// The raw stored Driver value is shown first and is replaced by the name of the first
			// driver entry whose Driver value matches it case-insensitively; with no match the
			// stored value stays.
			_DriverVersion.Value = _currentSettings.Driver;
			
			using (RegistryKey rkODBC_Drivers = Registry.LocalMachine.OpenSubKey("software\\odbc\\odbcinst.ini", false))
			{
				if (rkODBC_Drivers != null)
				{
					foreach (string subkeyname in rkODBC_Drivers.GetSubKeyNames())
					{
						using (RegistryKey rkODBC_Driver = rkODBC_Drivers.OpenSubKey(subkeyname, false))
						{
							if (rkODBC_Driver != null && rkODBC_Driver.GetValue("Driver", "").ToString().Equals(_currentSettings.Driver, StringComparison.OrdinalIgnoreCase))
							{
								_DriverVersion.Value = subkeyname;
								break;
							}
						}
					}
				}
			}
			

			_Username.Value = _currentSettings.Username;
			_Password.Value = _currentSettings.Password;
			// A stored null list selects every supported record type.
			_enabledEntityNames.SelectedValues =
                _currentSettings.EnabledRecordTypeNames ?? Sage50AccountsAddin.SupportedRecordTypeNames;
        }

        /// <summary>
        /// Reads LastDataPath from the shared ini file and appends Accdata, so
        /// "LastDataPath=C:\Data" becomes "C:\Data\Accdata"; without the file or the line the path
        /// is empty. It then lists the installed ODBC drivers whose key names start with the fixed
        /// prefix.
        /// </summary>
        private void PopulateDrivers()
        {
            _DataPath.Value = "";

            string filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Sage\Accounts\Sage.ini");
            if (File.Exists(filename))
            {
                using (StreamReader readfile = File.OpenText(filename))
                {
                    string line = "";
                    // Reading stops at the end of the file or at the first empty line, so a
                    // LastDataPath after a blank line is not found.
                    while ((line = readfile.ReadLine()) != null && string.IsNullOrEmpty(line) == false)
                    {
                        if (line.StartsWith("LastDataPath=", StringComparison.OrdinalIgnoreCase))
                        {
							_DataPath.Value = Path.Combine(line.Substring("LastDataPath=".Length), @"Accdata");
                            break;
                        }
                    }
                }
            }
			lastDataPath = _DataPath.Value;

			_DriverVersion.Items.Clear();

            using (RegistryKey rkODBC_Drivers = Registry.LocalMachine.OpenSubKey("SOFTWARE\\ODBC\\ODBCINST.INI", false))
            {
                if (rkODBC_Drivers != null)
                {
                    foreach (string subkeyname in rkODBC_Drivers.GetSubKeyNames())
                    {
                        if (subkeyname.StartsWith("sage line 50 ", StringComparison.OrdinalIgnoreCase))
							_DriverVersion.Items.Add(new OptionList.ListItem(subkeyname, subkeyname, false, _DriverVersion));
					}
                }
            }

            // The last driver listed is preselected; with none installed nothing is selected.
            if (_DriverVersion.Items.Count > 0)
                _DriverVersion.Items[_DriverVersion.Items.Count - 1].Selected = true;
        }


		/// <summary>
		/// _DataPath and _DriverVersion must exist before PopulateDrivers, which writes into both,
		/// and the data path it finds replaces any initial value. When no settings are held yet,
		/// the boxes start empty and all supported record types are selected.
		/// </summary>
		private void CreateControls()
        {
            var source = (Sage50AccountsAddin)Addin;

            _DataPath = new TextBox { Label = "Data path", Value = _currentSettings?.DataPath ?? "" };

            _Username = new TextBox { Label = "Username", Value = _currentSettings?.Username ?? "" };

            _Password = new TextBox { Label = "Password", Value = _currentSettings?.Password ?? "" };

			_DriverVersion = new OptionList(Enumerable.Empty<string>())
			{
				Enabled = true,
				Label = "Driver version",
				ListType = OptionList.OptionListType.ComboBox,
			};
			PopulateDrivers();

			_enabledEntityNames = new OptionList(Sage50AccountsAddin.SupportedRecordTypeNames)
            {
                Label = "Entities",
                ListType = OptionList.OptionListType.Grid
            };
            _enabledEntityNames.SelectedValues = _currentSettings?.EnabledRecordTypeNames ?? Sage50AccountsAddin.SupportedRecordTypeNames;

            _controls.Clear();
			// Controls returns a copy of this list, in this order.
			_controls.AddRange(new BaseControl[] { _DataPath, _DriverVersion, _Username, _Password, _enabledEntityNames });
        }
    }
}
