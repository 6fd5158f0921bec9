/*
 * Provides the add-in's configuration form, which has an access token box and a grid of record
 * type names. The constructor builds the controls, LoadConfig fills them from stored settings or
 * from defaults, and SaveConfig copies them back into the settings object that LoadConfig created.
 * LoadConfig must therefore run before SaveConfig.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Zendesk.Sell
{
    public class ZendeskSellConfig : CrmConfiguration
    {
        private readonly List<BaseControl> _controls = new List<BaseControl>();

        private TextBox _accessToken;
        private OptionList _enabledEntityNames;
        private ZendeskSellSettings _currentSettings;

        public ZendeskSellConfig(ZendeskSellAddin addin) : base(addin)
        {
            CreateControls();
        }

        public override BaseControl[] Controls => _controls.ToArray();

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.AccessToken = _accessToken.Value;
            // Each selected value is cast with "as string", so any value that is not a string is
            // stored as a null entry.
            _currentSettings.EnabledRecordTypeNames = _enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();

            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                _currentSettings = new ZendeskSellSettings();
            }
            else
            {
                _currentSettings = await ZendeskSellSettings.LoadAsync(storage).ConfigureAwait(false);
            }

            _accessToken.Value = _currentSettings.AccessToken;

            // When the stored settings hold no list, every supported record type is preselected.
            _enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames
                ?? ZendeskSellAddin.SupportedRecordTypeNames;
        }

        private void CreateControls()
        {
            _accessToken = new TextBox
            {
                Label = "Access token",
                IsPassword = true
            };

            // _currentSettings is still null while the constructor runs, so the initial selection
            // is always the full supported list until LoadConfig replaces it.
            _enabledEntityNames = new OptionList(ZendeskSellAddin.SupportedRecordTypeNames)
            {
                Label = "Entities",
                ListType = OptionList.OptionListType.Grid,

                SelectedValues = _currentSettings?.EnabledRecordTypeNames
                    ?? ZendeskSellAddin.SupportedRecordTypeNames
            };

            // Clearing first means the list holds only these two controls, even if CreateControls
            // runs again.
            _controls.Clear();

            _controls.AddRange(new BaseControl[] {
                    _accessToken,
                    _enabledEntityNames
                });
        }
    }
}
