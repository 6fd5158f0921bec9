/*
 * Holds the launcher's stored settings with their defaults, plus the format names that the call
 * handler compares against TelephoneNumberFormat.
 */
using CrmAddin.Common.Settings;
using IXRIRIX.Common.Storage;

namespace CrmAddin.KeyStone
{
	internal class KeyStoneLauncherSettings : SettingsBase
	{
		internal static readonly string E164Format = "E.164";
		internal static readonly string DialFormat = "Dial string";
		internal static readonly string DisplayFormat = "Display format";
		internal static readonly string[] NumberFormats = new[] { E164Format, DialFormat, DisplayFormat };


		public string PopApp { get; set; }
		public string Url { get; set; }
		/// <summary>
		/// The default literal matches E164Format, so new settings use the E164 number.
		/// </summary>
		public string TelephoneNumberFormat { get; set; } = "E.164";
		/// <summary>
		/// Defaults accept both call states and both external directions.
		/// </summary>
		public Common.Events.EventSettings EventSettings { get; set; } = new Common.Events.EventSettings
		{
			CallTypes = new[] { "Ringing", "Connected" }, 
            CallDirections = new[] { "External inbound", "External outbound" }
		};

		protected override int CurrentVersion => 1;
	}
}
