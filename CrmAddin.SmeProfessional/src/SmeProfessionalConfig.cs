/*
 * Builds the add-in's settings form, an API key text box and a grid of record type names, and
 * copies values between the form and stored settings. LoadConfig must run before SaveConfig,
 * because SaveConfig writes into the settings object that LoadConfig creates.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.SmeProfessional
{
    public class SmeProfessionalConfig : CrmConfiguration
    {
        private readonly List<BaseControl> _controls = new List<BaseControl>();

        private TextBox _ApiKey;

        private OptionList _enabledEntityNames;

        private SmeProfessionalSettings _currentSettings;

        public SmeProfessionalConfig(SmeProfessionalAddin addin) : base(addin)
        {
            // Runs before any settings are loaded, so _currentSettings is null here. The controls
            // therefore start with an empty key and every type selected until LoadConfig fills
            // them.
            CreateControls();
        }

        public override BaseControl[] Controls => _controls.ToArray();

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.ApiKey            = _ApiKey.Value;            
            // Values are cast with as, so a selected value that isn't a string is stored as null.
            _currentSettings.EnabledRecordTypeNames = _enabledEntityNames.SelectedValues.Select(v=> v as string).ToArray();

            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            _currentSettings = storage == null ? new SmeProfessionalSettings() : await SmeProfessionalSettings.LoadAsync(storage).ConfigureAwait(false);

            _ApiKey.Value       = _currentSettings.ApiKey ?? "";
            // Stored settings without a type list show every supported type as selected.
            _enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ?? SmeProfessionalAddin.SupportedRecordTypeNames;
        }

        private void CreateControls()
        {
            var addin = (SmeProfessionalAddin)Addin;

            _ApiKey = new TextBox()
            {
                Label = "Api Key",
                Value = _currentSettings?.ApiKey ?? ""
            };

            _enabledEntityNames = new OptionList(SmeProfessionalAddin.SupportedRecordTypeNames)
            {
                Label = "Entities",
                ListType = OptionList.OptionListType.Grid,
                SelectedValues = _currentSettings?.EnabledRecordTypeNames ?? SmeProfessionalAddin.SupportedRecordTypeNames
            };

            _controls.Clear();
            _controls.AddRange(new BaseControl[] { _ApiKey, _enabledEntityNames });
        }
    }
}
