/*
 * Builds the configuration page's three controls and moves settings between them and storage.
 * LoadConfig reads stored settings, or defaults without storage, and fills the controls;
 * SaveConfig copies the control values back onto that same settings object and writes it, so it
 * needs LoadConfig to have run first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Weclapp
{
    public class WeclappConfig : CrmConfiguration
    {
        internal const string ValuePartyContactLabelSingular = "Contact";
        internal const string ValuePartyContactLabelPlural = "Contacts";

        private readonly List<BaseControl> _controls = new List<BaseControl>();

        private TextBox _tenant;
        private TextBox _apiToken;
        private OptionList _enabledEntityNames;
        private WeclappSettings _currentSettings;

        /// <summary>
        /// Controls are built before any settings are loaded, so the entity list first selects
        /// every supported type.
        /// </summary>
        public WeclappConfig(WeclappAddin addin) : base(addin)
        {
            CreateControls();
        }

        /// <summary>
        /// Returns a fresh copy, so callers cannot change the page's own list.
        /// </summary>
        public override BaseControl[] Controls => _controls.ToArray();

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // Apply new configuration to existing ones.
            _currentSettings.Tenant = _tenant.Value;
            _currentSettings.ApiToken = _apiToken.Value;
            // Selected values that are not strings become null entries.
            _currentSettings.EnabledRecordTypeNames = _enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();

            // Save configuration to storage.
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // Load configuration from storage.
            _currentSettings = storage != null
                ? await WeclappSettings.LoadAsync(storage).ConfigureAwait(false)
                : new WeclappSettings();

            // Populate controls.
            _tenant.Value = _currentSettings.Tenant;
            _apiToken.Value = _currentSettings.ApiToken;
            // Stored settings without enabled names fall back to every supported type.
            _enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ?? WeclappAddin.SupportedRecordTypeNames;
        }

        /// <summary>
        /// Clearing first keeps the list at exactly these three controls if it is rebuilt.
        /// </summary>
        private void CreateControls()
        {
            _tenant = new TextBox { Label = "Tenant" };
            _apiToken = new TextBox { Label = "API Token", IsPassword = true };
            _enabledEntityNames = new OptionList(WeclappAddin.SupportedRecordTypeNames)
            {
                Label = "Entities",
                ListType = OptionList.OptionListType.Grid,
                SelectedValues = _currentSettings?.EnabledRecordTypeNames ?? WeclappAddin.SupportedRecordTypeNames
            };

            // Add controls to list.
            _controls.Clear();
            _controls.AddRange(new BaseControl[]
            {
                _tenant,
                _apiToken,
                _enabledEntityNames,
            });
        }
    }
}
