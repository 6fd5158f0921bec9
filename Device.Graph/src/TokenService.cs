using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Identity.Client;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Abstractions.Authentication;
using Nito.AsyncEx;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Platform;

namespace Device.Graph
{
    // The Teams (Microsoft identity) sign-in of the Graph client: one MSAL public client app whose token cache is kept by
    // the TokenCacheProvider; silent refresh of the signed-in account, else the interactive sign-in.
    public class TokenService : IAuthenticationProvider
    {
        public AuthenticationResult _auth;
        private readonly AsyncLock _lock = new AsyncLock();
        private readonly IPublicClientApplication _client;
        private readonly string[] _scopes = Branding.Graph.Scopes.Value;

        public TokenService(TokenCacheProvider cache)
        {
            _client = PublicClientApplicationBuilder.Create(Branding.Graph.ClientId.Value).WithRedirectUri(Branding.Graph.RedirectUrl.Value).Build();
            _client.UserTokenCache.SetBeforeAccessAsync(async args =>
            {
                var raw = await cache.Read();
                if (raw != null) args.TokenCache.DeserializeMsalV3(raw);
            });
            _client.UserTokenCache.SetAfterAccessAsync(async args =>
            {
                if (args.HasStateChanged) await cache.Write(args.TokenCache.SerializeMsalV3());
            });
        }

        public async Task<AuthenticationResult> GetAuth(CancellationToken token = default)
        {
            using (await _lock.LockAsync())
            {
                await UiContext.ExecuteUiNonblockingAsync(async () =>
                {
                    Task<AuthenticationResult> authTask;
                    try
                    {
                        var account = _auth?.Account ?? (await _client.GetAccountsAsync()).FirstOrDefault();
                        authTask = account == null
                            ? _client.AcquireTokenInteractive(_scopes).ExecuteAsync(token)
                            : _client.AcquireTokenSilent(_scopes, account).ExecuteAsync(token);
                    }
                    catch (MsalUiRequiredException)
                    {
                        authTask = _client.AcquireTokenInteractive(_scopes).ExecuteAsync(token);
                    }
                    var ctTask = token.WhenCanceled();
                    if (await Task.WhenAny(ctTask, authTask) == ctTask) throw new AuthenticationTimeoutException();
                    _auth = await authTask;
                    return true;
                });
                return _auth;
            }
        }

        // The signed-in account's token (refreshed silently where needed) without any prompt; null when there is none.
        public async Task<AuthenticationResult> PeekAuth()
        {
            var account = _auth?.Account ?? (await _client.GetAccountsAsync()).FirstOrDefault();
            if (account == null) return null;
            try
            {
                return await _client.AcquireTokenSilent(_scopes, account).ExecuteAsync();
            }
            catch (MsalUiRequiredException)
            {
                return null;
            }
        }

        public async Task AuthenticateRequestAsync(RequestInformation request, Dictionary<string, object> additionalAuthenticationContext = null, CancellationToken cancellationToken = default)
        {
            var auth = await GetAuth(cancellationToken);
            request.Headers.Add("Authorization", "Bearer " + auth.AccessToken);
        }
    }
}
