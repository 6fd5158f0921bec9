/*
 * Builds the Carerix settings form and moves values between its controls and a CarerixSettings
 * object. LoadConfig reads settings from storage, or uses fresh defaults when storage is null, and
 * fills the controls. When a password is stored, it also fetches the option lists in the
 * background and then restores the saved choices. The Populate options button and that background
 * load share PopulateOptions, which calls the API with Basic credentials taken from the text boxes
 * and fills three option lists at the same time. SaveConfig copies the controls back into the
 * settings that LoadConfig last produced, so LoadConfig has to run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Carerix
{
    public class CarerixConfig : CrmConfiguration
    {
        private TextBox _systemName;
        private TextBox _password;
        private Button _populateOptions;
        private Tip _populateError;
        private OptionList _activityType;
        private OptionList _activityStatus;
        private OptionList _activityOwner;
        private OptionList _enabledEntityNames;

        /// <summary>
        /// CreateControls runs here while _currentSettings is still null, so the text boxes start
        /// empty and the entity grid starts with every supported type selected.
        /// </summary>
        public CarerixConfig(CarerixAddin addin) : base(addin)
        {
            CreateControls();
        }
        
        /// <summary>
        /// Set only by LoadConfig. SaveConfig writes into this same instance, so properties that
        /// have no control, such as Version and LastCacheUtc, keep their loaded values.
        /// </summary>
        private CarerixSettings _currentSettings;

        /// <summary>
        /// Each call returns a new array, in the display order set by CreateControls.
        /// </summary>
        public override BaseControl[] Controls => _controls.ToArray();

        /// <summary>
        /// Writes to the storage passed in here, not to the one the settings were loaded from.
        /// SaveTo throws ArgumentNullException at once on a null storage, before any task is
        /// returned.
        /// </summary>
        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.SystemName = _systemName.Value;
            _currentSettings.Password = _password.Value;
            // Selected values are cast with as, so any entry that is not a string becomes null in
            // the saved array.
            _currentSettings.EnabledEntityTypeNames = _enabledEntityNames.SelectedValues.Select((v) => v as string).ToArray();
            _currentSettings.ActivityTypeId = (string)_activityType.Value;
            _currentSettings.ActivityStatusId = (string)_activityStatus.Value;
            _currentSettings.ActivityOwnerId = (string)_activityOwner.Value;
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            _currentSettings = storage != null ? await CarerixSettings.LoadAsync(storage).ConfigureAwait(false) : new CarerixSettings();
            _systemName.Value = _currentSettings.SystemName ?? "";
            _password.Value = _currentSettings.Password ?? "";
            // Options are fetched automatically only when a password is stored; otherwise the
            // lists stay unchanged until the button is pressed.
            if (!String.IsNullOrEmpty(_currentSettings.Password))
            {
                // This task is not awaited, so LoadConfig returns before the option lists are
                // filled.
                _ = Task.Run(async () =>
                  {
                      // The completion source goes to PopulateOptions as its sender, and
                      // PopulateOptions completes it with true or false.
                      // RunContinuationsAsynchronously keeps the code after the await from running
                      // inline inside SetResult.
                      var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                      // The three lists are disabled during the fetch and enabled again
                      // afterwards, whether or not it worked.
                      _activityOwner.Enabled = false;
                      _activityStatus.Enabled = false;
                      _activityType.Enabled = false;
                      PopulateOptions(tcs, EventArgs.Empty);
                      var success = await tcs.Task.ConfigureAwait(true);
                      _activityOwner.Enabled = true;
                      _activityStatus.Enabled = true;
                      _activityType.Enabled = true;
                      // Saved IDs are applied only after the items exist. On failure the lists
                      // keep whatever items they already held.
                      if (success)
                      {
                          _activityType.Value = _currentSettings.ActivityTypeId;
                          _activityStatus.Value = _currentSettings.ActivityStatusId;
                          _activityOwner.Value = _currentSettings.ActivityOwnerId;
                      }
                  });
            }

            // A null entity list in the settings means every supported type is selected.
            _enabledEntityNames.SelectedValues = _currentSettings.EnabledEntityTypeNames ?? CarerixAddin.SupportedEntityTypes.Select((et) => et.PluralName).ToArray();
        }

        /// <summary>
        /// Each returned element becomes one item: the id attribute is the value, the value element
        /// is the text, and isDefault equal to "1" marks it as the default. The items are cleared
        /// only after the response arrives, so a failed request leaves the old items in place.
        /// </summary>
        private async Task PopulateNoteTypes(Api.CxRestClient client)
        {
            var result = await client.GetAsync("CRDataNode/list-by?type=Notitie-type").ConfigureAwait(true);
            _activityType.Items.Clear();
            foreach (var item in result.Elements() ?? Enumerable.Empty<XElement>())
            {
                // If an element lacks id, value or isDefault, .Value throws
                // NullReferenceException, which reaches the catch in PopulateOptions.
                _activityType.Items.Add(new OptionList.ListItem(item.Attribute("id").Value, item.Element("value").Value, "1" == item.Element("isDefault").Value, _activityType));
            }
        }

        /// <summary>
        /// Same steps as PopulateNoteTypes, applied to the note-status data nodes and the status
        /// list.
        /// </summary>
        private async Task PopulateNoteStatuses(Api.CxRestClient client)
        {
            var result = await client.GetAsync("CRDataNode/list-by?type=Notitie-status").ConfigureAwait(true);
            _activityStatus.Items.Clear();
            foreach (var item in result.Elements() ?? Enumerable.Empty<XElement>())
            {
                _activityStatus.Items.Add(new OptionList.ListItem(item.Attribute("id").Value, item.Element("value").Value, "1" == item.Element("isDefault").Value, _activityStatus));
            }
        }

        /// <summary>
        /// Only active users whose role is editable are listed, and only this single call's results
        /// are used; no further pages are requested.
        /// </summary>
        private async Task PopulateOwners(Api.CxRestClient client)
        {
            var users = await client.ListAsync("CRUser", new[] { "firstName", "lastName", "userName" }, "toUserRole.isEditable = 1 and isActive = 1", 0, 100, false).ConfigureAwait(true);
            _activityOwner.Items.Clear();
            foreach (var user in users)
            {
                var text = user.Element("userName")?.Value;
                // If both names are missing, the joined string is a single space, which Trim turns
                // into "". Example: userName "u1" with names "Ann" and "Lee" gives "u1 (Ann Lee)",
                // while a user with no names stays "u1".
                var name = (user.Element("firstName")?.Value + " " + user.Element("lastName")?.Value).Trim();
                if (!String.IsNullOrEmpty(name))
                {
                    text += " (" + name + ")";
                }
                // Owners never get a default flag, so no owner is preselected by the list itself.
                _activityOwner.Items.Add(new OptionList.ListItem(user.Attribute("id").Value, text, false, _activityOwner));
            }
        }

        /// <summary>
        /// This method is also the Click handler. When the button raises it, sender is the Button,
        /// tcs is null and both SetResult calls are skipped. Every exception is caught here, so
        /// none escapes the async void.
        /// </summary>
        private async void PopulateOptions(object sender, EventArgs e)
        {
            var tcs = sender as TaskCompletionSource<bool>;
            try
            {
                // Clears any earlier error before the new attempt.
                _populateError.Value = "";
                // A new client is built on each call, with the addin's logging handler wrapped
                // around the inner handler.
                var client = IXRIRIX.Common.Networking.HttpClientFactory.Default.CreateHttpClient(innerHandler => (Addin as CarerixAddin).CreateLoggingHttpHandler(innerHandler));
                client.BaseAddress = new Uri("https://api.carerix.com/");
                // Uses the current text-box values, not the saved settings, so credentials can be
                // tried before saving. They are joined as name:password, UTF-8 encoded and base64
                // encoded, as Basic authentication requires.
                var auth = Convert.ToBase64String(Encoding.UTF8.GetBytes(_systemName.Value + ":" + _password.Value));
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", auth);
                var cx = new Api.CxRestClient(client);
                // All three requests start at once on the same client. Awaiting WhenAll rethrows a
                // failure from any of them, so the result is false even if the other lists were
                // filled.
                var tasks = new Task[]
                {
                    PopulateNoteTypes(cx),
                    PopulateNoteStatuses(cx),
                    PopulateOwners(cx)
                };
                await Task.WhenAll(tasks).ConfigureAwait(true);
                tcs?.SetResult(true);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, nameof(PopulateOptions));
                // Shown in the tip control under the button.
                _populateError.Value = "An error occurred while populating the options. " + ex.Message;
                tcs?.SetResult(false);
            }
        }

        private void CreateControls()
        {
            var addin = (CarerixAddin)Addin;
            _systemName = new TextBox { Label = "System name", Value = _currentSettings?.SystemName ?? "" };
            _password = new TextBox { Label = "Application access token", IsPassword = true, Value = _currentSettings?.Password ?? "" };
            _populateOptions = new Button { Label = "Populate options" };
            _populateOptions.Clicked += PopulateOptions;
            _populateError = new Tip { Value = "" };
            _activityType = new OptionList(Enumerable.Empty<string>()) { Label = "Note type for activities", ListType = OptionList.OptionListType.ComboBox };
            _activityStatus = new OptionList(Enumerable.Empty<string>()) { Label = "Note status for activities", ListType = OptionList.OptionListType.ComboBox };
            _activityOwner = new OptionList(Enumerable.Empty<string>()) { Label = "Note owner for activities", ListType = OptionList.OptionListType.ComboBox };
            _enabledEntityNames = new OptionList(CarerixAddin.SupportedEntityTypes.Select((et) => et.PluralName)) { Label = "Entities", ListType = OptionList.OptionListType.Grid };
            _enabledEntityNames.SelectedValues = _currentSettings?.EnabledEntityTypeNames ?? CarerixAddin.SupportedEntityTypes.Select((et) => et.PluralName).ToArray();
            _controls.Clear();
            // This order is the display order: owner comes before type and status.
            _controls.AddRange(new BaseControl[]
            {
                _systemName,
                _password,
                _populateOptions,
                _populateError,
                _activityOwner,
                _activityType,
                _activityStatus,
                _enabledEntityNames
            });
        }

        /// <summary>
        /// Field initializers run before the constructor body, so this list exists when
        /// CreateControls fills it.
        /// </summary>
        private readonly List<BaseControl> _controls = new List<BaseControl>();
    }
}
