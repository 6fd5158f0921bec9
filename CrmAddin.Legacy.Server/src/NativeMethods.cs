using System;
using System.Runtime.InteropServices;

namespace CrmAddin.Legacy.Server;

internal static class NativeMethods
{
    [DllImport("user32.dll")]
    internal static extern bool DestroyIcon(IntPtr handle);
}
