/*
 * Presents the addin's configuration page: the constructor builds an App title text box followed
 * by the shared event-filter controls, LoadConfig reads a settings copy and fills them, and
 * SaveConfig copies control values back and writes that copy to storage.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.RenmeRo
{
    public class RenmeRoConfig : CrmConfiguration
    {
        #region ControlList

        private readonly List<BaseControl> _controls = new List<BaseControl>();
        private TextBox _AppTitle;
        #endregion ControlList

        private CrmAddin.Common.Events.EventsConfigHelper _eventsConfig;

        public RenmeRoConfig(RenmeRoAddin addin) : base(addin)
        {
            CreateControls();
        }


        public override BaseControl[] Controls => _controls.ToArray();

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // Requires a prior LoadConfig, the only place _currentSettings is assigned; this copy
            // is a separate instance from the running addin's Settings.
            _currentSettings.AppTitle = _AppTitle.Value;
            _eventsConfig.SaveSettings(_currentSettings);
            return _currentSettings.SaveTo(storage);
        }

        private RenmeRoSettings _currentSettings;

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                _currentSettings = new RenmeRoSettings();
            }
            else
            {
                _currentSettings = await RenmeRoSettings.LoadAsync(storage).ConfigureAwait(false);
            }

            _eventsConfig.LoadSettings(_currentSettings);
            _AppTitle.Value = _currentSettings.AppTitle;
        }

        private void CreateControls()
        {
            _eventsConfig = new CrmAddin.Common.Events.EventsConfigHelper();
             _AppTitle =  new TextBox() { Label = "App title" };

            // Clearing first keeps a rebuild from duplicating entries; App title comes before the
            // event controls.
            _controls.Clear();
            _controls.AddRange(new BaseControl[] { _AppTitle});
            _controls.AddRange(_eventsConfig.EventControls);
        }
    }
}
