using System;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.ZohoCreator
{
	/// <summary> Zoho Creator OAuth Constants </summary>
	internal static class ZohoCreatorOAuth
	{
		/// <summary> The Client id. </summary>
		internal static string? BrandingClientId => Branding.Current.TryGetString("CrmZohoCreatorClientIdString", out var clientId) ? clientId : null;
		/// <summary> The Client secret. </summary>
		internal static string? BrandingClientSecret => Branding.Current.TryGetString("CrmZohoCreatorClientSecretString", out var clientSecret) ? clientSecret : null;

		/// <summary> The required OAuth Scopes. </summary>
		internal static readonly string[] Scopes = new[]
		{
			"ZohoCreator.dashboard.READ", "ZohoCreator.meta.application.READ", "ZohoCreator.meta.form.READ", "ZohoCreator.report.READ", "ZohoCreator.form.CREATE",
		};
		/// <summary> The authorization server's endpoint </summary>
		/// <remarks>This endpoint is redefined after the authorization response is recieved.</remarks>
		internal static Uri AuthorizeUri = new Uri("https://accounts.zoho.com/oauth/v2/auth");

		/// <summary> The token request endpoint </summary>
		internal static Uri TokenUri = new Uri("https://accounts.zoho.com/oauth/v2/token");
	}
}
