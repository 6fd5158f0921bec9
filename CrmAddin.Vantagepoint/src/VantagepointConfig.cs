/*
 * Builds the add-in's settings form, loads stored settings into its controls and writes the
 * control values back. LoadConfig fills the text boxes and, when stored tokens exist, creates an
 * OAuth client and checks it in the background; SaveConfig copies control values and the token
 * JSON back into storage. Entering a URL lists that server's databases. Get token authorizes with
 * username, password and database, and CheckOAuthStateAsync then locks the login fields and shows
 * the user; Reset token clears the tokens and unlocks the fields. _currentSettings and _oauth are
 * shared by all these handlers, so LoadConfig must run before SaveConfig or any button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Vantagepoint.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Vantagepoint
{
    public class VantagepointConfig : CrmConfiguration
    {
        public VantagepointConfig(VantagepointAddin addin)
            : base(addin)
        {
            // Runs before LoadConfig, so _currentSettings is still null here and the entity list
            // starts with every supported name selected.
            CreateControls();
        }


        /// <summary>
        /// Returns a fresh array on each call, in the order set by CreateControls.
        /// </summary>
        public override BaseControl[] Controls => _controls.ToArray();


        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // A null storage gives default settings without reading anything.
            if (storage == null)
                _currentSettings = new VantagepointSettings();
            else
                _currentSettings = await VantagepointSettings.LoadAsync(storage).ConfigureAwait(false);

            _clientId.Value = _currentSettings.ClientId;
            _clientSecret.Value = _currentSettings.ClientSecret;
            _url.Value = _currentSettings.Url;
            if (!string.IsNullOrEmpty(_currentSettings.OAuthTokens))
            {
                InitOAuthClient();
                // Not awaited, so LoadConfig returns before the check ends; CheckOAuthStateAsync
                // handles its own failures by unlocking the login fields.
                _ = Task.Run(async () => await CheckOAuthStateAsync(_oauth).ConfigureAwait(true));
            }
            else
            {
                _authState.Value = "Not authorized.";
                _resetToken.Visible = false;
                _getToken.Visible = true;
            }

            // A null stored list selects every supported record type.
            _enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ?? VantagepointAddin.SupportedRecordTypeNames;
        }

        /// <summary>
        /// Needs _currentSettings from LoadConfig; without it the first assignment throws.
        /// </summary>
        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.Url = _url.Value;
            _currentSettings.ClientId = _clientId.Value;
            _currentSettings.ClientSecret = _clientSecret.Value;
            // Null when there is no client or no tokens, which clears any saved tokens.
            _currentSettings.OAuthTokens = _oauth?.Tokens?.Json?.ToString();
            // Selected values are cast with as, so a non-string value is stored as null.
            _currentSettings.EnabledRecordTypeNames = _enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();
            return _currentSettings.SaveTo(storage);
        }


        void CreateControls()
        {
            var addin = (VantagepointAddin)Addin;

            _url = new TextBox {Label = "URL"};
            _url.PropertyChanged += UrlChangedAsync;

            // Starts empty and is filled by UrlChangedAsync once a valid URL is entered.
            _database = new OptionList(Enumerable.Empty<string>()) {Label = "Database", ListType = OptionList.OptionListType.ComboBox};

            _username = new TextBox {Label = "Username"};
            _password = new TextBox {Label = "Password", IsPassword = true};

            _clientId = new TextBox {Label = "Client id"};
            _clientSecret = new TextBox {Label = "Client secret", IsPassword = true};
            _getToken = new Button {Label = "Get token"};
            _getToken.Clicked += GetTokenAsync;
            _resetToken = new Button {Label = "Reset token"};
            _resetToken.Clicked += ResetToken;
            _authState = new Tip { Value = "Not authorized." };

            _enabledEntityNames = new OptionList(VantagepointAddin.SupportedRecordTypeNames) 
                { Label = "Entities", ListType = OptionList.OptionListType.Grid, SelectedValues = _currentSettings?.EnabledRecordTypeNames ?? VantagepointAddin.SupportedRecordTypeNames};

            // Clearing first keeps a repeat call from adding the controls twice.
            _controls.Clear();
            _controls.AddRange(new BaseControl[]
            {
                _clientId, _clientSecret,
                _url,
                _database,
                _username, _password,
                _getToken,
                _resetToken,
                _authState,
                _enabledEntityNames,
            });
        }

        /// <summary>
        /// Drops the tokens and client in memory only; storage keeps the old tokens until
        /// SaveConfig runs. Any exception is logged, not thrown.
        /// </summary>
        void ResetToken(object sender, EventArgs e)
        {
            try
            {
                _currentSettings.OAuthTokens = null;
                _oauth?.Dispose();
                _oauth = null;
                _currentSettings.ConnectedUser = null;
                _currentSettings.ConnectedDatabase = null;
                _database.Enabled = true;
                _username.Enabled = true;
                _password.Enabled = true;
                _password.Value = "";
                _authState.Value = "Not authorized.";
                _getToken.Visible = true;
                _resetToken.Visible = false;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
        }


        /// <summary>
        /// An async void handler: failures such as an unreachable server are logged as warnings and
        /// never reach the caller.
        /// </summary>
        async void UrlChangedAsync(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Only changes to Value trigger a lookup; other property changes are ignored.
                if (e.PropertyName == nameof(_url.Value))
                {
                    var url = _url.Value?.AddSuffix("/", StringComparison.Ordinal);
                    // Only an absolute URI reaches the server, so a partly typed address that does
                    // not parse does nothing.
                    if (Uri.TryCreate(url, UriKind.Absolute, out var uri))
                    {
                        var dbs = await VantagepointApiClient.TryListDatabasesAsync(uri).ConfigureAwait(true);
                        // A response without a Databases array throws before the list is cleared,
                        // so the earlier items stay.
                        var items = (JArray) dbs["Databases"];
                        // Earlier items are cleared so the list shows only this server's databases.
                        _database.Items.Clear();
                        foreach (var db in items.Select((JToken token) => (string)token))
                            _database.Items.Add(new OptionList.ListItem(db, db, false, _database));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warning(ex.ToString());
            }
        }

        /// <summary>
        /// Reuses or rebuilds the client, authorizes with the typed credentials, then verifies the
        /// token and locks the form.
        /// </summary>
        async void GetTokenAsync(object sender, EventArgs e)
        {
            try
            {
                InitOAuthClient();
                _oauth.Username = _username.Value;
                _oauth.Password = _password.Value;
                // The database is read from the combo box text, so a typed name works as well as a
                // listed one.
                _oauth.ExtraParameters = new Dictionary<string, string>()
                {
                    ["Database"] = _database.Text,
                    ["Integrated"] = "N",
                };

                await _oauth.AuthorizeAsync(CancellationToken.None).ConfigureAwait(true);

                // The connected database and user are recorded only after authorization succeeds.
                _currentSettings.ConnectedDatabase = _database.Text;
                _currentSettings.ConnectedUser = _username.Value;
                await CheckOAuthStateAsync(_oauth).ConfigureAwait(true);
            }
            catch (HttpResponseException ex)
            {
                Logger.Exception(ex);
                try
                {
                    // The error body is parsed as JSON, and error_description is preferred over
                    // error. For example, {"error":"x"} shows "Error: x". A body that does not
                    // parse shows the generic message.
                    var json = JObject.Parse(ex.Content);
                    _authState.Value = "Error: " + ((string)json["error_description"] ?? (string)json["error"] ?? "Failed to get token.");
                }
                catch { _authState.Value = "Failed to get token."; }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                _authState.Value = "Failed to get token.";
            }
        }

        void InitOAuthClient()
        {
            if (_oauth?.ClientId != _clientId.Value
                || _oauth?.ClientSecret != _clientSecret.Value
                || _oauth?.TokenEndpoint?.ToString() != $"{_url?.Value?.Trim('/')}/api/token")
            {
                _oauth?.Dispose();
                // The control values are copied into the settings first because the new client is
                // built from _currentSettings.
                _currentSettings.Url = _url.Value;
                _currentSettings.ClientId = _clientId.Value;
                _currentSettings.ClientSecret = _clientSecret.Value;
                _oauth = VantagepointAddin.CreateOAuthClient(_currentSettings);
            }
        }

        /// <summary>
        /// Verifies a token by asking the server for the current user. On success it locks the
        /// login fields; on any failure it unlocks them and forgets the connected database and
        /// user.
        /// </summary>
        async Task CheckOAuthStateAsync(OAuthClient oauth)
        {
            try
            {
                var urlBase = $"{_url.Value?.TrimEnd('/')}/api/";
                var user = (string) (await (Addin as VantagepointAddin).CreateApiClient(oauth, urlBase).GetSelfAsync()
                    .ConfigureAwait(true))["DisplayUsername"];
                // Shows the database and user the token was obtained with, not whatever was typed
                // afterwards.
                _database.Text = _currentSettings.ConnectedDatabase;
                _database.Enabled = false;
                _username.Value = _currentSettings.ConnectedUser;
                _username.Enabled = false;
                _password.Value = "";
                _password.Enabled = false;
                _resetToken.Visible = true;
                _getToken.Visible = false;
                _authState.Value = "Ready. User: " + user;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                _database.Enabled = true;
                _username.Enabled = true;
                _password.Enabled = true;
                _password.Value = "";
                _getToken.Visible = true;
                _resetToken.Visible = false;
                _currentSettings.ConnectedDatabase = null;
                _currentSettings.ConnectedUser = null;
                _authState.Value = "Not authorized. Error: " + ex.Message;
            }
        }

        readonly List<BaseControl> _controls = new List<BaseControl>();
        TextBox _clientId;
        TextBox _clientSecret;
        TextBox _url;
        TextBox _username;
        TextBox _password;
        OptionList _database;
        Button _getToken;
        Button _resetToken;
        Tip _authState;
        OptionList _enabledEntityNames;

        VantagepointSettings _currentSettings;
        OAuthClient _oauth;
    }
}
