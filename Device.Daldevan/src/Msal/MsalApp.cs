/*
 * Obtains Microsoft identity tokens through MSAL for a public client, reusing a known account when
 * possible and signing in interactively otherwise. GetAuth runs under an async writer lock, so
 * only one acquisition runs at a time, and it does its work through the UI context because
 * interactive sign-in shows UI. With a token provider, MSAL's cache hooks load the serialized
 * cache before each access and save it after changes. The last result is kept in _auth, and its
 * account is preferred on the next call.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Identity.Client;
using Nito.AsyncEx;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace Device.Daldevan.Msal
{
    public class MsalApp
    {
        /// <summary>
        /// Holds the latest result; GetAuth overwrites it and returns it.
        /// </summary>
        public AuthenticationResult _auth;
        private readonly AsyncReaderWriterLock _lock = new AsyncReaderWriterLock();

        /// <summary>
        /// Built without a token provider, so no cache hooks are registered; splitting on a comma
        /// gives a one-element scope array.
        /// </summary>
        public static MsalApp Test()
        {
            return new MsalApp(
                "00000000-0000-0000-0000-000000000000",
                "http://localhost",
                "00000000-0000-0000-0000-000000000000/.default".Split(','),
                null
            );
        }
        
        public static MsalApp FromGraphBranding(ITokenProvider tokenProvider)
        {
            return new MsalApp(
                Branding.Graph.ClientId.Value,
                Branding.Graph.RedirectUrl.Value,
                Branding.Graph.Scopes.Value,
                tokenProvider
                );
        }

        private MsalApp(string clientId, string redirectUrl, string[] scopes,
            ITokenProvider tokenProvider = null)
        {
            Client = PublicClientApplicationBuilder.Create(clientId)
                .WithRedirectUri(redirectUrl)
                .Build();

            Scopes = scopes;

            if (tokenProvider != null)
            {
                TokenProvider = tokenProvider;
                Client.UserTokenCache.SetBeforeAccessAsync(BeforeAccessNotification);
                Client.UserTokenCache.SetAfterAccessAsync(AfterAccessNotification);
            }
        }

        public IPublicClientApplication Client { get; }
        public ITokenProvider TokenProvider { get; }
        public string[] Scopes { get; }


        public interface ITokenProvider
        {
            Task WriteToken(byte[] bytes);
            Task<byte[]> ReadToken();
        }

        public async Task<AuthenticationResult> GetAuth(CancellationToken token = default)
        {
            using (await _lock.WriterLockAsync())
            {
                await UiContext.ExecuteUiNonblockingAsync(async () =>
                {
                    Task<AuthenticationResult> authTask = null;

                    try
                    {
                        // Prefers the account from the last result, then the first account MSAL
                        // knows; none means an interactive sign-in.
                        var account = _auth?.Account ??
                                      (await Client.GetAccountsAsync()).FirstOrDefault();
                        // The silent call is awaited inside the try so a MsalUiRequiredException
                        // reaches the catch; the interactive task is only started here and awaited
                        // below.
                        authTask = account == null
                            ? Client.AcquireTokenInteractive(Scopes).ExecuteAsync(token)
                            : Task.FromResult(await Client.AcquireTokenSilent(Scopes, account).ExecuteAsync(token));
                    }
                    catch (MsalUiRequiredException)
                    {
                        authTask = Client.AcquireTokenInteractive(Scopes).ExecuteAsync(token);
                    }

                    if (authTask != null)
                    {
                        // Races the auth task against cancellation; if the token fires first, an
                        // AuthenticationTimeoutException is thrown and the auth task is left
                        // unawaited.
                        var ctTask = token.WhenCanceled();
                        var res = await Task.WhenAny(ctTask, authTask);
                        if (res == ctTask) throw new AuthenticationTimeoutException();

                        _auth = await authTask;
                    }

                    return true;
                });

                // Read while the writer lock is still held, so a concurrent call cannot replace it
                // first.
                return _auth;
            }
        }

        private async Task BeforeAccessNotification(TokenCacheNotificationArgs args)
        {
            // A null from the provider leaves MSAL's in-memory cache as it is.
            if (TokenProvider is null) return;
            var raw = await TokenProvider.ReadToken();
            if (raw != null) args.TokenCache.DeserializeMsalV3(raw);
        }

        private async Task AfterAccessNotification(TokenCacheNotificationArgs args)
        {
            // Writes back only when MSAL reports the cache changed.
            if (args.HasStateChanged && TokenProvider != null)
            {
                await TokenProvider.WriteToken(args.TokenCache.SerializeMsalV3());
            }
        }
    }
}
