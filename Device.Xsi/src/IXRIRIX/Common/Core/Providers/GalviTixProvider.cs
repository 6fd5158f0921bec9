/*
 * Supplies login credentials for a server by reusing an access token kept in preferences,
 * refreshing it when it is near expiry, and falling back to a full OAuth login when no usable
 * token remains. ProvideCredentials calls GetTokenAndUsernameFromPreferences, which first tries
 * TryRefreshToken and then checks the stored token by initializing the Xsi HTTP client with a user
 * profile request. If that check fails, the stored values are erased and an interactive OAuth flow
 * runs. ParseAndStoreResult turns each OAuth result into a token and username and writes the
 * token, refresh token and expiry back under the same keys and tag, so later calls read them.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core.Providers;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Utils;

namespace IXRIRIX.Common.Core.Providers
{
	using Preferences = IXRIRIX.Common.Preferences.Preferences;
	using Branding = IXRIRIX.Common.Branding.Branding;
	
	public class GalviTixProvider : ICredentialsProvider2, IProvider, IDisposable
	{
		private  HttpClient _httpClient = HttpClientFactory.Default.CreateHttpClient(null);

		public static void EraseToken()
		{
			Preferences.Default.SetString("Login.AccessToken", null, " GalviTix");
			Preferences.Default.SetString("Login.RefreshToken", null, " GalviTix");
			Preferences.Default.SetString("Login.ExpiresAt", null, " GalviTix");
		}

		/// <summary>
		/// Returns false with no network call when no expiry is stored or more than five minutes
		/// remain. For an expiry of 12:00, a call at 11:54 returns false and a call at 11:56
		/// requests a refresh.
		/// </summary>
		public static async Task<bool> TryRefreshToken()
		{
			string oldRefreshToken = Preferences.Default.GetString("Login.RefreshToken", " GalviTix");
			DateTime? oldExp = Preferences.Default.GetDateTime("Login.ExpiresAt", " GalviTix");
			if (!oldExp.HasValue)
			{
				return false;
			}
			DateTime utcNow = DateTime.UtcNow;
			DateTime value = oldExp.Value;
			TimeSpan? val = TimeSpan.FromMinutes(5.0);
			if (utcNow < value.Subtract(val.Value))
			{
				return false;
			}
			OAuthParams paramz = OAuthParams.FromBranding();
			paramz.State = Guid.NewGuid().ToString();
			paramz.RandomizePkceVerifier();
			OAuthResult result = await OAuthProvider.Default.RequestRefreshToken(paramz, oldRefreshToken);
			// A null result throws here; GetTokenAndUsernameFromPreferences catches it and erases
			// the stored token.
			ParseAndStoreResult(result);
			return true;
		}

		/// <summary>
		/// Stores the id_token, not an access token field, as the token value, and requires an
		/// email claim in it. Each check throws before anything is written, so a bad result leaves
		/// the earlier preferences untouched.
		/// </summary>
		private static(AccessToken,string)ParseAndStoreResult(OAuthResult oauth) {
      if (oauth == null) {
        throw new UserFriendlyException("Failed to perform login");
      }
      string token = oauth.Json.Value<string>("id_token");
      if (token.IsNullOrEmpty()) {
        throw new InvalidOperationException("Token is missing");
      }
      AccessToken at = new AccessToken(token, oauth.RefreshToken, TimeSpan.FromSeconds(oauth.ExpiresIn));
      JwtSecurityToken decoded = JwtUtils.Parse(token);
      string username = decoded.Payload["email"].ToString();
      if (username.IsNullOrEmpty()) {
        throw new InvalidOperationException("E-mail is missing from the JWT payload");
      }
      Preferences.Default.SetString("Login.AccessToken", at.Value, " GalviTix");
      Preferences.Default.SetString("Login.RefreshToken", at.RefreshToken, " GalviTix");
      Preferences.Default.SetDateTime("Login.ExpiresAt", at.ExpiresAt, " GalviTix");
      return (at, username);
    }

		public const string ProviderId = "GalviTixProvider";

		private const int BeforeExpiresMinutes = 5;

		public const string Tag = " GalviTix";

		private const string Path = "/public";

		public string Id => ProviderId;

		public static async Task<(AccessToken,string)>GetTokenAndUsernameFromPreferences(string server, CancellationToken ct = default) {
      Logger.Trace("");
      try {
        await TryRefreshToken();
      } catch (Exception excep) {
        Logger.Warning("Failed to refresh the access token: " + excep.Message);
        EraseToken();
      }
      string token = Preferences.Default.GetString("Login.AccessToken", " GalviTix");
      string refreshToken = Preferences.Default.GetString("Login.RefreshToken", " GalviTix");
      // A missing expiry becomes DateTime.MaxValue, so that token is not treated as expired here.
      DateTime exp = Preferences.Default.GetDateTime("Login.ExpiresAt", " GalviTix") ?? DateTime.MaxValue;
      AccessToken at = new AccessToken(token, refreshToken, exp);
      // Any failure while parsing the token or requesting the profile is swallowed, which leads to
      // the erase and full login below.
      if (!at.Value.IsNullOrEmpty()) {
        try {
          string username = JwtUtils.Parse(token).Payload["email"].ToString();
          await global::Device.Xsi.Client.Http.XsiHttpClient.InitializeWith<global::Device.Xsi.Client.Profile>((global::Device.Xsi.Client.Http.XsiHttpClient client) => client.GetUserProfile(), username, null, token, server, Branding.Xsi.XsiEventsUrl.Value, Branding.Xsi.UserAgent, 2, null, null, "/public");
          return (at, username);
        } catch {
        }
      }
      // Clearing first means a stale token is not read again if the login below fails.
      EraseToken();
      OAuthParams paramz = OAuthParams.FromBranding();
      paramz.State = Guid.NewGuid().ToString();
      // Each attempt gets a fresh state value and PKCE verifier.
      paramz.RandomizePkceVerifier();
      OAuthResult oauth = await OAuthProvider.Default.PerformOAuth(null, null, paramz, OAuthResponseMethod.FormPost, ct);
      return ParseAndStoreResult(oauth);
    }

		public async Task<LoginCredentials> ProvideCredentials(CredentialsProvider2Options options) {
      Logger.Trace("options:" + options.VerboseDescription());
      (AccessToken token, string username) = await GetTokenAndUsernameFromPreferences(options.Credentials.ServerOrDefault, options.CancellationToken);
      // The "/public" path matches the one passed to the client initialization above.
      return new LoginCredentials {
        AccessTokenProviderId = Id,
        AccessToken = token,
        Username = username,
        Server = options.Credentials.ServerOrDefault,
        Path = "/public"
      };
    }

		public void Dispose()
		{
			_httpClient.Dispose();
		}
	}
}
