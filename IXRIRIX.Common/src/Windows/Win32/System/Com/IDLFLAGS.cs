/*
 * Bit flags for a parameter's direction and role in IDLDESC.wIDLFlags. An in/out parameter gives
 * FIN | FOUT = 0x3, and NONE means no flag is set.
 */
using System;
using System.Runtime.CompilerServices;

namespace Windows.Win32.System.Com;

[Flags]
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.264+4d6898735f.RR")]
internal enum IDLFLAGS : ushort
{
    IDLFLAG_NONE = 0,
    IDLFLAG_FIN = 0x1,
    IDLFLAG_FOUT = 0x2,
    IDLFLAG_FLCID = 0x4,
    IDLFLAG_FRETVAL = 0x8,
}
