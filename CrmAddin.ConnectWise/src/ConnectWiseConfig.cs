/*
 * Builds the ConnectWise settings form and moves values between its controls and a
 * ConnectWiseSettings object. The constructor creates the controls once. LoadConfig must run
 * before SaveConfig, because SaveConfig writes into the settings object that LoadConfig creates.
 * When the loaded URL and keys pass IsConfigValid, LoadConfig fetches members, activity types and
 * status types in the background and then selects the stored ids. The List members button runs the
 * same refresh by hand, and each list fetch reports its own failure in the tip control.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;
using TextBox = IXRIRIX.Common.CrmAddin.TextBox;

namespace CrmAddin.ConnectWise
{
    /// <summary>
    /// The COnnectWise config
    /// </summary>
    public class ConnectWiseConfig : CrmConfiguration
    {
        /// <summary>
        /// Holds the form controls in the order CreateControls adds them; Controls returns a new
        /// array copy on each read.
        /// </summary>
        private readonly List<BaseControl> _controls = new List<BaseControl>();
        private TextBox _Url;
        private TextBox _CompanyId;
        private TextBox _PrivateKey;
        private TextBox _PublicKey;

        private Button _listMembers;
        private Tip _listMemberState;
        private OptionList _members;
        private OptionList _statusTypes;
        private OptionList _activityTypes;

        private OptionList _enabledEntityNames;

        /// <summary>
        /// Null until LoadConfig runs, so SaveConfig depends on LoadConfig having been called
        /// first.
        /// </summary>
        private ConnectWiseSettings _currentSettings;


        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectWiseConfig"/> class.
        /// </summary>
        /// <param name="addin"></param>
        public ConnectWiseConfig(ConnectWiseAddin addin) : base(addin)
        {
            // Runs before any settings are loaded, so _currentSettings is still null during
            // control creation.
            CreateControls();
        }

        /// <summary>
        /// The controls
        /// </summary>
        public override BaseControl[] Controls => _controls.ToArray();

        /// <summary>
        /// Save the config
        /// </summary>
        /// <param name="storage"></param>
        /// <returns></returns>
        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // Remove trailing slash
            var url = _Url.Value.Trim();
            if (url.EndsWith(@"/", StringComparison.Ordinal))
            {
                url = url.Substring(0, url.Length - 1);
            }
            _currentSettings.Url = url;
            _currentSettings.CompanyId = _CompanyId.Value;
            _currentSettings.PublicKey = _PublicKey.Value;
            _currentSettings.PrivateKey = _PrivateKey.Value;
            // A list with no selection (still loading) keeps the stored id. Convert.ToInt32 throws
            // FormatException on empty or non-numeric text, so saving fails if a list holds such a value.
            _currentSettings.ActivityUserId = Convert.ToInt32(_members.Value ?? _currentSettings.ActivityUserId, CultureInfo.InvariantCulture);
            _currentSettings.ActivityStatusId = Convert.ToInt32(_statusTypes.Value ?? _currentSettings.ActivityStatusId, CultureInfo.InvariantCulture);
            _currentSettings.ActivityTypeId = Convert.ToInt32(_activityTypes.Value ?? _currentSettings.ActivityTypeId, CultureInfo.InvariantCulture);

            // Values are cast with as, so any selected value that is not a string is stored as
            // null.
            _currentSettings.EnabledEntityTypeNames = _enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();


            // save the settings
            return _currentSettings.SaveTo(storage);
        }

        /// <summary>
        /// Load the config
        /// </summary>
        /// <param name="storage"></param>
        /// <returns></returns>
        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // A null storage gives default settings without reading anything; LoadAsync also
            // returns defaults when no config is stored.
            _currentSettings = storage == null ? new ConnectWiseSettings() : await ConnectWiseSettings.LoadAsync(storage).ConfigureAwait(false);

            _Url.Value = _currentSettings.Url;
            _CompanyId.Value = _currentSettings.CompanyId;
            _PublicKey.Value = _currentSettings.PublicKey;
            _PrivateKey.Value = _currentSettings.PrivateKey;

            // The server is only contacted when the typed credentials and URL pass IsConfigValid.
            if (IsConfigValid())
            {
                // The refresh is not awaited, so LoadConfig returns before the lists arrive, and
                // the stored ids are selected only after RefreshListsAsync completes.
                Task.Run(async () =>
                {
                    await RefreshListsAsync();
                    // Ids are written as invariant-culture text so they can match the id strings
                    // used as item values in the lists.
                    _members.Value = Convert.ToString(_currentSettings.ActivityUserId, CultureInfo.InvariantCulture);
                    _statusTypes.Value = Convert.ToString(_currentSettings.ActivityStatusId, CultureInfo.InvariantCulture);
                    _activityTypes.Value = Convert.ToString(_currentSettings.ActivityTypeId, CultureInfo.InvariantCulture);
                });
            }

            // A null stored array means every supported entity type is selected.
            _enabledEntityNames.SelectedValues = _currentSettings.EnabledEntityTypeNames ?? ConnectWiseAddin.SupportedEntityTypes;
        }

        private bool IsConfigValid()
        {
            // A null field makes the sum null, and comparing null with 2 is false, so all three
            // fields must be non-null. Their lengths only have to add up to 2 or more: "a", "b"
            // and "" give 2 and pass if the URL is absolute.
            return _CompanyId.Value?.Length + _PrivateKey.Value?.Length + _PublicKey.Value?.Length >= 2
                   && Uri.TryCreate(_Url.Value, UriKind.Absolute, out _);
        }

        private void ValidateConfig(object sender, EventArgs e)
        {
            // Runs on every property change of the four credential boxes, so the button tracks the
            // current input.
            _listMembers.Enabled = IsConfigValid();
        }

        private void CreateControls()
        {
            var addin = (ConnectWiseAddin)Addin;

            _Url = new TextBox { Label = "Url" };
            _CompanyId = new TextBox { Label = "Company Id" };
            _PrivateKey = new TextBox { Label = "Private Key", IsPassword = true };
            _PublicKey = new TextBox { Label = "Public Key" };
            _Url.PropertyChanged += ValidateConfig;
            _CompanyId.PropertyChanged += ValidateConfig;
            _PrivateKey.PropertyChanged += ValidateConfig;
            _PublicKey.PropertyChanged += ValidateConfig;

            _listMemberState = new Tip { Value = "" };
            // The button starts disabled until ValidateConfig accepts the input; the three lists
            // stay disabled until a refresh finishes.
            _listMembers = new Button { Label = "List members", Enabled = false };
            _members = new OptionList(Enumerable.Empty<string>()) { Enabled = false, Label = "Members", ListType = OptionList.OptionListType.SelectionBox };
            _statusTypes = new OptionList(Enumerable.Empty<string>()) { Enabled = false, Label = "Status Types", ListType = OptionList.OptionListType.SelectionBox };
            _activityTypes = new OptionList(Enumerable.Empty<string>()) { Enabled = false, Label = "Activity Types", ListType = OptionList.OptionListType.SelectionBox };

            // RefreshListsAsync catches every exception itself, so nothing escapes this async
            // handler.
            _listMembers.Clicked += async (sender, e) =>
            {
                await RefreshListsAsync().ConfigureAwait(false);
            };

            _enabledEntityNames = new OptionList(ConnectWiseAddin.SupportedEntityTypes)
            {
                Label = "Entities", ListType = OptionList.OptionListType.Grid
            };
            // _currentSettings is still null at this point, so all supported types start selected
            // until LoadConfig replaces the selection.
            _enabledEntityNames.SelectedValues = _currentSettings?.EnabledEntityTypeNames ?? ConnectWiseAddin.SupportedEntityTypes;



            _controls.Clear();
            // Controls returns the controls in this order.
            _controls.AddRange(new BaseControl[]
            {
                _Url,
                _CompanyId,
                _PrivateKey,
                _PublicKey,
                _listMemberState,
                _listMembers,
                _members,
                _statusTypes,
                _activityTypes,
                _enabledEntityNames,
            });
        }

        /// <summary>
        /// Uses the URL and keys currently typed into the form, not the saved settings, to open one
        /// authenticated client and fill the three lists in turn. Any setup failure is logged and
        /// shown in the tip. The finally block enables the inputs, the button and the lists whether
        /// the refresh succeeded or not.
        /// </summary>
        private async Task RefreshListsAsync()
        {
            try
            {

                // Remove trailing slash
                var url = _Url.Value.Trim();
                if (url.EndsWith(@"/", StringComparison.Ordinal))
                {
                    url = url.Substring(0, url.Length - 1);
                }
                var addin = (ConnectWiseAddin)Addin;

                // Basic credentials are the UTF-8 text companyId+publicKey:privateKey,
                // Base64-encoded. For example, company "co", public "pub" and private "priv"
                // encode the text "co+pub:priv".
                var cred = Convert.ToBase64String(Encoding.UTF8.GetBytes(_CompanyId.Value + @"+" + _PublicKey.Value + ":" + _PrivateKey.Value));
                using (var http = HttpClientFactory.Default.CreateHttpClient(innerHandler => addin.CreateLoggingHttpHandler(innerHandler)))
                {
                    http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", cred);
                    // Every request also carries a fixed clientId header.
                    http.DefaultRequestHeaders.Add("clientId", "<client-id>");
                    // The slash is added back so relative request paths resolve under the full URL
                    // instead of replacing its last segment.
                    http.BaseAddress = new Uri(url + @"/");

                    // The fetches run one after another. Each has its own catch, so one failing
                    // list does not stop the later ones.
                    await ListMembersAsync(http).ConfigureAwait(false);
                    await ListActivityTypesAsync(http).ConfigureAwait(false);
                    await ListActivityStatusTypesAsync(http).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                // Only the first non-empty line of the message is shown, splitting on CRLF.
                _listMemberState.Value = "Failed to refresh lists: " + ex.Message.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
            }
            finally
            {
                // The chained assignment sets every one of these Enabled flags to true.
                _listMembers.Enabled = _Url.Enabled = _CompanyId.Enabled = _PrivateKey.Enabled = _PublicKey.Enabled = _members.Enabled = _statusTypes.Enabled =
                    _activityTypes.Enabled = true;
            }
        }

        /// <summary>
        /// Empties the member list, then adds one unselected item per returned record, using id as
        /// the value and identifier as the label. On failure the list keeps whatever was added
        /// before the error, and the first line of the message goes to the tip.
        /// </summary>
        private async Task ListMembersAsync(HttpClient http)
        {
            try
            {
                _members.Items.Clear();
                var list = await ConnectWiseAddin.GetMembersAsync(http).ConfigureAwait(false);
                foreach (var item in list)
                {
                    _members.Items.Add(new OptionList.ListItem((string) item["id"], (string) item["identifier"], false, _members));
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                _listMemberState.Value = "Failed to list members: " + ex.Message.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
            }
        }

        /// <summary>
        /// Same pattern as ListMembersAsync, using each record's name as the label.
        /// </summary>
        private async Task ListActivityTypesAsync(HttpClient http)
        {
            try
            {
                _activityTypes.Items.Clear();
                var list = await ConnectWiseAddin.GetActivityTypesAsync(http).ConfigureAwait(false);
                foreach (var item in list)
                {
                    _activityTypes.Items.Add(new OptionList.ListItem((string) item["id"], (string)item["name"], false, _activityTypes));
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                _listMemberState.Value = "Failed to list activity types: " + ex.Message.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
            }
        }

        /// <summary>
        /// Fills the status list the same way, with name labels, and reports failures under its own
        /// message.
        /// </summary>
        private async Task ListActivityStatusTypesAsync(HttpClient http)
        {
            try
            {
                _statusTypes.Items.Clear();
                var list = await ConnectWiseAddin.GetActivityStatusesAsync(http).ConfigureAwait(false);
                foreach (var item in list)
                {
                    _statusTypes.Items.Add(new OptionList.ListItem((string)item["id"], (string)item["name"], false, _statusTypes));
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                _listMemberState.Value = "Failed to list activity statuses: " + ex.Message.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
            }
        }

    }
}
