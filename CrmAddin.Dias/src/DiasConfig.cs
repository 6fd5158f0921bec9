/*
 * Builds the settings page from two file pickers, for the CSV source and the executable, followed
 * by the shared event-filter controls. It also moves values between those controls and
 * DiasSettings. LoadConfig reads settings from storage, or uses defaults, into the controls.
 * SaveConfig copies the control values back and writes them to the same key. SaveConfig uses the
 * settings object that only LoadConfig assigns, so LoadConfig has to run first.
 */
using System;
using System.Collections.Generic;
using CrmAddin.Common.Events;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Dias
{
    public class DiasConfig : CrmConfiguration
    {
        public DiasConfig(DiasAddin addin) : base(addin)
        {
            CreateControls();
        }

        /// <summary>
        /// Filled once by CreateControls; Controls returns a new array copy on each read.
        /// </summary>
        private readonly List<BaseControl> _controls = new List<BaseControl>();

        private FilePicker _csvFilePath;
        private FilePicker _toeDiaPath;
        private EventsConfigHelper _eventsConfig;


        public override BaseControl[] Controls => _controls.ToArray();
        private DiasSettings _currentSettings;

        /// <summary>
        /// Copies the picker values and event filters onto the loaded settings, so unrelated fields
        /// such as LastCacheUtc and Version keep their loaded values. SaveTo throws
        /// ArgumentNullException for null storage.
        /// </summary>
        public override System.Threading.Tasks.Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.ToeDiaPath = _toeDiaPath.Value;
            _currentSettings.CsvFilePath = _csvFilePath.Value;

            _eventsConfig.SaveSettings(_currentSettings);

            return _currentSettings.SaveTo(storage);
        }

        public override async System.Threading.Tasks.Task LoadConfig(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                // Null storage gives plain property defaults rather than LoadAsync's
                // Ringing/External defaults.
                _currentSettings = new DiasSettings();
            }
            else
            {
                _currentSettings = await DiasSettings.LoadAsync(storage).ConfigureAwait(false);
            }

            _eventsConfig.LoadSettings(_currentSettings);

            _toeDiaPath.Value = _currentSettings.ToeDiaPath;
            _csvFilePath.Value = _currentSettings.CsvFilePath;
        }

        private void CreateControls()
        {
            _csvFilePath = new FilePicker 
            { 
                Label = "CSV file",
                Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*",
                InitialDirectory = Environment.SpecialFolder.MyDocuments
            };

            _toeDiaPath = new FilePicker
            {
                Label = "ToeDia path",
                Filter = "ToeDia (TOEDIA*.EXE)|TOEDIA*.EXE|All files (*.*)|*.*",
                InitialDirectory = Environment.SpecialFolder.MyDocuments
            };

            _eventsConfig = new EventsConfigHelper();

            // Clearing keeps the list from holding duplicate controls if CreateControls were
            // called again.
            _controls.Clear();
            _controls.AddRange(new BaseControl[] 
            { 
                _csvFilePath, 
                _toeDiaPath, 
            });
            _controls.AddRange(_eventsConfig.EventControls);
        }
    }
}
