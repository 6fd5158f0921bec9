/*
 * Drives the add-in's configuration page, which has client id and secret boxes, Authorize and
 * Cancel buttons, and a status tip. Authorize registers a redirect route on the add-in's web
 * server and opens the browser at the authorization page. When the browser returns to that route,
 * AuthorizeResult exchanges the code for tokens and CheckToken probes the API to set the status.
 * LoadConfig fills the boxes from storage and checks stored tokens in the background. SaveConfig
 * writes the boxes and the refresh client's tokens back, and it relies on LoadConfig having set
 * _currentSettings. _tokens and _refreshFlowClient are shared by all these handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensibility.WebServer;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;
using Newtonsoft.Json.Linq;

namespace CrmAddin.Canopy
{
  public class CanopyConfig : CrmConfiguration
  {
    /// <summary>
    /// Filled by CreateControls; Controls returns a copy, so callers cannot alter this list.
    /// </summary>
    private readonly List<BaseControl> _controls = new List<BaseControl>();
    private TextBox _clientId;
    private TextBox _clientSecret;
    private Button _authorize;
    private Button _cancelAuth;
    private Tip _authState;
    /// <summary>
    /// Kept between the browser request and the token exchange, since both must send the same
    /// redirect URI.
    /// </summary>
    private string _registeredRedirectUri;
    /// <summary>
    /// Holds tokens from the last exchange or from storage; the refresh client's TokensChanged
    /// handler keeps it current.
    /// </summary>
    private OAuthResult _tokens;
    private CancellationTokenSource _authCanceller;
    private OAuthClient _refreshFlowClient;
    private CanopySettings _currentSettings;

    public CanopyConfig(CanopyAddin addin)
      : base(addin)
    {
      CreateControls();
    }

    public override BaseControl[] Controls
    {
      get
      {
        return _controls.ToArray();
      }
    }

    public override Task SaveConfig(IKeyValueStorage storage)
    {
      _currentSettings.ClientId = _clientId.Value;
      _currentSettings.ClientSecret = _clientSecret.Value;
      // When no refresh client exists, because no tokens were loaded and Authorize was never
      // clicked, null is stored for the tokens.
      _currentSettings.OAuthTokens = _refreshFlowClient?.Tokens?.Json?.ToString();
      return _currentSettings.SaveTo(storage);
    }

    public override async Task LoadConfig(IKeyValueStorage storage)
    {
      if (storage == null)
      {
        _currentSettings = new CanopySettings();
      }
      else
      {
        _currentSettings = await CanopySettings.LoadAsync(storage).ConfigureAwait(false);
      }
      _clientId.Value = _currentSettings.ClientId;
      _clientSecret.Value = _currentSettings.ClientSecret;
      // Stored tokens are verified with Task.Run, so LoadConfig returns without waiting on the
      // network; the status tip changes later.
      if (!string.IsNullOrEmpty(_currentSettings.OAuthTokens))
      {
        _tokens = new OAuthResult(null, JObject.Parse(_currentSettings.OAuthTokens), null);
        CreateRefreshFlowClient(_currentSettings.ClientId, _currentSettings.ClientSecret);
        Task.Run(async () =>
        {
          await CheckToken().ConfigureAwait(false);
        });
      }
    }

    private void CreateControls()
    {
      _clientId = new TextBox()
      {
        Label = "Client id"
      };
      _clientSecret = new TextBox()
      {
        Label = "Client secret",
        IsPassword = true
      };
      _authorize = new Button()
      {
        Label = "Authorize..."
      };
      _authorize.Clicked += Authorize_Clicked;
      _cancelAuth = new Button()
      {
        Label = "Cancel",
        Visible = false
      };
      _cancelAuth.Clicked += CancelAuth_Clicked;
      _authState = new Tip()
      {
        Value = "Not authorized"
      };
      _controls.Clear();
      _controls.AddRange(new BaseControl[] { _clientId, _clientSecret, _authorize, _cancelAuth, _authState });
    }

    /// <summary>
    /// Only starts the browser flow and returns; the code and token exchange happen later in
    /// AuthorizeResult when the browser is redirected.
    /// </summary>
    private void Authorize_Clicked(object sender, EventArgs e)
    {
      try
      {
        _authorize.Visible = false;
        _authCanceller?.Dispose();
        _authCanceller = new CancellationTokenSource();
        _cancelAuth.Visible = true;
        _authState.Value = "Authorizing...";
        CreateRefreshFlowClient(_clientId.Value, _clientSecret.Value);
        var addin = Addin as CanopyAddin;
        addin.WebServer.RegisterHttpRoute(
          "/Canopy",
          new DelegateHttpRouteHandler(AuthorizeResult, "GET"));
        _registeredRedirectUri = addin.WebServer.BaseUris.First(u => u.StartsWith("HTTPS://", StringComparison.OrdinalIgnoreCase)) + "Canopy";
        string url = "https://app.canopytax.com/#/oauth?response_type=code"
        + "&client_id=" + _clientId.Value
        + "&redirect_uri=" + _registeredRedirectUri
        + "&scope=contacts:read";
        Platform.Current.OpenUrlInBrowser(url);
      }
      catch(TaskCanceledException)
      {
        _authState.Value = "Authorization cancelled";
      }
      catch(Exception ex)
      {
        _authState.Value = "Error: " + ex.Message;
      }
      finally
      {
        _cancelAuth.Visible = false;
        _authorize.Visible = true;
        _authCanceller.Dispose();
      }
    }

    /// <summary>
    /// Called by the web server when the browser reaches the redirect route; the query carries
    /// either error and error_description or a code.
    /// </summary>
    private async Task<PreparedHttpResponse> AuthorizeResult(PreparedHttpRequest request)
    {
      try
      {
        (Addin as CanopyAddin).WebServer.UnregisterHttpRoute("/Canopy/");
        var parameters = HttpUtility.ParseQueryString(request.Uri.Query);
        if (parameters["error"] != null)
        {
          _authState.Value = "Error: " + parameters["error_description"] + " (" + parameters["error"] + ")";
        }
        else
        {
          var config = new OAuthParams()
          {
            TokenUri = "https://api.canopytax.com/public/v2/token",
            ClientId = _clientId.Value,
            ClientSecret = _clientSecret.Value,
            RedirectUri = _registeredRedirectUri,
            GrantType = "authorization_code"
          };
          // The code is exchanged using the same client credentials and redirect URI that were
          // sent to the browser.
          var data = config.CreateExchangeTokenParameters(parameters["code"]);
          _tokens = await OAuthProvider.Default.RequestAccessToken(data, config.TokenUri).ConfigureAwait(true);
          Logger.Trace($"Received tokens: {(_tokens?.Json != null ? "yes" : "none")}");
          await CheckToken().ConfigureAwait(false);
        }
      }
      catch(Exception ex)
      {
        Logger.Exception(ex);
        _authState.Value = "Authorization failed: " + ex.Message;
      }
      finally
      {
        _authorize.Visible = true;
        _cancelAuth.Visible = false;
      }
      // The browser gets this same 200 page whatever the outcome; success or failure is shown only
      // in the status tip.
      return new PreparedHttpResponse(
                      statusCode: HttpStatusCode.OK,
                      contentType: "text/html",
                      content: Encoding.UTF8.GetBytes("<html><head><title>Authorization complete</title></head><body><h1>Authorization complete</h1><p>This page can now be closed</p></body></html>"),
                      encoding: Encoding.UTF8);
    }

    private void CancelAuth_Clicked(object sender, EventArgs e)
    {
      try
      {
        _authCanceller?.Cancel();
      }
      catch
      {
        // do not complain about cancellation
      }
    }

    /// <summary>
    /// Disposes the previous client before replacing it. It is seeded with the current _tokens,
    /// which may be stale or null until the exchange or CheckToken replaces them.
    /// </summary>
    private void CreateRefreshFlowClient(string clientId, string secret)
    {
      _refreshFlowClient?.Dispose();
      _refreshFlowClient = (Addin as CanopyAddin).CreateRefreshClient(clientId, secret, _tokens);
      _refreshFlowClient.TokensChanged += (sender, e) =>
      {
        _tokens = _refreshFlowClient.Tokens;
      };
    }

    /// <summary>
    /// Ends in one of three states. Missing JSON or a missing access token gives "Not authorized".
    /// A successful one-item list since yesterday gives "Connected". Any exception is logged and
    /// gives "Not authorized".
    /// </summary>
    private async Task CheckToken()
    {
      if (string.IsNullOrEmpty(_tokens?.Json?.ToString()))
      {
        _authState.Value = "Not authorized";
        return;
      }
      try
      {
        if (string.IsNullOrEmpty(_tokens.AccessToken))
        {
          _authState.Value = "Not authorized";
          return;
        }
        // The new API client authenticates through _refreshFlowClient, so it must hold the tokens
        // being checked.
        _refreshFlowClient.Tokens = _tokens;
        var client = (Addin as CanopyAddin).CreateApiClient(_refreshFlowClient);
        await client.ListAsync(DateTime.Today.AddDays(-1), pageSize: 1).ConfigureAwait(true);
        _authState.Value = "Connected";
      }
      catch(Exception ex)
      {
        Logger.Exception(ex);
        _authState.Value = "Not authorized";
      }
    }
  }
}
