using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.System.Ole;

namespace Windows.Win32.System.Com;

[StructLayout(LayoutKind.Sequential)]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.264+4d6898735f.RR")]
internal unsafe partial struct FUNCDESC
{
    public int memid;

    public int* lprgscode;

    public ELEMDESC* lprgelemdescParam;

    public FUNCKIND funckind;

    public INVOKEKIND invkind;

    public CALLCONV callconv;

    public short cParams;

    public short cParamsOpt;

    public short oVft;

    public short cScodes;

    public ELEMDESC elemdescFunc;

    public FUNCFLAGS wFuncFlags;
}
