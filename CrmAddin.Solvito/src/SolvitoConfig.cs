/*
 * Builds the settings page: a file picker for the launched program followed by the shared event
 * filter controls. LoadConfig must run before SaveConfig, because it creates the settings object
 * that saving updates. With no storage, the page shows default settings.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CrmAddin.Common.Events;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;
using static System.Environment;

namespace CrmAddin.Solvito
{
    public class SolvitoConfig : CrmConfiguration
    {
        private readonly List<BaseControl> _controls = new List<BaseControl>();

        public SolvitoConfig(SolvitoAddin addin) : base(addin) { CreateControls(); }

        /// <summary>
        /// Returns a new array on each call, so callers cannot change the stored control list.
        /// </summary>
        public override BaseControl[] Controls => _controls.ToArray();

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.ExePath = _exePath.Value;

            _eventsConfig.SaveSettings(_currentSettings, false);

            // Throws ArgumentNullException when storage is null, because SaveTo refuses a null
            // target.
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            _currentSettings = storage == null ? new SolvitoSettings() : await SolvitoSettings.LoadAsync(storage).ConfigureAwait(false);

            _eventsConfig.LoadSettings(_currentSettings);

            _exePath.Value = _currentSettings.ExePath;
        }

        private FilePicker _exePath;
        private EventsConfigHelper _eventsConfig;
        private SolvitoSettings _currentSettings;

        private void CreateControls()
        {
            _eventsConfig = new EventsConfigHelper();
            _exePath =
                new FilePicker
                    {
                        Label = "Path to event reporter (SOLVITO_TEL.exe)",
                        Filter = "SOLVITO_TEL.exe|SOLVITO_TEL.exe|All files (*.*)|*.*",
                        InitialDirectory = SpecialFolder.ProgramFilesX86
                    };

            // The order here is the display order: the picker comes before the event controls.
            _controls.Clear();
            _controls.AddRange(new BaseControl[] {_exePath});
            _controls.AddRange(_eventsConfig.EventControls);
        }
    }
}
