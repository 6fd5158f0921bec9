namespace Device.CalneTo.Client.SocketDTO
{
    // What a "call" socket event reports: the call reached a phone (Alerting) or otherwise moved on (Changed).
    public enum CallEvent
    {
        Changed,
        Alerting
    }
}
