/*
 * Builds the settings form for the Trengo add-in and moves values between that form and stored
 * settings. The constructor creates five controls: two masked text boxes for the API key and SIP
 * channel token, a tip, and text boxes for the extension and phone number. The extension and phone
 * boxes start with values taken from the host's owner contact. LoadConfig fills `_currentSettings`
 * and the form from storage, and SaveConfig writes the form back into that same object. LoadConfig
 * must therefore run before SaveConfig.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Trengo
{
    public class TrengoConfig : CrmConfiguration
    {
        /// <summary>
        /// Keeps the controls in display order; Controls hands out a new array copy on every read.
        /// </summary>
        private readonly List<BaseControl> _controls = new List<BaseControl>();

        private TextBox _apiKey;
        private TextBox _sipChannelToken;
        private Tip _sipTip;
        private TextBox _myExtn;
        private TextBox _myTel;
        /// <summary>
        /// Only LoadConfig assigns this, and SaveConfig dereferences it without a check.
        /// </summary>
        private TrengoSettings _currentSettings;
            
        public TrengoConfig(TrengoAddin addin) : base(addin)
        {
            CreateControls();
        }

        public override BaseControl[] Controls => _controls.ToArray();

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // The edited values go into the loaded instance, so its Version and Storage carry
            // through to the save.
            _currentSettings.ApiKey = _apiKey.Value;
            _currentSettings.SipChannelToken = _sipChannelToken.Value;
            _currentSettings.MyExtension = _myExtn.Value;
            _currentSettings.MyPhoneNumber = _myTel.Value;
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // A null storage gives default settings with empty strings, so the key fields show
            // blank.
            if (storage == null)
            {
                _currentSettings = new TrengoSettings();
            }
            else
            {
                _currentSettings = await TrengoSettings.LoadAsync(storage).ConfigureAwait(false);
            }
            // The API key and token are always overwritten, even with empty strings. Extension and
            // phone are only overwritten when the stored value is non-empty, so an empty stored
            // extension keeps the host's dial string shown in the box.
            _apiKey.Value = _currentSettings.ApiKey;
            _sipChannelToken.Value = _currentSettings.SipChannelToken;
            if (!string.IsNullOrEmpty(_currentSettings.MyExtension))
            {
                _myExtn.Value = _currentSettings.MyExtension;                
            }
            if (!string.IsNullOrEmpty(_currentSettings.MyPhoneNumber))
            {
                _myTel.Value = _currentSettings.MyPhoneNumber;
            }
        }

        private void CreateControls()
        {
            _apiKey = new TextBox()
            {
                Label = "API key",
                IsPassword = true
            };
            _sipChannelToken = new TextBox()
            {
                Label = "SIP channel token",
                IsPassword = true
            };
            _sipTip = new Tip()
            {
                Value = "(Leave blank to disable call events)"
            };
            // Each null-conditional step falls back to an empty string when the host or its owner
            // contact is missing.
            _myExtn = new TextBox
            {
                Label = "Extension number",
                Value = ((TrengoAddin)this.Addin).Host?.OwnerContactInt?.DialString ?? ""
            };
            _myTel = new TextBox
            {
                Label = "Phone number (in international format)",
                Value = ((TrengoAddin)this.Addin).Host?.OwnerContactExt?.E164 ?? ""
            };

            // Clearing first stops the list from holding duplicates if this runs again.
            _controls.Clear();
            _controls.AddRange(new BaseControl[]
            {
                _apiKey,
                _sipChannelToken,
                _sipTip,
                _myExtn,
                _myTel,
            });
        }        
    }
}
