/*
 * Provides the configuration screen, with a masked API key box and a grid of entity names, and
 * copies values between those controls and HousecallProSettings. LoadConfig reads settings from
 * storage, or uses defaults when storage is null, and fills the controls. SaveConfig writes the
 * control values into that same settings object and persists it, so it relies on LoadConfig having
 * run first. Entity selection falls back to all supported record types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.HousecallPro;

public class HousecallProConfig : CrmConfiguration
{
    private TextBox _apiKey;
    private OptionList _enabledEntityNames;
    private HousecallProSettings _currentSettings;

    private readonly List<BaseControl> _controls = new List<BaseControl>();

    public override BaseControl[] Controls => _controls.ToArray();

    public HousecallProConfig(HousecallProAddin addin) : base(addin)
    {
        CreateControls();
    }

    public override Task SaveConfig(IKeyValueStorage storage)
    {
        _currentSettings.ApiKey = _apiKey.Value;
        // Any selected value that is not a string becomes null in the saved names.
        _currentSettings.EnabledRecordTypeNames = _enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();

        return _currentSettings.SaveTo(storage);
    }

    public override async Task LoadConfig(IKeyValueStorage storage)
    {
        _currentSettings = storage != null ? await HousecallProSettings.LoadAsync(storage).ConfigureAwait(false) : new HousecallProSettings();

        _apiKey.Value = _currentSettings.ApiKey;
        // Settings that have no stored names show every supported type as selected.
        _enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ?? HousecallProAddin.SupportedRecordTypeNames;
    }

    private void CreateControls()
    {
        _apiKey = new TextBox { Label = "API key", IsPassword = true };
        // At construction _currentSettings is still null, so initially all supported types are
        // selected until LoadConfig runs.
        _enabledEntityNames = new OptionList(HousecallProAddin.SupportedRecordTypeNames) { Label = "Entities", ListType = OptionList.OptionListType.Grid, SelectedValues = _currentSettings?.EnabledRecordTypeNames ?? HousecallProAddin.SupportedRecordTypeNames };

        // Clearing first keeps the list limited to the two current controls if CreateControls is
        // called again.
        _controls.Clear();
        _controls.AddRange(new BaseControl[] { _apiKey, _enabledEntityNames });
    }
}
