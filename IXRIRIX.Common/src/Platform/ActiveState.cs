namespace IXRIRIX.Common.Platform
{
    // Which devices an enumeration returns.
    public enum ActiveState
    {
        Active
    }
}
