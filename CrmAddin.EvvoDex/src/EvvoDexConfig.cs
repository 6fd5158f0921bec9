/*
 * Provides the configuration UI: a server URL text box followed by the event filter controls,
 * built once in the constructor. LoadConfig reads stored settings, or defaults when storage is
 * null, into those controls. SaveConfig copies the control values back into that same settings
 * object and writes it. LoadConfig must therefore run first, because only it assigns
 * _currentSettings.
 */
using CrmAddin.Common.Events;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.EvvoDex
{
    public class EvvoDexConfig : CrmConfiguration
    {
        private readonly List<BaseControl> _controls = new List<BaseControl>();
        private TextBox _ServerUrl;
        private EventsConfigHelper _eventsConfig;

        private EvvoDexSettings _currentSettings;

        /// <summary>
        /// Returns a new array on each access, so callers cannot change the internal list.
        /// </summary>
        public override BaseControl[] Controls => _controls.ToArray();

        public EvvoDexConfig(EvvoDexAddin addin) : base(addin)
        {
            CreateControls();
        }

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.ServerUrl = _ServerUrl.Value;
            _eventsConfig.SaveSettings(_currentSettings, false);

            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                _currentSettings = new EvvoDexSettings();
            }
            else
            {
                _currentSettings = await EvvoDexSettings.LoadAsync(storage).ConfigureAwait(false);
            }

            _eventsConfig.LoadSettings(_currentSettings);

            _ServerUrl.Value = _currentSettings.ServerUrl;
        }

        private void CreateControls()
        {
            EvvoDexAddin addin = (EvvoDexAddin)Addin;

            _eventsConfig = new EventsConfigHelper();

            _ServerUrl = new TextBox { Label = "Server URL" };

            _controls.Clear();

            _controls.AddRange(new BaseControl[] { _ServerUrl });
            // The server URL control always comes first, followed by the event filter controls in
            // the helper's order.
            _controls.AddRange(_eventsConfig.EventControls);
        }
    }
}
