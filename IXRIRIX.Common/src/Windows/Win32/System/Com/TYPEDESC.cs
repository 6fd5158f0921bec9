using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.System.Ole;
using Windows.Win32.System.Variant;

namespace Windows.Win32.System.Com;

[StructLayout(LayoutKind.Sequential)]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.264+4d6898735f.RR")]
internal unsafe partial struct TYPEDESC
{
    public _Anonymous_e__Union Anonymous;

    public VARENUM vt;

    [StructLayout(LayoutKind.Explicit)]
    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.264+4d6898735f.RR")]
    internal unsafe partial struct _Anonymous_e__Union
    {
        [FieldOffset(0)]
        public TYPEDESC* lptdesc;

        [FieldOffset(0)]
        public ARRAYDESC* lpadesc;

        [FieldOffset(0)]
        public uint hreftype;
    }
}
