namespace IXRIRIX.Common.Windows.Native
{
    // Win32 window message numbers.
    public enum WM : uint
    {
        WM_SIZING = 0x0214
    }
}
