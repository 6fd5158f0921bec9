/*
 * Provides the configuration UI for the add-in: an API-key field, a bundle-alias field and a grid
 * for choosing which record types are enabled. LoadConfig fills these controls from stored
 * settings, or from defaults without storage. SaveConfig copies the control values back into those
 * same settings and writes them. LoadConfig must run before SaveConfig, because SaveConfig writes
 * into the settings object that LoadConfig creates.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Freshsales
{
    /// <inheritdoc />
    public class FreshsalesConfig : CrmConfiguration
    {
        private TextBox _apiKey;
        private TextBox _bundleAlias;
        private OptionList _enabledEntityNames;
        /// <summary>
        /// Holds the settings object created by LoadConfig, which SaveConfig later updates and
        /// saves.
        /// </summary>
        private FreshsalesSettings _currentSettings;
        private readonly List<BaseControl> _controls = new List<BaseControl>();

        /// <inheritdoc />
        public override BaseControl[] Controls => _controls.ToArray();

        /// <inheritdoc />
        public FreshsalesConfig(FreshsalesAddin addin):base(addin)   
        {
            CreateControls();
        }

        /// <inheritdoc />
        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.ApiKey = _apiKey.Value;
            _currentSettings.BundleAlias = _bundleAlias.Value;
            // Selected values that are not strings become null entries.
            _currentSettings.EnabledRecordTypeNames = _enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();
            return _currentSettings.SaveTo(storage);
        }

        /// <inheritdoc />
        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            _currentSettings = storage == null
                ? new FreshsalesSettings()
                : await FreshsalesSettings.LoadAsync(storage).ConfigureAwait(false);
            _apiKey.Value = _currentSettings.ApiKey;
            _bundleAlias.Value = _currentSettings.BundleAlias;
            // When the stored settings have no enabled list, all supported types are preselected.
            _enabledEntityNames.SelectedValues =
                _currentSettings.EnabledRecordTypeNames ?? FreshsalesAddin.SupportedRecordTypeNames;
        }

        private void CreateControls()
        {
            _apiKey = new TextBox {Label = "API key", IsPassword = true};
            _bundleAlias = new TextBox {Label = "Bundle alias"};
            _enabledEntityNames = new OptionList(FreshsalesAddin.SupportedRecordTypeNames)
            {
                Label = "Entities",
                ListType = OptionList.OptionListType.Grid
            };
            // This runs from the constructor, before LoadConfig, so _currentSettings is still null
            // and all supported types start out selected.
            _enabledEntityNames.SelectedValues = _currentSettings?.EnabledRecordTypeNames ?? FreshsalesAddin.SupportedRecordTypeNames;
            _controls.Clear();
            _controls.AddRange(new BaseControl[] { _apiKey, _bundleAlias, _enabledEntityNames });
        }
    }
}
