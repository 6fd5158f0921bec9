namespace IXRIRIX.Presentation.Services
{
    // How a call history entry is shown: answered in or out, missed, or none of these (All).
    public enum CallHistoryDirection
    {
        All,
        Inbound,
        Outbound,
        Missed,
        NoAnsAnyDevice
    }
}
