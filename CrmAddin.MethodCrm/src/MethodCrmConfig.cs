/*
 * Builds the settings page for the add-in: an API key box, a button that fills the user list, an
 * error tip and the list of users to assign new activities to. LoadConfig has to run before
 * SaveConfig or the button handler, because both use _currentSettings, which it creates. When a
 * key is already stored, LoadConfig fills the user list in the background. The button runs the
 * same PopulateOptions path, and SaveConfig copies the control values back into the settings and
 * writes them.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;
using System.Linq;
using Tp = System.Threading.Tasks;
using System;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Exceptions;
using Newtonsoft.Json.Linq;

namespace CrmAddin.MethodCrm
{
    public class MethodCrmConfig : CrmConfiguration
    {
        private readonly List<BaseControl> _controls = new List<BaseControl>();

        private TextBox _ApiKey;
        private OptionList _NewActivityUsers;
        private Button _populateOptions;
        private Tip _populateError;

        private MethodCrmSettings _currentSettings;

        public MethodCrmConfig(MethodCrmAddin addin) : base(addin)
        {
            CreateControls();
        }

        public override BaseControl[] Controls => _controls.ToArray();

        /// <summary>
        /// Only the key and the chosen user come from the controls; every other setting keeps the
        /// value LoadConfig read.
        /// </summary>
        public override Tp.Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.APIKey = _ApiKey.Value;
            _currentSettings.NewActivityAssignedUserId = (string)_NewActivityUsers.Value;

            return _currentSettings.SaveTo(storage);
        }
        public override async Tp.Task LoadConfig(IKeyValueStorage storage)
        {
            if (storage == null)
                _currentSettings = new MethodCrmSettings();
            else
                _currentSettings = await MethodCrmSettings.LoadAsync(storage).ConfigureAwait(false);

            _ApiKey.Value = _currentSettings.APIKey;

            if (!string.IsNullOrEmpty(_currentSettings.APIKey))
            {
                // The TaskCompletionSource is passed as the event sender so PopulateOptions can
                // signal when loading ends, and the user list stays disabled until then. When the
                // button calls PopulateOptions, the sender is the Button, so tcs is null there.
                var loader = Tp.Task.Run(async () =>
                {
                    var tcs = new Tp.TaskCompletionSource<bool>(Tp.TaskCreationOptions.RunContinuationsAsynchronously);

                    _NewActivityUsers.Enabled = false;

                    PopulateOptions(tcs, EventArgs.Empty);

                    await tcs.Task.ConfigureAwait(true);

                    _NewActivityUsers.Enabled = true;
                });
            }

            // The list may still be empty at this point because loading runs in the background, so
            // PopulateOptions applies the stored user again once the items exist.
            _NewActivityUsers.Value = _currentSettings.NewActivityAssignedUserId ?? "";
        }

        /// <summary>
        /// The client is built from whatever is in the key box at that moment, so a key can be
        /// tried before it is saved.
        /// </summary>
        private async void PopulateOptions(object sender, EventArgs e)
        {
            var tcs = sender as Tp.TaskCompletionSource<bool>;

            try
            {
                _populateError.Value = "";
                _currentSettings.APIKey = _ApiKey.Value;
                var client = (Addin as MethodCrmAddin).CreateApiClient(_currentSettings);

                await PopulateUsers(client).ConfigureAwait(true);

                // The completion signal is sent before the stored selection is applied again; the
                // list cleared by PopulateUsers loses its selection.
                tcs?.SetResult(true);

                if (!string.IsNullOrEmpty(_currentSettings.NewActivityAssignedUserId))
                {
                    _NewActivityUsers.Value = _currentSettings.NewActivityAssignedUserId ?? "";
                }
            }
            catch (HttpResponseException ex)
            {
                try
                {
                    // The API's JSON error body supplies the "message" shown to the user; if the
                    // body cannot be parsed, a generic text with the exception message is shown
                    // instead.
                    var msg = (string)JObject.Parse(ex.Content)["message"];
                    _populateError.Value = msg;
                }
                catch
                {
                    Logger.Exception(ex);
                    _populateError.Value = "An error occurred while populating the options. " + ex.Message;
                }

                tcs?.SetResult(false);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                _populateError.Value = "An error occurred while populating the options. " + ex.Message;

                tcs?.SetResult(false);

            }
        }

        /// <summary>
        /// The list is cleared first so repeated clicks do not duplicate entries. Each row in the
        /// response's "value" array becomes an option whose value is RecordID and whose text is
        /// UserName.
        /// </summary>
        private async Tp.Task PopulateUsers(Api.MethodCrmClient client)
        {
            var dt = await client.GetAsync("Users", 1, 100, DateTime.MinValue).ConfigureAwait(true);

            //Reset options:
            _NewActivityUsers.Items.Clear();

            foreach (var row in dt["value"])
            {
                var id = (string)row["RecordID"];
                var name = (string)row["UserName"];

                _NewActivityUsers.Items.Add(new OptionList.ListItem(id, name, false, _NewActivityUsers));
            }
        }

        private void CreateControls()
        {
            _ApiKey = new TextBox { Label = "API key", IsPassword = true };

            _populateOptions = new Button { Label = "Populate options" };
            _populateOptions.Clicked += PopulateOptions;

            _populateError = new Tip { Value = "" };

            _NewActivityUsers = new OptionList(Enumerable.Empty<object>()) { ListType = default(OptionList.OptionListType), Label = "Assigned User for new Activities" };

            _controls.Clear();
            _controls.AddRange(new BaseControl[] { _ApiKey, _populateOptions, _populateError, _NewActivityUsers });
        }
    }

}
