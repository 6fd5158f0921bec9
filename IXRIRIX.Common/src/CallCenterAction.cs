namespace IXRIRIX.Common
{
    // What an agent asks of a call center: join or leave it, or request assistance.
    public enum CallCenterAction
    {
        Join,
        Assist
    }
}
