/*
 * Configuration page whose controls all come from an EventsConfigHelper. LoadConfig reads the
 * settings (or defaults when storage is null) and hands them to the helper. SaveConfig copies the
 * helper's values back into those settings before writing them, so LoadConfig must run before
 * SaveConfig.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Storage;
using CrmAddin.Common.Events;

#pragma warning disable 1591

namespace CrmAddin.Beldaro
{
    public class BeldaroConfig : CrmConfiguration
    {
        /// <summary>
        /// Field initializers run before this body, so the helper already exists when
        /// CreateControls reads its controls.
        /// </summary>
        public BeldaroConfig(BeldaroAddin addin) : base(addin) { CreateControls(); }

        private EventsConfigHelper _eventConfigHelper = new EventsConfigHelper();
        readonly List<BaseControl> _controls = new List<BaseControl>();
        private BeldaroSettings _currentSettings;

        public override BaseControl[] Controls => _controls.ToArray();

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _eventConfigHelper.SaveSettings(this._currentSettings, false);
            // Writes to the storage passed in here, not to the one the settings were loaded from.
            return this._currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            this._currentSettings = storage == null
                ? new BeldaroSettings()
                : await BeldaroSettings.LoadAsync(storage).ConfigureAwait(false);

            _eventConfigHelper.LoadSettings(_currentSettings);
        }

        private void CreateControls()
        {
            _controls.Clear();
            _controls.AddRange(_eventConfigHelper.EventControls);
        }

    }
}
