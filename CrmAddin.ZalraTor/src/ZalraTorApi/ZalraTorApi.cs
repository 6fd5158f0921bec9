/*
 * Holds the call states, which are sent by name through ToString rather than by number, and the
 * string values posted as call type and command.
 */
namespace CrmAddin.ZalraTor.ZalraTorApi
{
	internal enum CallStat
	{
		Unknown = -1,
		Idle = 0,
		Offering = 1,
		Accepted = 2,
		Connected = 3,
		Proceeding = 4,
		OnHold = 5,
		Disconnected = 6
	};


	internal static class CallType
	{
		internal const string Inbound = "inbound";
		internal const string Outbound = "outbound";
	}


	internal static class Command
	{
		internal const string Incoming = "incomingCallEvent";
		internal const string StateChange = "callStateChangeEvent";
	}
}
