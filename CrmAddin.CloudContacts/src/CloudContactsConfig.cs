/*
 * Provides a settings form with username, password and partner boxes and stores their values as
 * JSON under the add-in's ConfigurationKey, so CloudContactsAddin.Load reads exactly what
 * SaveConfig writes. LoadConfig fills the boxes back from that same JSON.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.CloudContacts
{
    public class CloudContactsConfig : CrmConfiguration
    {
        private readonly TextBox _partnerTextBox;
        private readonly TextBox _userNameTextBox;
        private readonly TextBox _passwordTextBox;

        public CloudContactsConfig(ICrmAddin addin) : base(addin)
        {
            _userNameTextBox = new TextBox { Label = "Username" };
            _passwordTextBox = new TextBox { Label = "Password", IsPassword = true };
            _partnerTextBox = new TextBox { Label = "Partner" };
            Controls = new BaseControl[]
            {
                _userNameTextBox,
                _passwordTextBox,
                _partnerTextBox
            };
        }

        public override BaseControl[] Controls { get; }

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // Only the three form fields are written, so a saved configuration has no access token
            // and keeps the default Mode.
            var cfg = new CloudContactsAddin.Configuration
            {
                Partner = _partnerTextBox.Value,
                Password = _passwordTextBox.Value,
                Username = _userNameTextBox.Value,
            };
            return storage.SetString(CloudContactsAddin.ConfigurationKey, JsonConvert.SerializeObject(cfg));
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            var s = await storage.GetString(CloudContactsAddin.ConfigurationKey);
            // With nothing stored, the boxes keep whatever values they already hold.
            if (string.IsNullOrEmpty(s))
                return;
            var cfg = JsonConvert.DeserializeObject<CloudContactsAddin.Configuration>(s);
            _partnerTextBox.Value = cfg.Partner;
            _userNameTextBox.Value = cfg.Username;
            _passwordTextBox.Value = cfg.Password;
        }
    }
}
