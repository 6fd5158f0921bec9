namespace IXRIRIX.Common
{
    public enum CallDirection
    {
        None = 0,
        Unknown,
        Incoming,
        Outgoing,
        Internal,
        Meeting
    }
}
