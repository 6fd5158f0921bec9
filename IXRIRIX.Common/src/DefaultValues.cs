/*
 * Default settings held as compile-time constants and nested by area: synchronization, login,
 * audio, dialing, presence, misc and configuration items. Because each value is const, it is
 * copied into every assembly that references it when that assembly compiles. A changed default
 * therefore takes effect there only after that assembly is rebuilt.
 */
namespace IXRIRIX.Common
{
	public static class DefaultValues
	{
		/// <summary>
		/// Contact sync is off by default and leaves out the dial-through prefix.
		/// </summary>
		public static class Synchronization
		{
			public const SyncContactMethod SyncContactMethod = IXRIRIX.Common.SyncContactMethod.None;
			public const bool IncludeDialThroughPrefix = false;
		}

		/// <summary>
		/// Several preference defaults are not the zero member of their enum, for example
		/// NoiseReduction.Low (1) or PresenceGroupBy.Department (1). A zero-initialized field
		/// therefore does not equal its default.
		/// </summary>
		public static class Preferences
		{
			public static class Login
			{
				public const ConnectionMethod ConnectionMethod = IXRIRIX.Common.ConnectionMethod.Http;
				public const DirectoryMode DirectoryMode = IXRIRIX.Common.DirectoryMode.AutoDetect;
            }

			public static class Audio
			{
				public const EchoCancellation EchoCancellation = IXRIRIX.Common.EchoCancellation.Medium;
				public const NoiseReduction NoiseReduction = IXRIRIX.Common.NoiseReduction.Low;
				public const AutoGain AutoGain = IXRIRIX.Common.AutoGain.Medium;
            }

			public static class Dialing
			{
				/// <summary>
				/// Mobile defaults to Automatic (2), while RemoteModeDekstop uses Always (0).
				/// </summary>
				public const RemoteMode RemoteModeMobile = IXRIRIX.Common.RemoteMode.Automatic;
				public const RemoteMode RemoteModeDekstop = IXRIRIX.Common.RemoteMode.Always;
				public const string DialThroughAccessNumber = "";
				public const AndroidHandleSystemRequests AndroidHandleSystemRequests = IXRIRIX.Common.AndroidHandleSystemRequests.Always;
            }

			public static class Presence
			{
				public const bool IsCallCenterView = false;
				public const PresenceGroupBy GroupBy = PresenceGroupBy.Department;
				public const PresenceSortBy SortBy = PresenceSortBy.Name;
				public const ShowContactMethod ShowContactMethod = IXRIRIX.Common.ShowContactMethod.Click;
            }

			public static class Misc
			{
				public const bool UseProxy = true;
				public const bool IgnoreInvalidCertificates = false;
                public const IXRIRIX.Common.Localization.Language Language = IXRIRIX.Common.Localization.Language.AutoDetect;
			}
		}

		/// <summary>
		/// Defaults for configuration items: mostly on/off switches, plus an app bar mode, a number
		/// matching mode and a PreviewWindowTtl of 10.
		/// </summary>
		public static class ConfigurationItems
		{
			public const bool UseAutomaticNumberCorrection = true;
			public const AppBarMode AppBarMode = IXRIRIX.Common.AppBarMode.None;
            public const bool ToolBarAlwaysOnTop = true;
			public const bool ShowCallPaneForNotifications = false;
			public const bool ShowPreviewForCallNotifications = true;
			public const bool ShowPreviewForMessageNotifications = true;
			public const bool PreferEditAction = false;
			public const int PreviewWindowTtl = 10;
			public const bool AutoNumberPresentationEnabled = false;
            public const AutoNumberMatching AutoNumberMatchingMode = AutoNumberMatching.SameAreaCode;
            public const bool TeamsIntegrationEnabled = false;
            public const bool WebexIntegrationEnabled = false;
            public const bool PreviewWindowAlwaysOnTop = true;
			public const bool ShowPreviewForMissedCalls = true;
            public const bool AutomaticOffhookDialingEnabled = false;
        }
	}
}
