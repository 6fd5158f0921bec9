/*
 * Backs the add-in's settings page with three text boxes for account name, API URL and API key.
 * LoadConfig must run before SaveConfig, because it creates the settings object that SaveConfig
 * fills from the boxes and writes out.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.ActiveCampaign
{
  public class ActiveCampaignConfig : CrmConfiguration
  {
    private readonly List<BaseControl> _controls = new List<BaseControl>();

    public override BaseControl[] Controls => _controls.ToArray();

    private TextBox _accountName;
    private TextBox _apiUrl;
    private TextBox _apiKey;

    private ActiveCampaignSettings _currentSettings;

    public ActiveCampaignConfig(ActiveCampaignAddin addin) : base(addin)
    {
      CreateControls();
    }


    public override Task SaveConfig(IKeyValueStorage storage)
    {
      _currentSettings.AccountName = _accountName.Value;
      _currentSettings.ApiUrl = _apiUrl.Value;
      _currentSettings.ApiKey = _apiKey.Value;

      // The whole settings object is written, so the cache timestamps and version read in
      // LoadConfig are kept beside the edited fields.
      return _currentSettings.SaveTo(storage);

    }


    public override async Task LoadConfig(IKeyValueStorage storage)
    {
      if (storage == null)
      {
        _currentSettings = new ActiveCampaignSettings();
      }
      else
      {
        _currentSettings = await ActiveCampaignSettings.LoadAsync(storage).ConfigureAwait(false);
      }
      _accountName.Value = _currentSettings.AccountName;
      _apiUrl.Value = _currentSettings.ApiUrl;
      _apiKey.Value = _currentSettings.ApiKey;
    }

    private void CreateControls()
    {
      _accountName = new TextBox { Label = @"Account name" };
      _apiUrl = new TextBox { Label = @"API URL" };
      _apiKey = new TextBox { Label = @"API key", IsPassword = true };
      // Clearing first keeps the list at exactly these three controls.
      _controls.Clear();
      _controls.AddRange(new BaseControl[] { _accountName, _apiUrl, _apiKey });
    }
  }
}
