/*
 * Groups the OAuth settings: a fixed localhost redirect URI, the client id and secret taken from
 * the current branding with fallback strings, and the scopes requested.
 */
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.ZohoRecruit
{
	internal static class OAuthDetails
	{
		internal const string GlobalRedirectUri = "http://localhost/";

        /// <summary>
        /// Expression-bodied, so branding is queried again on every read rather than cached.
        /// </summary>
        internal static string BrandingClientId => Branding.Current.TryGetStringOrDefault("CrmZohoRecruitClientIdString", "YOUR_CLIENT_ID");

        internal static string BrandingClientSecret => Branding.Current.TryGetStringOrDefault("CrmZohoRecruitClientSecretString", "YOUR_CLIENT_SECRET");

        internal static readonly string[] Scope = new string[] {
            "ZohoRecruit.settings.read",
            "ZohoRecruit.modules.all",
            "ZohoSearch.securesearch.READ",
			"ZohoRecruit.org.read"
		};
	}
}
