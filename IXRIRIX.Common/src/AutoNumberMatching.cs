namespace IXRIRIX.Common
{
    // How automatic number presentation picks the outgoing number.
    public enum AutoNumberMatching
    {
        SameAreaCode,
        FirstInLine
    }
}
