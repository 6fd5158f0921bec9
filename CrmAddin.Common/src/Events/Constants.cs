/*
 * String constants for call event types, scopes and directions. Values are readable text, some
 * with spaces, so any comparison has to match these exact strings.
 */
namespace CrmAddin.Common.Events {
	public static class EventCallType {
		public const string Ringing = "Ringing";
		public const string Connected = "Connected";
		public const string Completed = "Completed";
		public const string Missed = "Missed";
	}

	public static class EventScope {
		public const string All = "All";
		public const string Internal = "Internal";
		public const string External = "External";
	}

	public static class EventDirection {
		public const string None = "None";
		public const string Inbound = "Inbound";
		public const string Outbound = "Outbound";
		public const string All = "All";

		/// <summary>
		/// These values combine a scope with a direction, so a single string carries both.
		/// </summary>
		public const string ExternalInbound = "External inbound";
		public const string ExternalOutbound = "External outbound";
		public const string InternalAny = "Internal (any direction)";
		public const string Meeting = "Meeting";

		// A direction could not be determined.
		public const string Unknown = "Unknown";

		// A call without a direction.
		public const string NoDirection = "No direction";
	}
}
