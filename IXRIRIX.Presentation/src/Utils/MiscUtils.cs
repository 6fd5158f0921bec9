/*
 * Opens the branded call settings portal in the system browser and signs in by posting the stored
 * username and password as form data. If no portal address is known, it opens the configured login
 * server URL instead.
 */
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Utils;

namespace IXRIRIX.Presentation.Utils
{
	public static class MiscUtils
	{
		/// <summary>
		/// Returns false only when the feature is switched off, or when neither a portal URL nor a
		/// login server is configured; every other path opens a page and returns true.
		/// </summary>
		public static bool TryOpenVelnoRelCallSettings(string fqdn = null)
		{
			if (!Branding.General.CallSettingsVelnoRelEnabled.Value)
				return false;
			// An explicit fqdn argument overrides the branded URL.
			var url = fqdn ?? Branding.VelnoRel.CallSettingsUrl.Value;
			if (url.IsNullOrEmpty())
			{
				if (!Branding.Login.Server.Value.IsNullOrEmpty())
				{
					Platform.Current.OpenUrlInBrowser(Branding.Login.Server.Value);
					return true;
				}
				else
					return false;
			}
			if (!url.StartsWith("https://", System.StringComparison.OrdinalIgnoreCase)
				&& !url.StartsWith("http://", System.StringComparison.OrdinalIgnoreCase))
				url = "https://" + url;
			if (!url.EndsWith("/portal/login/login", System.StringComparison.OrdinalIgnoreCase))
				url += "/portal/login/login";
			// The username may be stored encrypted or in plain form. The password lookup is passed
			// true as its second argument.
			var username = Preferences.Default.TryGetEncryptedOrUnencryptedString((PreferencesKey)"Login.Username");
			var password = Preferences.Default.GetEncryptedOrLegacyStringOrDie((PreferencesKey)"Login.Password", true);
			IXRIRIX.Common.Utils.MiscUtils.OpenBrowserWithFormData(url,
				DictionaryUtils.CreateDictionaryAndAdd("_method", "POST")
					.AddInline("data[Login][vendor]", "")
					.AddInline("data[Login][id_token]", "")
					.AddInline("data[Login][username]", username)
					.AddInline("data[Login][password]", password),
				"temp.html");
			return true;
		}

	}
}
