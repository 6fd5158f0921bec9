namespace IXRIRIX.Common.Windows.Native
{
    // The nCmdShow values of ShowWindow.
    public enum ShowWindowCmd
    {
        Hide = 0
    }
}
