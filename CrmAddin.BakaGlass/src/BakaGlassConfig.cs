/*
 * Configuration form with a single Subdomain text box. The constructor builds the control before
 * any settings are loaded, so the box starts empty. LoadConfig reads the stored settings and fills
 * the box, and SaveConfig writes the box value back. LoadConfig must run before SaveConfig, since
 * _currentSettings is null until then.
 */
using System;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.BakaGlass
{
    /// <summary>
    /// Form for configuring the Baka Glass addin
    /// </summary>
    public class BakaGlassConfig : CrmConfiguration
    {
        private readonly System.Collections.Generic.List<BaseControl> _controls = new System.Collections.Generic.List<BaseControl>();

        private TextBox _subdomain;

        private BakaGlassSettings _currentSettings;

        public override BaseControl[] Controls => _controls.ToArray();

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.Subdomain = _subdomain.Value;
            // SaveTo throws ArgumentNullException when storage is null.
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // Null storage yields default settings, so the box shows an empty subdomain.
            _currentSettings = storage != null
                    ? await BakaGlassSettings.LoadAsync(storage).ConfigureAwait(false)
                    : new BakaGlassSettings();

            _subdomain.Value = _currentSettings.Subdomain;
        }

        private void CreateControls()
        {            
            _subdomain = new TextBox { Label = "Subdomain", Value = _currentSettings?.Subdomain ?? "" };

            _controls.Clear();
            _controls.AddRange(new BaseControl[] { _subdomain });
        }

        #region Constructors
        public BakaGlassConfig(BakaGlassAddin addin)
            : base(addin)
        {
            CreateControls();
        }
        #endregion
    }
}
