using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Vtiger
{
    // Settings page: the Vtiger address, the user and the user's access key, and the modules to use.
    public class VtigerConfig : CrmConfiguration
    {
        private readonly TextBox _url = new TextBox { Label = "URL" };
        private readonly TextBox _username = new TextBox { Label = "User name" };
        private readonly TextBox _accessKey = new TextBox { Label = "Access key", IsPassword = true };
        private readonly OptionList _modules = new OptionList(VtigerAddin.SupportedModules.Select(m => m.Name)) { Label = "Modules", ListType = OptionList.OptionListType.Grid };
        private VtigerSettings _settings;

        public VtigerConfig(VtigerAddin addin) : base(addin)
        {
        }

        public override BaseControl[] Controls => new BaseControl[] { _url, _username, _accessKey, _modules };

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            _settings = await VtigerSettings.LoadAsync(storage).ConfigureAwait(true);
            _url.Value = _settings.Url;
            _username.Value = _settings.Username;
            _accessKey.Value = _settings.AccessKey;
            _modules.SelectedValues = _settings.EnabledModuleNames.Cast<object>().ToArray();
        }

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _settings.Url = _url.Value?.Trim();
            _settings.Username = _username.Value?.Trim();
            _settings.AccessKey = _accessKey.Value?.Trim();
            _settings.EnabledModuleNames = _modules.SelectedValues.Cast<string>().ToArray();
            return _settings.SaveTo(storage);
        }
    }
}
