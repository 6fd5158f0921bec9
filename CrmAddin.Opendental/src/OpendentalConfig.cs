/*
 * Builds the add-in's settings form and moves values between its controls and stored
 * OpendentalSettings. The constructor creates the controls, LoadConfig reads settings from storage
 * and fills them, and SaveConfig copies the control values back into that same settings object and
 * writes it. LoadConfig must run before SaveConfig, because _currentSettings stays null until
 * then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Opendental
{
    /// <summary>
    /// Settings for the OpendentalAddin plugin.
    /// </summary>
    public class OpendentalConfig :
        CrmConfiguration
    {
        /// <summary>
        /// Returns a copy, so callers cannot add or remove controls; the order is the form order
        /// set in CreateControls.
        /// </summary>
        public override BaseControl[] Controls { get => _controls.ToArray(); }

        private readonly List<BaseControl> _controls = new List<BaseControl>();

        private TextBox _customerApiKey;
        private TextBox _developerKey;
        private FilePicker _exePath;
        private TextBox _username;
        private TextBox _password;
        private OptionList _enabledEntityNames;

        /// <summary>
        /// Loaded by LoadConfig and reused by SaveConfig, so values the form does not edit, such as
        /// Version, stay as loaded in the object that gets saved.
        /// </summary>
        private OpendentalSettings _currentSettings;

        public OpendentalConfig(OpendentalAddin addin) : base(addin)
        {
            CreateControls();
        }

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.CustomerApiKey = _customerApiKey.Value;
            _currentSettings.DeveloperKey = _developerKey.Value;
            _currentSettings.EXEPath = _exePath.Value;
            _currentSettings.Username = _username.Value;
            _currentSettings.Password = _password.Value;

            // Selected option values are cast back to strings; a value that is not a string
            // becomes null.
            _currentSettings.EnabledRecordTypeNames = _enabledEntityNames.SelectedValues.Select<object, string>(v => v as string).ToArray();
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                _currentSettings = new OpendentalSettings();
            }
            else
            {
                _currentSettings = await OpendentalSettings.LoadAsync(storage).ConfigureAwait(false);
            }

            _customerApiKey.Value = _currentSettings.CustomerApiKey;
            _developerKey.Value = _currentSettings.DeveloperKey;
            _exePath.Value = _currentSettings.EXEPath;
            _username.Value = _currentSettings.Username;
            _password.Value = _currentSettings.Password;

            // When no list is stored, every supported type starts selected.
            _enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ?? OpendentalAddin.SupportedRecordTypeNames;
        }

        /// <summary>
        /// Runs from the constructor before LoadConfig, while _currentSettings is still null, so
        /// the ?? fallbacks give empty fields and every type selected until LoadConfig fills in
        /// real values.
        /// </summary>
        private void CreateControls()
        {
            _ = Addin as OpendentalAddin;

            _customerApiKey = new TextBox()
            {
                Label = "Customer API key",
                Value = _currentSettings?.CustomerApiKey ?? "",
                IsPassword = true,
            };

            _developerKey = new TextBox()
            {
                Label = "Developer key",
                Value = _currentSettings?.DeveloperKey ?? "",
                IsPassword = true,
            };

            // The filter offers OpenDental.exe first and then all files; the path picked here is
            // the executable that ShowRecord launches.
            _exePath = new FilePicker()
            {
                Label = "Path to Opendental (OpenDental.exe)",
                Filter = "OpenDental.exe|OpenDental.exe|All files (*.*)|*.*",
                InitialDirectory = Environment.SpecialFolder.ProgramFilesX86,
            };

            _username = new TextBox()
            {
                Label = "Username",
                Value = _currentSettings?.Username ?? "",
            };

            _password = new TextBox()
            {
                Label = "Password",
                Value = _currentSettings?.Password ?? "",
                IsPassword = true,
            };

            _enabledEntityNames = new OptionList(OpendentalAddin.SupportedRecordTypeNames)
            {
                Label = "Entities",
                ListType = OptionList.OptionListType.Grid,
                SelectedValues = _currentSettings?.EnabledRecordTypeNames ?? OpendentalAddin.SupportedRecordTypeNames
            };

            // Clearing first keeps the list free of duplicates if this method runs again.
            _controls.Clear();
            _controls.AddRange(new BaseControl[] {
                _customerApiKey,
                _developerKey,
                _exePath,
                _username,
                _password,
                _enabledEntityNames,
            });

        }

    }
}
