using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

namespace Windows.Win32.System.Com;

[StructLayout(LayoutKind.Sequential)]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.264+4d6898735f.RR")]
internal unsafe partial struct TYPEATTR
{
    public global::System.Guid guid;

    public uint lcid;

    public uint dwReserved;

    public int memidConstructor;

    public int memidDestructor;

    public PWSTR lpstrSchema;

    public uint cbSizeInstance;

    public TYPEKIND typekind;

    public ushort cFuncs;

    public ushort cVars;

    public ushort cImplTypes;

    public ushort cbSizeVft;

    public ushort cbAlignment;

    public ushort wTypeFlags;

    public ushort wMajorVerNum;

    public ushort wMinorVerNum;

    public TYPEDESC tdescAlias;

    public IDLDESC idldescType;
}
