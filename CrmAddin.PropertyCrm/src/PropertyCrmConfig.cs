/*
 * Edits the addin's connection settings through three text boxes: web URL, API URL and the firm
 * id, shown masked under the label "Code". LoadConfig must run before SaveConfig, because it
 * creates the settings object that saving writes into.
 */
#nullable enable
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.PropertyCrm
{
  public class PropertyCrmConfig : CrmConfiguration
  {
    private readonly List<BaseControl> _controls = new();

    private TextBox? _url;
    private TextBox? _apiUrl;
    private TextBox? firmId;
    private PropertyCrmSettings? _currentSettings;

    public PropertyCrmConfig(PropertyCrmAddin addin) : base(addin) => CreateControls();

    public override BaseControl[] Controls => _controls.ToArray();

    public override Task SaveConfig(IKeyValueStorage storage)
    {
      _currentSettings!.FirmId = firmId!.Value;
      _currentSettings!.Url = _url!.Value;
      _currentSettings.ApiUrl = _apiUrl!.Value;
      // The loaded object is reused, so its Token and Version are saved along with the edited
      // fields.
      return _currentSettings!.SaveTo(storage);
    }

    public override async Task LoadConfig(IKeyValueStorage? storage)
    {
      if (storage == null)
      {
        // Without storage the boxes start from a fresh default object.
        _currentSettings = new PropertyCrmSettings();
      }
      else
      {
        _currentSettings = await PropertyCrmSettings.LoadAsync(storage).ConfigureAwait(false);
      }

      firmId!.Value = _currentSettings.FirmId!;
      _url!.Value = _currentSettings.Url!;
      _apiUrl!.Value = _currentSettings.ApiUrl!;
    }

    private void CreateControls()
    {
      _url = new TextBox { Label = "URL" };
      _apiUrl = new TextBox { Label = "API URL" };
      firmId = new TextBox { Label = "Code", IsPassword = true, };

      _controls.Clear();
      _controls.AddRange(new BaseControl[] { _url, _apiUrl, firmId });
    }
  }
}
