using System.Runtime.InteropServices;

namespace IXRIRIX.Common.Windows.Native
{
    // user32 GetLastInputInfo's result: the tick count of the last keyboard or mouse input.
    [StructLayout(LayoutKind.Sequential)]
    public struct LASTINPUTINFO
    {
        public uint cbSize;
        public uint dwTime;
    }
}
