/*
 * Configuration page for the add-in. The constructor builds three controls, LoadConfig fills them
 * from the stored settings, and SaveConfig writes their values back onto those same settings and
 * stores them. LoadConfig must run before SaveConfig, since _currentSettings is only set there.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;
#pragma warning disable 1591

namespace CrmAddin.Kustomer
{
    public class KustomerConfig : CrmConfiguration
    {
        /// <summary>
        /// Returns a new array on each read, so callers cannot change the internal list.
        /// </summary>
        public override BaseControl[] Controls => _controls.ToArray();


        private readonly List<BaseControl> _controls = new List<BaseControl>();
        private TextBox _subdomain;
        private TextBox _apiKey;
        private OptionButton _useProd2;
        
        /// <summary>
        /// Settings as last loaded; SaveConfig updates this object, so fields without a control,
        /// such as Version and LastCacheUtc, keep their stored values.
        /// </summary>
        private KustomerSettings _currentSettings;


        public KustomerConfig(KustomerAddin addin) : base(addin)
        {
            CreateControls();
        }

        
        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.Subdomain = _subdomain.Value;
            _currentSettings.ApiKey = _apiKey.Value;
            _currentSettings.UseProd2 = _useProd2.Selected;

            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // Without storage, the controls show default settings.
            if (storage == null)
            {
                _currentSettings = new KustomerSettings();
            }
            else
            {
                _currentSettings = await KustomerSettings.LoadAsync(storage).ConfigureAwait(false);
            }

            _subdomain.Value = _currentSettings.Subdomain;
            _apiKey.Value = _currentSettings.ApiKey;
            _useProd2.Selected = _currentSettings.UseProd2;
        }

        //<summary>
        // Create the gui controls.
        //</summary>
        private void CreateControls()
        {
            _subdomain = new TextBox {Label = "Subdomain"};
            _apiKey = new TextBox {Label = "API key", IsPassword = true};
            // Selecting this sets UseProd2, which makes InitializeClient use the prod2 API base
            // address.
            _useProd2 = new OptionButton {Label = "EU data centre"};
             
            _controls.Clear();
            _controls.AddRange(new BaseControl[]
            {
                _subdomain,
                _apiKey,
                _useProd2
            });
        }
    }
}
