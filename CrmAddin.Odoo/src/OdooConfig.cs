/*
 * Shows the Odoo connection settings as editor controls and moves values between those controls
 * and the OdooSettings object held in _currentSettings. LoadConfig creates or loads that object
 * and fills the controls, so it must run before SaveConfig, which writes the control values back
 * into the same object and stores it. The Validate button logs in with the entered values and asks
 * Odoo's ir.model for the supported model names. It then unticks any model the server lacks, but
 * it never ticks one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;
using Button = IXRIRIX.Common.CrmAddin.Button;
using OdooModel = IXRIRIX.Common.CrmAddin.CrmEntityType;

namespace CrmAddin.Odoo
{
    /// <summary>
    /// Настройки подключения к Odoo
    /// </summary>
    public class OdooConfig : CrmConfiguration
    {
        // Загружает и сохраняет настройки в файл в хранилище
        // Отображает свои настройки в UI и заполняет ими поля при старте

        private readonly List<BaseControl> _controls = new List<BaseControl>();
        private TextBox _url;
        private TextBox _database;
        private TextBox _username;
        private TextBox _password;
        private OptionButton _activeOnly;
        private Button _getObjects;
        private Tip _error;
        private OptionList _enabledModels;

        /// <summary>Current loaded settings</summary>
        private OdooSettings _currentSettings;

        /// <summary>Properties editor controls collection</summary>
        public override BaseControl[] Controls => _controls.ToArray();


        // ------------------------------ Implementation ---------------------------

        /// <summary>Call from addin settings constructor</summary>
        public OdooConfig(OdooAddin addin) : base(addin)
        {
            CreateControls();
        }

        /// <summary>Creates and saves config object</summary>
        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.Url = _url.Value;
            _currentSettings.Database = _database.Value;
            _currentSettings.Username = _username.Value;
            _currentSettings.Password = _password.Value;
            _currentSettings.ActiveOnly = _activeOnly.Selected;
            // Models are stored by their ApiResource string, which LoadConfig matches back against
            // SupportedModels.
            _currentSettings.EnabledModelNames = _enabledModels.SelectedValues.Select(v => (v as CrmEntityType).ApiResource).ToArray();
            return _currentSettings.SaveTo(storage);
        }

        /// <summary>Reads config from storage</summary>
        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // Without storage, a fresh OdooSettings is used, whose EnabledModelNames is null and
            // whose ActiveOnly is true.
            _currentSettings = storage == null ? new OdooSettings() : await OdooSettings.LoadAsync(storage).ConfigureAwait(true);
            _url.Value = _currentSettings.Url;
            _database.Value = _currentSettings.Database;
            _username.Value = _currentSettings.Username;
            _password.Value = _currentSettings.Password;
            _activeOnly.Selected = _currentSettings.ActiveOnly;
            // A null list means no choice has been saved, so every supported model is selected; an
            // empty saved list selects none.
            _enabledModels.SelectedValues = _currentSettings.EnabledModelNames is null
                ? ((OdooAddin)Addin).SupportedModels.ToArray()
                : ((OdooAddin)Addin).SupportedModels.Where(m => _currentSettings.EnabledModelNames.Contains(m.ApiResource)).ToArray();
        }

        /// <summary>Creates UI controls</summary>
        private void CreateControls()
        {
            var addin = (OdooAddin)Addin;
            _url = new TextBox { Label = "URL" };
            _database = new TextBox { Label = "Database" };
            _username = new TextBox { Label = "Username" };
            _password = new TextBox { Label = "Password or API Key", IsPassword = true };
            _activeOnly = new OptionButton { Label = "Active records only", Type = OptionButton.OptionButtonType.CheckBox };
            _getObjects = new Button { Label = "Validate" };
            // Validate is async void, so its exceptions are caught inside it and shown in the tip
            // rather than passed on.
            _getObjects.Clicked += Validate;
            _error = new Tip();
            // All supported models start selected until LoadConfig applies the saved choice.
            _enabledModels = new OptionList(addin.SupportedModels) { Label = "Objects", ListType = OptionList.OptionListType.Grid, SelectedValues = addin.SupportedModels.ToArray() };
            _controls.Clear();
            // Controls returns a copy of this list in this order, and Validate enables and
            // disables exactly these controls.
            _controls.AddRange(new BaseControl[] { _url, _database, _username, _password, _activeOnly, _getObjects, _error, _enabledModels });
        }

        /// <summary>Tests entered configuration</summary>
        private async void Validate(object sender, EventArgs e)
        {
            // Create client
            var what = "Login";
            try
            {
                // All controls, the button included, are disabled while the requests run, so the
                // values cannot change mid-check.
                _controls.ForEach(c => c.Enabled = false);
                _error.Value = "Please wait...";
                _error.Enabled = true;
                var client = await Odoo.JsonRpc.JsonRpcClient.CreateClientAsync(((OdooAddin)Addin).CreateLoggingHttpClient(_url.Value),
                    _database.Value,
                    _username.Value,
                    _password.Value
                ).ConfigureAwait(true);

                // Get supported object names
                what = "List objects";
                var supportedModels = ((OdooAddin)Addin).SupportedModels;
                // Only the model column is fetched, and only for ir.model rows whose model is one
                // of the supported ApiResource names.
                var models = await client.SearchAndReadAsync<JObject>("ir.model",
                    new Odoo.JsonRpc.Criterion[]
                    {
                        new Odoo.JsonRpc.Comparison("model", "in", supportedModels.Select(et => et.ApiResource))
                    },
                    new[] { "model" }).ConfigureAwait(true);

                // Update enabled models
                var valid = supportedModels.Where(et => models.Any(m => (string)m["model"] == et.ApiResource));
                what = "Validation";
                // The loop only deselects: a model missing from the server is unticked, and models
                // already unticked stay unticked.
                foreach (var item in _enabledModels.Items)
                {
                    // In this file OdooModel is the alias for CrmEntityType, not Model.OdooModel.
                    var model =item.Value as OdooModel;
                    if (!valid.Any(m => m.ApiResource == model.ApiResource))
                        item.Selected = false;
                }

                // Clearing the tip's text marks success.
                _error.Value = "";
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                // what holds the step reached, so a failed model query shows "List objects failed:
                // " followed by the exception message.
                _error.Value = $"{what} failed: {ex.Message}";
            }
            finally
            {
                // Runs on success and on failure alike, so the form is never left disabled.
                _controls.ForEach(c => c.Enabled = true);
            }
        }
    }
}
