using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.System.Ole;

namespace Windows.Win32.System.Com;

[StructLayout(LayoutKind.Sequential)]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.264+4d6898735f.RR")]
internal unsafe partial struct ELEMDESC
{
    public TYPEDESC tdesc;

    public _Anonymous_e__Union Anonymous;

    [StructLayout(LayoutKind.Explicit)]
    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.264+4d6898735f.RR")]
    internal unsafe partial struct _Anonymous_e__Union
    {
        [FieldOffset(0)]
        public IDLDESC idldesc;

        [FieldOffset(0)]
        public PARAMDESC paramdesc;
    }
}
