/*
 * Holds the stored Bridge-IT options: connection values, event mode and filters, the match option,
 * and the delta link that the contact cursor resumes from.
 */
using CrmAddin.Common.Events;
using CrmAddin.Common.Settings;
using IXRIRIX.Common.Branding;

namespace CrmAddin.BridgeIt
{
	internal class BridgeItSettings : SettingsBase
	{
		internal const string Provider = "galnotec";
		internal const string NoEventsProvider = "galnotec-fake-events";
		public string Url { get; set; }
		public string ApiKey { get; set; }
		public string ClientId { get; set; }
		/// <summary>
		/// Events are on by default unless the branding flag is set.
		/// </summary>
		public bool UseEvents { get; set; } = !Branding.Addin.HideOnlyAwe.Value;
		public EventSettings EventSettings { get; set; } = new EventSettings
		{
			CallTypes = new string[] { nameof(EventCallType.Ringing), nameof(EventCallType.Completed), nameof(EventCallType.Connected), nameof(EventCallType.Missed) },
			Scope = "All",
			Direction = "All",
		};

		public bool PreventMultipleSearchResults { get; set; }

		/// <summary>
		/// When this is null, the cursor starts from a reset.
		/// </summary>
		public string NextDeltaLink { get; set; }
		protected override int CurrentVersion => 1;
	}
}
