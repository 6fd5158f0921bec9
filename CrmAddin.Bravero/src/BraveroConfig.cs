/*
 * Provides the add-in's settings page: three text boxes for username, password and tenant,
 * followed by the event-filter controls from EventsConfigHelper. LoadConfig fills the controls
 * from stored settings and keeps that settings object. SaveConfig writes the control values back
 * into that object and stores it, so LoadConfig has to run before SaveConfig.
 */
using CrmAddin.Common.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Bravero
{
    public class BraveroConfig : CrmConfiguration
    {
        private EventsConfigHelper _eventConfigHelper = new EventsConfigHelper();

        private readonly List<BaseControl> _controls = new List<BaseControl>();

        private TextBox _username;
        private TextBox _password;
        private TextBox _tenant;

        private BraveroSettings _currentSettings;

        public override BaseControl[] Controls => this._controls.ToArray();

        public BraveroConfig(BraveroAddin addin) : base(addin)
        {
            // _currentSettings is still null here, so every text box starts empty until LoadConfig
            // fills it.
            this.CreateControls();
        }

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // The event helper writes its values into the settings first, then the text boxes do.
            // The whole object is then written to the given storage, which throws
            // ArgumentNullException when storage is null.
            _eventConfigHelper.SaveSettings(_currentSettings, false);
            _currentSettings.Username = this._username.Value;
            _currentSettings.Password = this._password.Value;
            _currentSettings.Tenant = this._tenant.Value;
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                this._currentSettings = new BraveroSettings();
            }
            else
            {
                this._currentSettings = await BraveroSettings.LoadAsync(storage).ConfigureAwait(false);
            }

            // Null stored values show as empty text.
            this._username.Value = this._currentSettings.Username ?? "";
            this._password.Value = this._currentSettings.Password ?? "";
            this._tenant.Value = this._currentSettings.Tenant ?? "";
            _eventConfigHelper.LoadSettings(_currentSettings);
        }

        private void CreateControls()
        {
            this._username = new TextBox
            {
                Label = "Username",
                Value = this._currentSettings?.Username ?? ""
            };

            this._password = new TextBox
            {
                Label = "Password",
                Value = this._currentSettings?.Password ?? "",
                IsPassword= true
            };

            this._tenant = new TextBox
            {
                Label = "Tenant",
                Value = this._currentSettings?.Tenant ?? ""
            };

            this._controls.Clear();
            this._controls.AddRange(new BaseControl[]
            {
                this._username,
                this._password,
                this._tenant
            });
            // Controls returns the event controls after the three text boxes.
            this._controls.AddRange(_eventConfigHelper.EventControls);

        }
    }
}
