/*
 * Stored addin settings: the API key and the event filters, whose default directions select
 * external calls both ways.
 */
using CrmAddin.Common.Events;
using CrmAddin.Common.Settings;

namespace CrmAddin.MobileServiceCloud
{
	internal class MobileServiceCloudSettings : SettingsBase
	{
		protected override int CurrentVersion { get; } = 1;

		public string ApiKey { get; set; }
		public EventSettings EventSettings { get; set; } = new EventSettings
		{
			CallTypes = new [] { "Completed", "Connected" },
			CallDirections = new[] { "External inbound", "External outbound" },
		};
	}
}
