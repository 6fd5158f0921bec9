/*
 * Holds the addin's persisted settings, derives the service URLs from Host and exposes the current
 * tokens from the stored OAuth reply.
 */
using System;
using Newtonsoft.Json.Linq;
using CrmAddin.Common.Events;
using CrmAddin.Common.Settings;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.ZalraTor
{
	internal class ZalraTorSettings : SettingsBase
	{
		internal string EventReceiverUrl => (Host.Contains("://") ? string.Empty : "https://") + Host.AddSuffix("/") + "cli-server/api/v2/event_receiver";
		internal string TokenUrl => (Host.Contains("://") ? string.Empty : "https://") + Host.AddSuffix("/") + "api/oauth2/token";
		internal string RefreshUrl => TokenUrl + "/refresh";


		// Adapter
		public string Host { get; set; }
		public bool UseE164Format { get; set; }

		// Client
		public string ClientId { get; set; }
		public string ClientSecret { get; set; }

		// Call info
		public string AppName { get; set; } = "MDC_FutureCLIManager_v6";
		public string AppVersion { get; set; } = "Ux_v6";

		// OAuth
		public string OAuthKey { get; set; }
		public JObject OAuthJson { get; set; }
		/// <summary>
		/// Returns an empty string when no reply is stored or the key is absent, which the addin
		/// treats as having no token.
		/// </summary>
		internal string CurrentAccessToken => (string)OAuthJson?["access_token"] ?? string.Empty;
		internal string CurrentRefreshToken => (string)OAuthJson?["refresh_token"] ?? string.Empty;

		// Event
		protected override int CurrentVersion => 1;
		public EventSettings EventSettings { get; set; } = new EventSettings
		{
			CallTypes = new[] { "Ringing", "Completed", "Connected", "Missed" },
			Direction = "All",
			Scope = "All"
		};
	}
}
