using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

namespace Windows.Win32.System.Com;

[StructLayout(LayoutKind.Sequential)]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.264+4d6898735f.RR")]
internal unsafe partial struct EXCEPINFO
{
    public ushort wCode;

    public ushort wReserved;

    public BSTR bstrSource;

    public BSTR bstrDescription;

    public BSTR bstrHelpFile;

    public uint dwHelpContext;

    public void* pvReserved;

    public delegate* unmanaged[Stdcall]<EXCEPINFO*, HRESULT> pfnDeferredFillIn;

    public int scode;
}
