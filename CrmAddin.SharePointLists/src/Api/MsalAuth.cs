/*
 * Attaches a bearer token to each outgoing HTTP request as a delegating handler. Each send first
 * tries MSAL's silent acquisition with the first cached account. When MSAL says user interaction
 * is needed, it runs an interactive browser login through UiContext and waits for the result.
 * Every successful acquisition stores the account's user name and raises LoggedIn.
 */
using Microsoft.Identity.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.Platform;

namespace CrmAddin.SharePointLists.Api {
  internal class MsalAuth : DelegatingHandler {
    private readonly string[] _scopes;
    private string _loginHint;
    private readonly IPublicClientApplication _app;

    internal MsalAuth(HttpMessageHandler inner, IPublicClientApplication app, string loginHint, IEnumerable<string> scopes) : base(inner)
    {
      _loginHint = loginHint;
      _scopes = scopes.ToArray();
      _app = app;
    }

    /// <summary>
    /// Removes accounts one at a time, asking MSAL for the list again on each pass, until the list
    /// comes back empty.
    /// </summary>
    internal async Task ClearCacheAsync()
    {
      while (true)
      {
        var accounts = (await _app.GetAccountsAsync().ConfigureAwait(false)).ToList();
        if (accounts.Count == 0)
        {
          break;
        }

        await _app.RemoveAsync(accounts[0]).ConfigureAwait(false);
      }
    }

    internal event EventHandler<string> LoggedIn;
    private void OnLoggedIn(string loginHint)
    {
      _loginHint = loginHint;
      LoggedIn?.Invoke(this, _loginHint);
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
      var headers = request.Headers;
      // A token is fetched before each request is passed on to the inner handler.
      var res = await AcquireTokenAsync().ConfigureAwait(false);
      headers.Authorization = new AuthenticationHeaderValue("Bearer", res.AccessToken);
      return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
    }

    private async Task<AuthenticationResult> AcquireTokenAsync()
    {
      var enumerable = await _app.GetAccountsAsync().ConfigureAwait(false);
      AuthenticationResult res;

      try
      {
        // FirstOrDefault gives null when no account is cached.
        res = await _app.AcquireTokenSilent(_scopes, enumerable.FirstOrDefault()).ExecuteAsync().ConfigureAwait(false);
      }
      catch (MsalUiRequiredException)
      {
        // RunContinuationsAsynchronously keeps the code awaiting tcs from running inline inside
        // SetResult or SetException on the login callback.
        var tcs = new TaskCompletionSource<AuthenticationResult>(TaskCreationOptions.RunContinuationsAsynchronously);
        _ = Task.Run(() => {
          UiContext.Execute(async () =>
          {
            try
            {
              // Give ourselves 2 minutes to login
              using var cts = new CancellationTokenSource(TimeSpan.FromMinutes(2));
              tcs.SetResult(await _app
                .AcquireTokenInteractive(_scopes)
                  .WithUseEmbeddedWebView(false)
                .ExecuteAsync(cts.Token).ConfigureAwait(false));
            }
            catch (Exception e)
            {
              // Any failure, including cancellation once the time limit passes, ends the awaiting
              // call with that exception.
              tcs.SetException(e);
            }
          });
        });

        res = await tcs.Task.ConfigureAwait(false);
      }

      // This also runs after silent acquisitions, so LoggedIn fires for every request, not only
      // after interactive sign-ins.
      OnLoggedIn(res.Account.Username);

      return res;
    }
  }
}
