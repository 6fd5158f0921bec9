namespace IXRIRIX.Common
{
    public enum AndroidHandleSystemRequests
    {
        Always
    }
}
