/*
 * Builds the add-in's settings page, which has a single masked API key text box, and moves its
 * value between that box and the stored Pipedrive settings. LoadConfig must run before SaveConfig,
 * since saving writes into the settings object that loading creates.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Pipedrive
{
    public class PipedriveConfig : CrmConfiguration
    {
        private readonly List<BaseControl> _controls = new List<BaseControl>();
        private TextBox _apiKey;

        public PipedriveConfig(PipedriveAddin addin)
            : base(addin)
        {
            CreateControls();
        }

        /// <summary>
        /// Returns a new array each time, so callers cannot change the internal control list.
        /// </summary>
        public override BaseControl[] Controls => _controls.ToArray();

        private PipedriveSettings _currentSettings;

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // Only the API key is taken from the form; other settings keep the values loaded
            // earlier.
            _currentSettings.ApiKey = _apiKey.Value;
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                _currentSettings = new PipedriveSettings();
            }
            else
            {
                _currentSettings = await PipedriveSettings.LoadAsync(storage).ConfigureAwait(false);
            }
            _apiKey.Value = _currentSettings.ApiKey;
        }

        private void CreateControls()
        {
            _apiKey = new TextBox { Label = "API key", IsPassword = true };

            _controls.Clear();
            _controls.AddRange(new BaseControl[]
            {
                _apiKey,
            });
        }
    }
}
