/*
 * Runs XSI requests for each login through one cached XsiHttpClient per user and server, and
 * fetches a bearer token when credentials are requested. Execute is the shared path: it builds a
 * lowercase user-and-server key and creates the client under a per-key async lock, so concurrent
 * first calls for one login build only one client. Traffic from every client goes to DataLogger.
 * ProvideCredentials stores the token in preferences under that same key, so later logins skip the
 * token request. The HttpClient for token requests is created lazily on first use.
 */
namespace Device.Xsi
{
	using Client;
	using Client.Http;
	using System;
	using System.Collections.Concurrent;
	using System.Net.Http;
	using System.Text;
	using System.Threading.Tasks;
	using IXRIRIX.Common;
	using IXRIRIX.Common.Branding;
	using IXRIRIX.Common.Core;
	using IXRIRIX.Common.Extensions;
	using IXRIRIX.Common.Logging;
	using IXRIRIX.Common.Misc;
	using IXRIRIX.Common.Networking;
	using IXRIRIX.Common.Preferences;
	using IXRIRIX.Common.Utils;


	public class HttpXsiProvider : XsiProvider, ICredentialsProvider, IDisposable
	{
		/// <summary>
		/// Cached clients keyed by CreateKey(creds); an entry is added only while its key's lock is
		/// held.
		/// </summary>
		private readonly ConcurrentDictionary<string, XsiHttpClient> _clients = new ConcurrentDictionary<string, XsiHttpClient>();
		private readonly AsyncDuplicateLock _clientsLock = new AsyncDuplicateLock();
		/// <summary>
		/// Used only by ProvideCredentials.
		/// </summary>
		private Lazy<HttpClient> _httpClient = new Lazy<HttpClient>(() => HttpClientFactory.Default.CreateHttpClient(null));


		public HttpXsiProvider() : base("HttpXsiProvider")
		{
		}

		private static string CreateKey(LoginCredentials creds)
		{
			// Lowercased so "Bob" and "bob" on one server share a client and a stored token.
			return (creds.Username + "_" + creds.ServerOrDefault).ToLower();
		}

		/// <summary>
		/// Runs callback against the cached client for creds, creating the client first if none
		/// exists.
		/// </summary>
		private async Task<T> Execute<T>(LoginCredentials creds, Func<XsiHttpClient, Task<T>> callback)
		{
			var key = CreateKey(creds);
			XsiHttpClient xsi;
			using (await _clientsLock.LockAsync(key))
			{
				if (!_clients.TryGetValue(key, out xsi))
				{
					// InitializeWith receives the callback and returns a pair: the callback's
					// result for this first request, and the new client. So the first call's
					// result comes from initialization, and callback is not run a second time.
					var res = await XsiHttpClient.InitializeWith(callback, creds.Username, creds.Password, creds.AccessToken?.Value, creds.ServerOrDefault, Branding.Xsi.XsiEventsUrl.Value, Branding.Xsi.UserAgent, maxRedirects: 2, path: creds.Path);
					res.Item2.Request += OnRequest;
					res.Item2.Response += OnResponse;
					_clients[key] = res.Item2;
					return res.Item1;
				}
			}
			// Reached only when a client was cached; the lock is already released, so calls on an
			// existing client can overlap.
			return await callback(xsi);
		}

		private void OnResponse(object sender, Client.EventArgs.HttpDataEventArgs e)
		{
			DataLogger.Log("HttpXsiProvider", DataDirection.Received, e.Data);
		}

		private void OnRequest(object sender, Client.EventArgs.HttpDataEventArgs e)
		{
			DataLogger.Log("HttpXsiProvider", DataDirection.Sent, e.Data);
		}

		public override Task ChangePassword(LoginCredentials creds, string oldPassword, string newPassword)
		{
			return Execute(creds, async xsi =>
			{
				await xsi.ChangePassword(oldPassword, newPassword);
				// Runs only after the server call succeeds; if ChangePassword throws, the stored
				// password is left as it was.
				Preferences.Default.SetEncryptedString(PreferencesKey.LoginNewPassword, newPassword);
				return true;
			});
		}

		protected override Task<Services> InnerGetServices(LoginCredentials credentials)
		{
			return Execute(credentials, xsi => xsi.GetServices());
		}

		protected override Task<Versions> InnerGetVersions(LoginCredentials credentials)
		{
			return Execute(credentials, xsi => xsi.GetVersions());
		}

		protected override Task<T> InnerFetchService<T>(LoginCredentials credentials, string service)
		{
			return Execute(credentials, xsi => xsi.FetchServiceAs<T>(service));
		}

		protected override Task<AccessDevices1> InnerGetDeviceProfiles(LoginCredentials credentials)
		{
			return Execute(credentials, xsi => xsi.GetDeviceProfile());
		}

		protected override Task<Profile> InnerGetUserProfile(LoginCredentials credentials)
		{
			return Execute(credentials, xsi => xsi.GetUserProfile());
		}

		private static string CreateKey(string username, string server)
		{
			var key = (username + "_" + server).ToLower();
			// The whole string is lowercased, so the result starts with "xsi_" followed by the hex
			// SHA-1 of the lowercased "user_server".
			return ("Xsi_" + key.Sha1()).ToLower();
		}

		public async Task<LoginCredentials> ProvideCredentials(LoginCredentials creds, string providerId, bool auto)
		{
			var prefTag = CreateKey(creds);
			var accessToken = Preferences.Default.GetString(PreferencesKey.LoginAccessToken, prefTag, limit: 0);
			// Only an empty stored value triggers a request; once stored, a token is reused until
			// the preference is cleared.
			if (accessToken.IsNullOrEmpty())
			{
				var server = creds.ServerOrDefault;
				var bldr = new UriBuilder(server)
				{
					Path = "authService/token"
				};
				var url = bldr.ToString();

				var headers = DictionaryUtils.CreateStringDictionaryAndAdd("X-BroadWorks-Protocol-Version", "1.0").AddInline("Authorization", "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(creds.Username + ":" + creds.Password)));
				var str = await _httpClient.Value.GetForResultAsString(url, headers);
				var res = Newtonsoft.Json.Linq.JToken.Parse(str);
				// Expects a JSON body shaped like {"token":{"bearer":"..."}}; any other shape
				// throws before anything is stored.
				accessToken = res["token"].Value<string>("bearer");
				Preferences.Default.SetString(PreferencesKey.LoginAccessToken, accessToken, prefTag, limit: 0);
			}
			// Clones creds so the caller's object never gets the token.
			var newCreds = (LoginCredentials)creds.Clone();
			newCreds.AccessToken = AccessToken.Permanent(accessToken);
			return newCreds;
		}

		public void Dispose()
		{
			if (_httpClient.IsValueCreated) _httpClient.Value.Dispose();
		}
	}
}
