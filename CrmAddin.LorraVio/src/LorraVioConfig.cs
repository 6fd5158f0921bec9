/*
 * Drives the settings page of the CRM add-in: it builds the controls, loads stored settings into
 * them, writes them back on save, and fills five lookup lists from the remote API. The constructor
 * runs CreateControls once. SaveConfig and PopulateOptions both write into _currentSettings, which
 * only LoadConfig creates, so LoadConfig has to run first. PopulateOptions builds an OAuth client
 * and an authorizing HttpClient from the typed credentials, then fetches the lookups concurrently.
 * LoadConfig starts it on a background task and waits on a TaskCompletionSource passed as the
 * sender, while the button starts it with no completion source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.LorraVio.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Storage;

namespace CrmAddin.LorraVio
{
    public class LorraVioConfig : CrmConfiguration
    {
        /// <summary>
        /// Holds the controls in the order they are added in CreateControls.
        /// </summary>
        private readonly List<BaseControl> _controls = new List<BaseControl>();
        private OptionList _serverList;
        private TextBox _username;
        private TextBox _password;
        private TextBox _tenant;
        private Button _populateOptions;
        private Tip _populateError;
        private OptionList _entityOwner;
        private OptionList _activityPriority;
        private OptionList _activityStatus;
        private OptionList _accountAccountType;
        private OptionList _accountBusinessType;
        private OptionList _enabledEntityNames;
        /// <summary>
        /// Builds a new array on each access, so callers cannot change the internal list.
        /// </summary>
        public override BaseControl[] Controls => _controls.ToArray();

        /// <summary>
        /// Null until LoadConfig runs; shared by load, save and PopulateOptions, which updates the
        /// credential fields before calling the API.
        /// </summary>
        private LorraVioSettings _currentSettings;
        /// <summary>
        /// Both are replaced on each PopulateOptions run; ParseToken reads whichever OAuth client
        /// was created last.
        /// </summary>
        private OAuthClient _oAuth;
        private HttpClient _httpClient;

        public LorraVioConfig(LorraVioAddin addin):base(addin)
        {
            // No settings are loaded yet, so the ?. fallbacks in CreateControls leave every field
            // empty until LoadConfig fills them.
            CreateControls();
        }

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // Reads Text rather than Value, so a server typed into the combo box is kept even when
            // it is not one of the default items.
            _currentSettings.server = _serverList.Text;
            _currentSettings.username = _username.Value;
            _currentSettings.password = _password.Value;
            _currentSettings.tenant = _tenant.Value;
            // The selected values are the string ids placed in the items by the Populate methods.
            _currentSettings.entityOwner = (string)_entityOwner.Value;
            _currentSettings.activityPriority = (string)_activityPriority.Value;
            _currentSettings.activityStatus = (string)_activityStatus.Value;
            _currentSettings.accountAccountType = (string)_accountAccountType.Value;
            _currentSettings.accountBusinessType = (string)_accountBusinessType.Value;
            // SelectedValues is cast to object[], and any element that is not a string becomes
            // null in the saved list.
            _currentSettings.EnabledRecordTypeNames = ((object[])_enabledEntityNames.SelectedValues).Select(v=> v as string).ToArray();
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // A null storage gives fresh default settings instead of loading.
            if (storage == null)
            {
                _currentSettings = new LorraVioSettings();
            }
            else
            {
                _currentSettings = await LorraVioSettings.LoadAsync(storage).ConfigureAwait(false);
            }

            if (!string.IsNullOrEmpty(_currentSettings?.server))
            {
                _serverList.Value = _currentSettings.server;
            }
            else
            {
                // With no stored server the first default server is selected, which needs
                // DefaultServers to hold at least one entry.
                _serverList.Items[0].Selected = true;
            }

            _username.Value = _currentSettings.username ?? "";
            _password.Value = _currentSettings.password ?? "";
            _tenant.Value = _currentSettings.tenant ?? "";

            // The lookups are fetched automatically only when all four connection values are
            // stored.
            if (!string.IsNullOrEmpty(_currentSettings.username) && !string.IsNullOrEmpty(_currentSettings.password) &&
                !string.IsNullOrEmpty(_currentSettings.tenant) && !string.IsNullOrEmpty(_currentSettings.server))
            {
                // The task is not awaited, so LoadConfig returns before the lookups arrive and the
                // lists fill in later.
                Task.Run(async () =>
                {
                    //we need the options throw the api available as soon as this add in is loaded so we must call it here instead of waiting for the use to select the button.
                    var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                    // Only these three lists are disabled while loading; the two account lists
                    // stay enabled.
                    _activityPriority.Enabled = false;
                    _activityStatus.Enabled = false;
                    _entityOwner.Enabled = false;

                    // Passing the completion source as sender lets PopulateOptions report true on
                    // success or false after an error. The control values were just set from the
                    // same non-empty settings, so its credential check passes and the source gets
                    // completed.
                    PopulateOptions(tcs, EventArgs.Empty);

                    var result = await tcs.Task.ConfigureAwait(true);
                    _activityPriority.Enabled = true;
                    _activityStatus.Enabled = true;
                    _entityOwner.Enabled = true;

                    // On false the error text is already in _populateError and the lists keep
                    // whatever items they held.
                    if (result)
                    {
                        //only select these if it worked otherwise the selection will get lost.
                        _entityOwner.Value = _currentSettings.entityOwner ?? "";
                        _activityPriority.Value = _currentSettings.activityPriority ?? "";
                        _activityStatus.Value = _currentSettings.activityStatus ?? "";
                        _accountAccountType.Value = _currentSettings.accountAccountType ?? "";
                        _accountBusinessType.Value = _currentSettings.accountBusinessType ?? "";
                    }
                });
            }

            // These run without waiting for the background task, which is why that task sets the
            // same values again after a successful fetch. The account types are set only there.
            _entityOwner.Value = _currentSettings.entityOwner ?? "";
            _activityPriority.Value = _currentSettings.activityPriority ?? "";
            _activityStatus.Value = _currentSettings.activityStatus ?? "";
            // With no stored list, every supported record type is selected.
            _enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ?? LorraVioAddin.SupportedRecordTypeNames;
        }

        private void CreateControls()
        {
            var addin = (LorraVioAddin)Addin;

            // Uses the default servers as its items. The chosen server is read back through Text
            // on save and in PopulateOptions.
            _serverList = new OptionList(LorraVioSettings.DefaultServers)
            {
                Label = "Server",
                ListType = OptionList.OptionListType.ComboBox
            };

            _username = new TextBox()
            {
                Label = "Username",
                Value = _currentSettings?.username ?? "",
            };

            _password = new TextBox()
            {
                Label = "Password",
                Value = _currentSettings?.password ?? "",
                IsPassword = true
            };

            _tenant = new TextBox
            {
                Label = "Company Name (Tenant)",
                Value = _currentSettings?.tenant ?? "",
            };

            _populateOptions = new Button
            {
                Label = "Populate options",
            };

            // A click passes the button as sender, so PopulateOptions runs without a completion
            // source.
            _populateOptions.Clicked += PopulateOptions;

            _populateError = new Tip()
            {
                Value = ""
            };

            // The lookup lists start empty and get their items only from PopulateOptions.
            _entityOwner = new OptionList(Enumerable.Empty<string>())
            {
                Label = "Owner for created items",
                ListType = OptionList.OptionListType.SelectionBox
            };

            _activityStatus = new OptionList(Enumerable.Empty<string>())
            {
                Label = "Ticket status for activities",
                ListType = OptionList.OptionListType.SelectionBox
            };

            _activityPriority = new OptionList(Enumerable.Empty<string>())
            {
                Label = "Ticket priority for activities",
                ListType = OptionList.OptionListType.SelectionBox
            };

            _accountAccountType = new OptionList(Enumerable.Empty<string>())
            {
                Label = "Account Type for accounts",
                ListType = OptionList.OptionListType.SelectionBox
            };

            _accountBusinessType = new OptionList(Enumerable.Empty<string>())
            {
                Label = "Business Type for accounts",
                ListType = OptionList.OptionListType.SelectionBox
            };

            _enabledEntityNames = new OptionList(LorraVioAddin.SupportedRecordTypeNames)
            {
                Label = "Entities",
                ListType = OptionList.OptionListType.Grid
            };

            // At construction _currentSettings is null, so all supported names start selected
            // until LoadConfig applies the stored ones.
            _enabledEntityNames.SelectedValues = _currentSettings?.EnabledRecordTypeNames ??
                                                      LorraVioAddin.SupportedRecordTypeNames;
            
            // Clearing first keeps a repeated call from adding the same controls twice.
            _controls.Clear();
            _controls.AddRange(new BaseControl[]
            {
                _serverList,
                _username,
                _password,
                _tenant,
                _populateOptions,
                _populateError,
                _entityOwner,
                _activityStatus,
                _activityPriority, 
                _accountAccountType, 
                _accountBusinessType,
                _enabledEntityNames,
            });
        }

        /// <summary>
        /// Uses the event handler signature so the button can call it. All exceptions are caught
        /// inside, since an async void method has no task for a caller to observe them. The sender
        /// is either a TaskCompletionSource or the button.
        /// </summary>
        private async void PopulateOptions(object sender, EventArgs e)
        {
            // Null when the button is the sender, so every completion call below is guarded.
            var tcs = sender as TaskCompletionSource<bool>;

            try
            {
                // If any of the three values is empty, nothing runs and no completion is set. The
                // server is not checked here.
                if (!string.IsNullOrEmpty(_username.Value) && !string.IsNullOrEmpty(_password.Value) &&
                    !string.IsNullOrEmpty(_tenant.Value))
                {
                    _populateError.Value = "";

                    //update the current settings from the server and tenant boxes so they are used with the oauth helper.
                    _currentSettings.server = _serverList.Text;
                    _currentSettings.username = _username.Value;
                    _currentSettings.password = _password.Value;
                    _currentSettings.tenant = _tenant.Value;

                    OAuthResult tokens = null;

                    // Stored token JSON is wrapped as an OAuthResult and handed to the new client
                    // with the settings.
                    if (_currentSettings.Tokens != null)
                    {
                        tokens = new OAuthResult(null, JObject.Parse(_currentSettings.Tokens), null);
                    }

                    _oAuth = ((LorraVioAddin)Addin).CreateOAuthClient(_currentSettings, tokens);

                    // Each request passes through AuthorizingHandler around the add-in's logging
                    // handler. It gets its bearer token from ParseToken and uses the OAuth
                    // client's RetryRequired.
                    _httpClient = HttpClientFactory.Default.CreateHttpClient(inner => new AuthorizingHandler(
                        ((LorraVioAddin)Addin).CreateLoggingHttpHandler(inner), _oAuth.RetryRequired, ParseToken, "Bearer"));
                    
                    // BaseApiUrl is read after the server was copied into the settings above, so
                    // the chosen server is used.
                    var client = new LorraVioRestClient(_httpClient, _currentSettings.BaseApiUrl);
                                        
                    // The five lookups run concurrently. Awaiting with ConfigureAwait(true)
                    // returns to the captured context before the controls are touched. If any
                    // lookup throws, the await rethrows and a catch below reports it, while lists
                    // already filled by the other lookups keep their items.
                    await Task.WhenAll(
                        PopulateOwners(client),
                        PopulateActivityStatuses(client),
                        PopulateActivityPriorities(client),
                        PopulateAccountTypes(client),
                        PopulateBusinessType(client)
                        ).ConfigureAwait(true);

                    if (tcs != null)
                    {
                        tcs.SetResult(true);
                    }
                }
            }
            catch (HttpResponseException ex)
            {
                //json parsing will likely throw if the error isn't a json document
                try
                {
                    // Expects a body shaped like {"error":{"details":"..."}}. A body that is not
                    // JSON, or lacks the error object, throws and falls into the inner catch,
                    // which shows a generic message instead.
                    var error = JObject.Parse(ex.Content);
                    var message = (string)error["error"]["details"];
                    _populateError.Value = message;
                }
                catch
                {
                    Logger.Exception(ex);
                    _populateError.Value = "An error occurred while populating the options. " + ex.Message;
                }

                if (tcs != null)
                {
                    tcs.SetResult(false);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                _populateError.Value = "An error occurred while populating the options. " + ex.Message;

                if (tcs != null)
                {
                    tcs.SetResult(false);
                }
            }
        }

        /// <summary>
        /// Makes sure the OAuth client holds a token, then returns its access token for the
        /// Authorization header.
        /// </summary>
        internal async Task<string> ParseToken(CancellationToken cancel)
        {
            await _oAuth.GetAccessTokenAsync(cancel).ConfigureAwait(false);

            //Fix for password auth. There are no standardized paths on the tokenpath auth methods other than those specified explicitly as defined within the RFC7009 https://tools.ietf.org/html/rfc7009
            if (_oAuth.Tokens.AccessToken == null)
            {
                // Handles a token response nested under "result". The lifetime in seconds is the
                // expiry minus the current UTC time: an expiry 30 minutes ahead gives 1800. The
                // refresh token is kept for later renewals.
                var result = (JObject)_oAuth.Tokens.Json["result"];
                _oAuth.Tokens = new OAuthResult(null, (string)result["accessToken"], "" ,
                                                (long)(Convert.ToDateTime(result["accessTokenExpireOn"]) - DateTime.UtcNow).TotalSeconds, (string)result["refreshToken"], null);
            }
            return _oAuth.Tokens.AccessToken;
        }

        //It is extremely unlikely for there to be more than 100 of any of these, therefore all look ups are not paginated.
        //Otherwise the oAuth calls would be a bottleneck and would take forever to complete.
        private async Task PopulateOwners(LorraVioRestClient client)
        {
            // The reply must hold a "result" array whose entries carry id and name; each entry
            // becomes one unselected item.
            var result = await client.ListAsync("hr/assignees/lookup").ConfigureAwait(true);

            // Clearing first means a second populate replaces the items instead of appending
            // duplicates.
            _entityOwner.Items.Clear();
            foreach (var value in (JArray)result["result"])
            {
                _entityOwner.Items.Add(new OptionList.ListItem((string)value["id"], (string)value["name"], false, _entityOwner));
            }
        }
        
        private async Task PopulateActivityStatuses(LorraVioRestClient client)
        {
            // Same pattern as the owner lookup, against the status endpoint.
            var result = await client.ListAsync("system/statuses/lookup").ConfigureAwait(true);

            _activityStatus.Items.Clear();
            foreach (var value in (JArray)result["result"])
            {
                _activityStatus.Items.Add(new OptionList.ListItem((string)value["id"], (string)value["name"], false, _activityStatus));
            }
        }

        private async Task PopulateActivityPriorities(LorraVioRestClient client)
        {
            // Same pattern as the owner lookup, for ticket priorities.
            var result = await client.ListAsync("system/priorities/lookup").ConfigureAwait(true);

            _activityPriority.Items.Clear();
            foreach (var value in (JArray)result["result"])
            {
                _activityPriority.Items.Add(new OptionList.ListItem((string)value["id"], (string)value["name"], false, _activityPriority));
            }
        }

        private async Task PopulateAccountTypes(LorraVioRestClient client)
        {
            // Same pattern as the owner lookup, for account types.
            var result = await client.ListAsync("system/accounttypes/lookup").ConfigureAwait(true);

            _accountAccountType.Items.Clear();
            foreach (var value in (JArray)result["result"])
            {
                _accountAccountType.Items.Add(new OptionList.ListItem((string)value["id"], (string)value["name"], false, _accountAccountType));
            }
        }

        private async Task PopulateBusinessType(LorraVioRestClient client)
        {
            // Same pattern as the owner lookup, but this endpoint serves the business type values.
            var result = await client.ListAsync("system/tenantlookup/BusinessType").ConfigureAwait(true);

            _accountBusinessType.Items.Clear();
            foreach (var value in (JArray)result["result"])
            {
                _accountBusinessType.Items.Add(new OptionList.ListItem((string)value["id"], (string)value["name"], false, _accountBusinessType));
            }
        }
    }
}
