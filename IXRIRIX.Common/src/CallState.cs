namespace IXRIRIX.Common
{
    // Canonical call states (see Call's state maps); devices translate their own states into these.
    public enum CallState
    {
        None = 0,
        Dialtone,
        Dialing,
        Dialback,
        Network,
        Ringback,
        Busy,
        Connected,
        Conferenced,
        Held,
        HeldXfer,
        Park,
        Ringing,
        Disconnected,
        Transfering,
        // Not a state: an update that leaves the current state as it is.
        Update,
        // The call was handed on by a completed transfer.
        Transferred
    }
}
