/*
 * Backs the addin's configuration page, whose controls all come from one EventsConfigHelper.
 * LoadConfig reads settings from storage, or uses defaults when there is no storage, and pushes
 * them into those controls. SaveConfig copies the control values back into that same settings
 * object and writes it to the given storage. LoadConfig must run before SaveConfig, because
 * _currentSettings is null until then.
 */
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;
using IXRIRIX.Common.Logging;
using System.Collections.Generic;
using System.Threading.Tasks;
using CrmAddin.Common.Events;

namespace CrmAddin.PowerWeiss
{
    public class PowerWeissConfig : CrmConfiguration
    {
        private readonly List<BaseControl> _controls = new List<BaseControl>();
        private EventsConfigHelper _eventsConfig;

        private PowerWeissSettings _currentSettings;

        public PowerWeissConfig(PowerWeissAddin addin)
            : base(addin)
        {
            CreateControls();
        }

        public override BaseControl[] Controls
        {
            // Returns a new array on each call, so callers cannot change the internal list.
            get { return _controls.ToArray(); }
        }

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // Control values must be copied into the settings before serializing; otherwise the
            // stored JSON would hold the values from LoadConfig.
            _eventsConfig.SaveSettings(_currentSettings, false);
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            _currentSettings = storage == null
                       ? new PowerWeissSettings()
                       : await PowerWeissSettings.LoadAsync(storage)
                                                 .ConfigureAwait(false);

            _eventsConfig.LoadSettings(_currentSettings);
        }

        private void CreateControls()
        {
            _eventsConfig = new EventsConfigHelper();

            _controls.Clear();
            _controls.AddRange(_eventsConfig.EventControls);
        }
    }
}
