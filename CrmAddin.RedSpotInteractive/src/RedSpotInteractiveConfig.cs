/*
 * Builds the add-in's settings form: an endpoint combo box with three preset URLs and two text
 * boxes for the client id and API token. LoadConfig reads stored settings and copies them into the
 * controls. SaveConfig copies the control values back into those same settings and writes them to
 * the given storage.
 */
using System;
using IXRIRIX.Common.Collections;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;
using IXRIRIX.Domain.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.Configuration;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using System.Linq;

namespace CrmAddin.RedSpotInteractive;

public class RedSpotInteractiveConfig : CrmConfiguration
{
    private readonly List<BaseControl> _controls = new List<BaseControl>();
    private OptionList _apiUrl;
    private TextBox _ClientId;
    private TextBox _apiToken;
    private RedSpotInteractiveSettings _currentSettings;

    public RedSpotInteractiveConfig(RedSpotInteractiveAddin addin)
        : base(addin)
    {
        // Controls are built before any settings exist, so the text boxes start empty until
        // LoadConfig fills them.
        CreateControls();
    }

    public override BaseControl[] Controls => _controls.ToArray();

    public override Task SaveConfig(IKeyValueStorage storage)
    {
        // Requires LoadConfig to have run, since _currentSettings is only assigned there; the
        // combo box value is cast to string.
        _currentSettings.ApiUrl = (string)_apiUrl.Value;
        _currentSettings.ClientId = _ClientId.Value;
        _currentSettings.ApiToken = _apiToken.Value;

        return _currentSettings.SaveTo(storage);
    }

    public override async Task LoadConfig(IKeyValueStorage storage)
    {
        if (storage == null)
        {
            _currentSettings = new RedSpotInteractiveSettings();
        }
        else
        {
            _currentSettings = await RedSpotInteractiveSettings.LoadAsync(storage).ConfigureAwait(false);
        }

        // An empty stored URL leaves the combo box on its current value.
        if (!string.IsNullOrEmpty(_currentSettings.ApiUrl))
            _apiUrl.Value = _currentSettings.ApiUrl;
        _ClientId.Value = _currentSettings.ClientId;
        _apiToken.Value = _currentSettings.ApiToken;
    }

    private void CreateControls()
    {
        _apiUrl = new OptionList(Enumerable.Empty<string>())
        {
            Label = "API endpoint",
            ListType = OptionList.OptionListType.ComboBox
        };

        // Each item pairs the URL value with a display label; the boolean flag is set only on the
        // Production item.
        _apiUrl.Items.Add(new OptionList.ListItem("https://portal-qa.redspotinteractive.com/api/mongado/call", "QA", false, _apiUrl));
        _apiUrl.Items.Add(new OptionList.ListItem("https://portal-staging.redspotinteractive.com/api/mongado/call", "Staging", false, _apiUrl));
        _apiUrl.Items.Add(new OptionList.ListItem("https://portal.redspotinteractive.com/api/mongado/call", "Production", true, _apiUrl));

        _ClientId = new TextBox
        {
            Label = "RSI client id",
            Value = _currentSettings?.ClientId ?? "",
        };

        _apiToken = new TextBox
        {
            Label = "API token",
            Value = _currentSettings?.ApiToken ?? "",
            IsPassword = true
        };

        // Clearing first keeps the list at exactly these three controls if CreateControls runs
        // again.
        _controls.Clear();
        _controls.AddRange(new BaseControl[]
            {_apiUrl, _ClientId, _apiToken});
    }
}
