namespace CrmAddin.SurveyBooker
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using IXRIRIX.Common.CrmAddin;
    using IXRIRIX.Common.Storage;

    public class SurveyBookerConfig : CrmConfiguration
    {
        private readonly List<BaseControl> _controls = new List<BaseControl>();

        private TextBox _host;
        private TextBox _apiKey;
        private OptionButton _sandbox;

        private SurveyBookerSettings _currentSettings;

        public SurveyBookerConfig(SurveyBookerAddin addin) : base(addin)
        {
            this.CreateControls();
        }

        public override BaseControl[] Controls => this._controls.ToArray();

        /// <summary>
        /// LoadConfig must run first, because _currentSettings is only assigned there. SaveTo
        /// writes to the given storage, so this works even when the settings were created without
        /// one.
        /// </summary>
        public override async Task SaveConfig(IKeyValueStorage storage)
        {
            this._currentSettings.Host = this._host.Value;
            if (this._currentSettings.Host?.StartsWith("http://", System.StringComparison.OrdinalIgnoreCase) == true ||
                this._currentSettings.Host?.StartsWith("https://", System.StringComparison.OrdinalIgnoreCase) == true)
            {
                this._currentSettings.Host = this._currentSettings.Host.Substring(this._currentSettings.Host.IndexOf("://") + 3);
            }

            // Trailing slashes are removed, so "host/app/" becomes "host/app". Without this, pop
            // URLs would contain "//#". A null host stays null.
            this._currentSettings.Host = this._currentSettings.Host?.TrimEnd('/');
            this._currentSettings.ApiKey = this._apiKey.Value;
            this._currentSettings.Sandbox = this._sandbox.Selected;

            await this._currentSettings.SaveTo(storage).ConfigureAwait(false);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            if (storage is null)
            {
                this._currentSettings = new SurveyBookerSettings();
            }
            else
            {
                this._currentSettings = await SurveyBookerSettings.LoadAsync(storage).ConfigureAwait(false);
            }

            // Defaults leave Host and ApiKey null and the checkbox unchecked.
            this._apiKey.Value = this._currentSettings.ApiKey;
            this._sandbox.Selected = this._currentSettings.Sandbox;
            this._host.Value = this._currentSettings.Host;
        }

        private void CreateControls()
        {
            this._host = new TextBox { Label = "Host" };
            this._apiKey = new TextBox { Label = "API key", IsPassword = true };
            this._sandbox = new OptionButton { Label = "Use sandbox", Type = OptionButton.OptionButtonType.CheckBox };

            // Clearing first means the control list is rebuilt rather than doubled if this method
            // runs again.
            this._controls.Clear();
            this._controls.AddRange(new BaseControl[] { this._host, this._apiKey, this._sandbox });
        }
    }
}
