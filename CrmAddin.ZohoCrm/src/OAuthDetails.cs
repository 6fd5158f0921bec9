/*
 * Holds the OAuth client settings for Zoho CRM: ids, secrets and redirect URIs for a global client
 * and an older client, plus the comma-separated scope list. The client id and secret can also come
 * from the current branding. GetOldSecret picks the older client's secret by location key.
 */
using System.Collections.Generic;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.ZohoCrm
{
	static class OAuthDetails
	{
		internal const string GlobalClientId = "<GLOBAL_CLIENT_ID>";
		internal const string GlobalSecret = "<GLOBAL_CLIENT_SECRET>";
		internal const string GlobalRedirectUri = "http://localhost/";
		internal const string OldClientId = "<OLD_CLIENT_ID>";
		internal const string OldEUSecret = "<OLD_EU_CLIENT_SECRET>";
		internal const string OldUSSecret = "<OLD_US_CLIENT_SECRET>";
		internal const string OldRedirect = "https://localhost.addin.example:21083/zoho/";
		internal const string Scope = "ZohoCRM.settings.fields.READ,ZohoCRM.modules.ALL,ZohoCRM.org.READ,ZohoCRM.coql.READ";

		internal static string BrandingClientId => IXRIRIX.Common.Branding.Branding.Current.TryGetStringOrDefault("CrmZohoCrmClientIdString", "<BRANDING_CLIENT_ID>");

		internal static string BrandingClientSecret => IXRIRIX.Common.Branding.Branding.Current.TryGetStringOrDefault("CrmZohoCrmClientSecretString", "<BRANDING_CLIENT_SECRET>");

		private static readonly Dictionary<string, string> _oldSecrets = new Dictionary<string, string>
		{
			{"eu", "<OLD_EU_CLIENT_SECRET>"},
			{"us", "<OLD_US_CLIENT_SECRET>"},
		};

		internal static string GetOldSecret(string location)
		{
			// The lookup is case-sensitive, so "eu" matches while "EU" or any unknown location
			// falls back to the US secret. A null location makes TryGetValue throw.
			return _oldSecrets.TryGetValue(location, out var value) ? value : OldUSSecret;
		}
	}
}
