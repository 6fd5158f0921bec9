/*
 * Builds the OAuth client and the HTTP handler used to call the CRM API. CreateOAuthClient sets up
 * an authorization-code flow against fixed endpoints, restores saved tokens from JSON text and
 * points the redirect at the add-in's web server; CreateAuthorizingHandler wraps a logging handler
 * so each request carries a bearer token taken from that client.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;

namespace CrmAddin.Teamleader
{
	internal static class TeamleaderOAuth
	{
		private static readonly Uri AuthUri = new Uri("https://focus.teamleader.eu/oauth2/authorize"); 
		private static readonly Uri TokenUri = new Uri("https://focus.teamleader.eu/oauth2/access_token"); 

		internal static OAuthClient CreateOAuthClient(TeamleaderAddin addin, string clientId, string clientSecret, string tokens = null)
		{
			// Null tokens leave the client without tokens; otherwise the text must parse as a JSON
			// object. RedirectUri runs while the client is built, so a web server without an https
			// address makes this call throw.
			var oa = new OAuthClient(addin.GetDescription(), addin.GetIcons(), RefreshRequired)
			{
				AuthorizationEndpoint = AuthUri,
				ClientId = clientId,
				ClientSecret = clientSecret,
				GrantType = "authorization_code",
				TokenEndpoint = TokenUri,
				Tokens = (tokens == null) ? null : new OAuthResult(null, Newtonsoft.Json.Linq.JObject.Parse(tokens)),
				ResponseMethod = OAuthResponseMethod.Query,
				WebServer = addin.WebServer,
				RedirectEndpoint = RedirectUri(addin.WebServer?.BaseUris),
			};

			return oa;
		}

		internal static AuthorizingHandler CreateAuthorizingHandler(HttpClientHandler innerHandler, TeamleaderAddin addin, OAuthClient oauth)
		{
			return new AuthorizingHandler(
				addin.CreateLoggingHttpHandler(innerHandler),
				oauth.RetryRequired,
				oauth.GetAccessTokenAsync,
				"Bearer"
			);
		}

		private static Uri RedirectUri(string[] baseUris)
		{
			var baseUri = baseUris?.FirstOrDefault(u => u.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
				?? throw new InvalidOperationException("API must be enabled with secure mode");

			if(!baseUri.EndsWith("/", StringComparison.Ordinal))
				baseUri += "/";

			return new Uri(baseUri + "teamleader");
		}

		// Return true if the response indicates the need for a (new) access token, but
		// currently the response is always accepted, unless the access token expired.
		private static Task<bool> RefreshRequired(HttpResponseMessage response, CancellationToken cancellationToken)
		{
			// Any status other than 401 is accepted as is.
			return Task.FromResult(response.StatusCode == HttpStatusCode.Unauthorized);
		}
	}
}
