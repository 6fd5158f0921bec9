/*
 * Translates the shared CallState into the status string sent as Call.Status.
 */
namespace CrmAddin.BridgeIt.BridgeItApi
{
    using IXRIRIX.Common;

    internal static class CallStatus
    {
        internal const string Ringing = "RINGING";
        internal const string Connected = "CONNECTED";
        internal const string Disconnected = "DISCONNECTED";
        internal const string Held = "HOLD";
        internal const string Dialing = "DIALING";

        /// <summary>
        /// Several states collapse together: Held, HeldXfer and Park become HOLD, and Busy becomes
        /// DISCONNECTED. Setup states such as Dialing, Ringback, Network and Dialtone report
        /// RINGING, so Dialing is never returned by this method. Unlisted states give null.
        /// </summary>
        internal static string GetStatus(CallState callState)
        {
            switch (callState)
            {
                case CallState.Ringing:
                    return Ringing;
                case CallState.Connected:
                    return Connected;
                case CallState.Held:
                case CallState.HeldXfer:
                case CallState.Park:
                    return Held;
                case CallState.Disconnected:
                case CallState.Busy:
                    return Disconnected;
                case CallState.Dialing:
                case CallState.Ringback:
                case CallState.Network:
                case CallState.Dialtone:
                    return Ringing;
                default:
                    return null;
            }
        }
    }
}
