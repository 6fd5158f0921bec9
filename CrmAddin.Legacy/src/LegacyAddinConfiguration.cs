/*
 * Configuration page for a legacy addin: a single "Configure..." button hands the current config
 * string to a dedicated Shim and keeps any non-empty string it returns. The string is read from
 * and written back to storage under the same "Config" key that LegacyAddin.Load reads, so a saved
 * change is what the next Load picks up.
 */
using System;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Legacy
{
    public class LegacyAddinConfiguration : CrmConfiguration, IDisposable
    {
        private BaseControl[] _controls;
        private Button _button;
        private string _config;
        private bool _disposed;
        private readonly Shim _shim;

        public override BaseControl[] Controls => _controls;

        public LegacyAddinConfiguration(LegacyAddin addin)
            : base(addin)
        {
            if (addin == null)
                throw new ArgumentNullException(nameof(addin));

            // A separate shim from the addin's own, disposed together with this object.
            _shim = new Shim(addin.TypeAssemblyLocation, addin.TypeTypeFullName, addin);

            CreateControls();
        }

        private void CreateControls()
        {
            _button = new Button { Label = "Configure..." };
            _button.Clicked += ConfigureButton_Clicked;

            _controls = new BaseControl[]
            {
                _button
            };
        }

        private void ConfigureButton_Clicked(object sender, EventArgs e)
        {
            string result = _shim.Configure(_config);
            // An empty or null result leaves the previous config untouched.
            if (!string.IsNullOrEmpty(result))
                _config = result;
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));

            string config = await storage.GetString("Config").ConfigureAwait(false);
            // Without LoadConfig first, the button passes null as the current config.
            _config = config;
        }

        public override async Task SaveConfig(IKeyValueStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));

            // Writes whatever is current, including null if nothing was loaded or configured.
            await storage.SetString("Config", _config).ConfigureAwait(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    _shim?.Dispose();
                }

                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
