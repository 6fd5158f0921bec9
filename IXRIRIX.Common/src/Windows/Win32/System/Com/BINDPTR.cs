using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.System.Ole;
using Windows.Win32.System.Variant;

namespace Windows.Win32.System.Com;

[StructLayout(LayoutKind.Explicit)]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.264+4d6898735f.RR")]
internal unsafe partial struct BINDPTR
{
    [FieldOffset(0)]
    public FUNCDESC* lpfuncdesc;

    [FieldOffset(0)]
    public VARDESC* lpvardesc;

    [FieldOffset(0)]
    public ITypeComp* lptcomp;
}
