using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.SuiteCrm
{
    public class SuiteCrmConfig : CrmConfiguration
    {
        private readonly List<BaseControl> _controls = new List<BaseControl>();
        private readonly TextBox _url = new TextBox { Label = "SuiteCRM URL" };
        private readonly TextBox _clientId = new TextBox { Label = "Client ID" };
        private readonly TextBox _clientSecret = new TextBox { Label = "Client secret", IsPassword = true };
        private readonly OptionList _modules = new OptionList(SuiteCrmAddin.BuiltInModuleNames) { Label = "Modules", ListType = OptionList.OptionListType.Grid };
        private SuiteCrmSettings _currentSettings;

        public override BaseControl[] Controls => _controls.ToArray();

        public SuiteCrmConfig(SuiteCrmAddin addin) : base(addin)
        {
            _controls.AddRange(new BaseControl[] { _url, _clientId, _clientSecret, _modules });
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            _currentSettings = storage == null ? new SuiteCrmSettings() : await SuiteCrmSettings.LoadAsync(storage).ConfigureAwait(false);
            _url.Value = _currentSettings.Url;
            _clientId.Value = _currentSettings.ClientId;
            _clientSecret.Value = _currentSettings.ClientSecret;
            _modules.SelectedValues = _currentSettings.EnabledModuleIds.Select(SuiteCrmAddin.GetModuleName).ToArray();
        }

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.Url = _url.Value;
            _currentSettings.ClientId = _clientId.Value;
            _currentSettings.ClientSecret = _clientSecret.Value;
            _currentSettings.EnabledModuleIds = _modules.SelectedValues.Select(v => SuiteCrmAddin.GetModuleId((string)v)).ToArray();
            return _currentSettings.SaveTo(storage);
        }
    }
}
