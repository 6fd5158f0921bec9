/*
 * Provides the configuration screen, which has one Subdomain text box backed by
 * DigitaalKantoorSettings. LoadConfig creates or reads the settings object and fills the box from
 * it. SaveConfig copies the box value back into that same object and writes it to the given
 * storage, so LoadConfig must run first, and fields other than Subdomain, such as Version, are
 * saved as they were loaded.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.DigitaalKantoor
{
    /// <summary>
    /// Digitaal Kantoor config class.
    /// </summary>
    public class DigitaalKantoorConfig : CrmConfiguration
    {
        /// <summary>
        /// Controls returns a copy of this list, so callers cannot change it.
        /// </summary>
        private readonly List<BaseControl> _controls = new List<BaseControl>();

        private TextBox _subdomain;

        /// <summary>
        /// Null until LoadConfig runs; SaveConfig relies on it being set.
        /// </summary>
        private DigitaalKantoorSettings _currentSettings;

        /// <inheritdoc />
        public DigitaalKantoorConfig(DigitaalKantoorAddin addin)
            : base(addin)
        {
            CreateControls();
        }

        /// <inheritdoc />
        public override BaseControl[] Controls => _controls.ToArray();

        /// <inheritdoc />
        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // Only Subdomain is taken from the form; every other setting is written back
            // unchanged.
            _currentSettings.Subdomain = _subdomain.Value;
            return _currentSettings.SaveTo(storage);
        }

        /// <inheritdoc />
        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // Null storage gives default settings, which leaves the subdomain box empty.
            if (storage == null)
            {
                _currentSettings = new DigitaalKantoorSettings();
            }
            else
            {
                _currentSettings = await DigitaalKantoorSettings.LoadAsync(storage).ConfigureAwait(false);
            }

            _subdomain.Value = _currentSettings.Subdomain;
        }

        private void CreateControls()
        {
            _subdomain = new TextBox
            {
                Label = "Subdomain",
            };
            // Clearing first means a repeated call replaces the controls instead of adding them
            // twice.
            _controls.Clear();
            _controls.AddRange(new BaseControl[]
            {
                _subdomain,
            });
        }
    }
}
