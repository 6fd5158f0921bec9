/*
 * Builds the settings UI: client id and secret fields, an Authorize button, a status tip and a
 * subscription picker. LoadConfig fills the fields from stored settings. When tokens were saved,
 * it checks them and fills the subscription list in the background. Authorize_Clicked gets new
 * tokens and refills the list. SaveConfig copies the fields, current tokens and selected
 * subscription into the settings and writes them to the given storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Elead.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Elead
{
   public class EleadConfig : CrmConfiguration
   {
      /// <summary>
      /// The controls exist from construction so LoadConfig can write into them. LoadConfig must
      /// run before SaveConfig, which needs _currentSettings.
      /// </summary>
      public EleadConfig(EleadAddin addin) : base(addin)
      {
         CreateControls();
      }
      private readonly List<BaseControl> _controls = new List<BaseControl>();
      public override BaseControl[] Controls => _controls.ToArray();

      private TextBox _clientId;
      private TextBox _clientSecret;
      private Button _authorize;
      private Tip _authState;
      private OptionList _subscription;
      private EleadApiClient _client;
      private OAuthClient _oauth;
      private EleadSettings _currentSettings;

      /// <summary>
      /// The first selected item becomes the SubscriptionId, or null when none is selected. Tokens
      /// are null when no OAuth client was ever created.
      /// </summary>
      public override Task SaveConfig(IKeyValueStorage storage)
      {
         _currentSettings.ClientId = _clientId.Value;
         _currentSettings.ClientSecret = _clientSecret.Value;
         _currentSettings.OAuthTokens = _oauth?.Tokens?.Json?.ToString();
         _currentSettings.SubscriptionId = (_subscription.SelectedValues?.FirstOrDefault() as EleadSubscription)?.SubscriptionId; 
         return _currentSettings.SaveTo(storage);
      }

      public override async Task LoadConfig(IKeyValueStorage storage)
      {
         if (storage == null)
         {
            _currentSettings = new EleadSettings();
         }
         else _currentSettings = await EleadSettings.LoadAsync(storage).ConfigureAwait(false);
         _clientId.Value = _currentSettings.ClientId;
         _clientSecret.Value = _currentSettings.ClientSecret;

         // With saved tokens, the check and the list refresh run on a task that is not awaited, so
         // LoadConfig returns before the tip and list update. Both helpers catch their own errors.
         if (!string.IsNullOrEmpty(_currentSettings.OAuthTokens))
         {
            InitOAuthClient();
            Task.Run(async () =>
            {
               _authState.Value = await GetOAuthStateAsync(_oauth).ConfigureAwait(true);
               await PopulateSubscriptionsAsync().ConfigureAwait(true);
            });
         }
         else _authState.Value = "Not authorized";

      }

      private void CreateControls()
      {
         var addin = (EleadAddin)Addin;
         _clientId = new TextBox { Label = "Client id" };
         _clientSecret = new TextBox { Label = "Client secret", IsPassword = true };
         _authorize = new Button { Label = "Authorize..." };
         _authorize.Clicked += Authorize_Clicked;
         _authState = new Tip { Value = "Not authorized" };
         _subscription = new OptionList(Enumerable.Empty<EleadSubscription>()) { Label = "Subscription", ListType = OptionList.OptionListType.ComboBox };

         _controls.Clear();
         _controls.AddRange(new BaseControl[] { _clientId, _clientSecret, _authorize, _authState, _subscription});
      }

      /// <summary>
      /// An async void event handler, so every exception is caught here. The button stays disabled
      /// while the handler works, and finally re-enables it even after the early returns. _client
      /// is cleared so PopulateSubscriptionsAsync builds a new one over the possibly new OAuth
      /// client.
      /// </summary>
      private async void Authorize_Clicked(object sender, EventArgs e)
      {
         try
         {
            _authorize.Enabled = false;
            _client = null;
            InitOAuthClient();
            var tokens = await _oauth.AuthorizeAsync(CancellationToken.None).ConfigureAwait(true);
            // An empty access token leaves the tip text unchanged, but the list is still
            // refreshed.
            if (!string.IsNullOrEmpty(tokens.AccessToken))
            {
               _authState.Value = "Authorized.";
            }
            await PopulateSubscriptionsAsync().ConfigureAwait(true);
         }
         catch (TaskCanceledException)
         {
            _authState.Value = "Authorization cancelled";
            return;
         }
         catch (HttpResponseException hrx)
         {
            Logger.Exception(hrx);
            try
            {
               // Expects the error and error_description fields of an OAuth token error. If
               // parsing fails, a generic message is shown instead.
               var json = JObject.Parse(hrx.Content);
               var message = (string)json["error_description"] + " (" + (string)json["error"] + ")";
               _authState.Value = "Error: " + message;
            }
            catch (Exception e2)
            {
               Logger.Error("Failed to parse response: " + e2.ToString());
               _authState.Value = "Error. Failed to authorize.";
            }
            return;
         }
         catch (Exception ex)
         {
            _authState.Value = "Error: " + ex.Message;
            return;
         }
         finally
         {
            _authorize.Enabled = true;
         }

      }

      /// <summary>
      /// Rebuilds the OAuth client only when the entered id or secret differ from the current
      /// client's, disposing the old client. The values are also written to _currentSettings, which
      /// CreateOAuthClient reads. If settings came from storage, token changes are saved there.
      /// With no client yet, one is created unless both fields are null.
      /// </summary>
      private void InitOAuthClient()
      {
         if (_oauth?.ClientId != _clientId.Value || _oauth?.ClientSecret != _clientSecret.Value)
         {
            _oauth?.Dispose();
            _currentSettings.ClientId = _clientId.Value;
            _currentSettings.ClientSecret = _clientSecret.Value;
            _oauth = EleadAddin.CreateOAuthClient(_currentSettings);
         }
      }

      /// <summary>
      /// Reuses _client if set; otherwise builds one over the current OAuth client. The item
      /// matching the saved SubscriptionId is preselected, or else the first item. Failures are
      /// only logged.
      /// </summary>
      private async Task PopulateSubscriptionsAsync()
      {
         try
         {
            if (_client == null) _client = ((EleadAddin)Addin).CreateApiClient(_oauth);
            var suscriptions = await _client.GetSubscriptionsAsync().ConfigureAwait(true);
            _subscription.Items.Clear();
            foreach (var s in suscriptions)
            {
               _subscription.Items.Add(new OptionList.ListItem(s, $"{s.OrgName} ({s.Environment})", s.SubscriptionId == _currentSettings.SubscriptionId, _subscription));
            }
            if (_subscription.SelectedIndices.Length == 0 && _subscription.Items.Count > 0)
            {
               _subscription.Items[0].Selected = true;
            }
         }
         catch (Exception ex)
         {
            Logger.Exception(ex);
         }
      }

      /// <summary>
      /// Success means the client was built and, when a subscription is saved, that InitializeAsync
      /// accepted it. With no saved subscription, no request is made and the result is still
      /// "Authorized". The client is kept for PopulateSubscriptionsAsync.
      /// </summary>
      private async Task<string> GetOAuthStateAsync(OAuthClient oauth)
      {
         try
         {
            _client = ((EleadAddin)Addin).CreateApiClient(oauth);
            if (_currentSettings.SubscriptionId != null)
            {
               await _client.InitializeAsync(_currentSettings.SubscriptionId).ConfigureAwait(true);
            }
            return "Authorized";
         }
         catch (Exception ex)
         {
            Logger.Exception(ex);
            return "Not authorized. Error: " + ex.Message;
         }
      }
   }
}
