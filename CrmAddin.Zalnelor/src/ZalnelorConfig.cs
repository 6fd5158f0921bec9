using System.Collections.Generic;
using System.Threading.Tasks;
using CrmAddin.Common.Events;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Zalnelor
{
    /// <summary>
    /// Configuration for this CrmAddin when the user adds the addin to tDl.
    /// </summary>
    public class ZalnelorConfig : CrmConfiguration
    {
        private ZalnelorSettings _currentSettings;

        public override BaseControl[] Controls => _controls.ToArray();

        private EventsConfigHelper _eventConfigHelper = new EventsConfigHelper();

        /// <summary>
        /// Control values are copied into the settings before they are stored.
        /// </summary>
        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _eventConfigHelper.SaveSettings(_currentSettings, false);
            return _currentSettings.SaveTo(storage);
        }

        /// <summary>
        /// Without storage the defaults are used: inbound, external, ringing.
        /// </summary>
        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            _currentSettings = storage == null ? new ZalnelorSettings() : await ZalnelorSettings.LoadAsync(storage).ConfigureAwait(continueOnCapturedContext: false);

            // Pushes the loaded filter values into the shared controls so the configurer shows
            // them.
            _eventConfigHelper.LoadSettings(_currentSettings);
        }

        private readonly List<BaseControl> _controls = new List<BaseControl>();

        /// <summary>
        /// The constructor is called when the user adds the addin to tDl. The Addin for simplicity is passed on to the base class for internal tDl use. 
        /// </summary>
        /// <param name="addin">The current instance of the CrmAddin.</param>
        public ZalnelorConfig(ZalnelorAddin addin) : base(addin)
        {
            CreateControls();
        }

        /// <summary>
        /// Clearing first keeps the list from holding the helper's controls twice if this runs
        /// again.
        /// </summary>
        void CreateControls()
        {
            _controls.Clear();
            _controls.AddRange(_eventConfigHelper.EventControls);            
        }
    }
}
