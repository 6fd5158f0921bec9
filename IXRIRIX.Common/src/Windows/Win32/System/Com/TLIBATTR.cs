using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

namespace Windows.Win32.System.Com;

[StructLayout(LayoutKind.Sequential)]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.264+4d6898735f.RR")]
internal unsafe partial struct TLIBATTR
{
    public global::System.Guid guid;

    public uint lcid;

    public SYSKIND syskind;

    public ushort wMajorVerNum;

    public ushort wMinorVerNum;

    public ushort wLibFlags;
}
