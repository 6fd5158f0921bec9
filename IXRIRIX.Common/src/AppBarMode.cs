namespace IXRIRIX.Common
{
    public enum AppBarMode
    {
        None,
        DialingUsingCallback
    }
}
