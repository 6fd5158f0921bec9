/*
 * Builds the settings form for the Apex27 add-in, made of a subdomain field, an API key field and
 * a grid of entity types to enable. LoadConfig copies stored settings into the controls and
 * SaveConfig writes the control values back. SaveConfig uses the settings object that LoadConfig
 * creates, so LoadConfig has to run first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Apex27
{
    public class Apex27Config: CrmConfiguration
    {
        private readonly List<BaseControl> _controls = new List<BaseControl>();

        private TextBox _apiKey;
        private TextBox _subdomain;
        private OptionList _enabledEntityNames;

        private Apex27Settings _currentSettings;

        public override BaseControl[] Controls => _controls.ToArray();

        public Apex27Config(Apex27Addin addin) : base(addin)
        {
            CreateControls();
        }
        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.ApiKey = _apiKey.Value;
            _currentSettings.Subdomain = _subdomain.Value;
            // Selected values are cast to strings; any value that is not a string becomes null in
            // the array.
            _currentSettings.EnabledRecordTypeNames = _enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();
            return _currentSettings.SaveTo(storage);
        }
        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            _currentSettings = storage == null ? new Apex27Settings() : await Apex27Settings.LoadAsync(storage).ConfigureAwait(false);

            _apiKey.Value = _currentSettings.ApiKey;
            _subdomain.Value = _currentSettings.Subdomain;
            // When no entity list is stored, every supported type starts out selected.
            _enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ?? Apex27Addin.SupportedRecordTypeNames;
        }
        private void CreateControls()
        {
            _subdomain = new TextBox { Label = "Subdomain" };
            _apiKey = new TextBox { Label = "API key", IsPassword = true };
            _enabledEntityNames = new OptionList(Apex27Addin.SupportedRecordTypeNames) { Label = "Entities", ListType = OptionList.OptionListType.Grid };
            // This runs from the constructor before any settings are loaded, so _currentSettings
            // is still null and every supported type starts selected until LoadConfig replaces the
            // selection.
            _enabledEntityNames.SelectedValues = _currentSettings?.EnabledRecordTypeNames ?? Apex27Addin.SupportedRecordTypeNames;
            _controls.Clear();
            _controls.AddRange(new BaseControl[] { _subdomain, _apiKey, _enabledEntityNames});
        }        
    }
}
