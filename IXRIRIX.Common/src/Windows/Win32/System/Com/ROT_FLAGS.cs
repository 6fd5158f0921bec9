/*
 * Flags for registering an object in the running object table. Both can be set together, giving
 * 0x3.
 */
using System;
using System.Runtime.CompilerServices;

namespace Windows.Win32.System.Com;

[Flags]
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.264+4d6898735f.RR")]
internal enum ROT_FLAGS : uint
{
    ROTFLAGS_REGISTRATIONKEEPSALIVE = 0x00000001,
    ROTFLAGS_ALLOWANYCLIENT = 0x00000002,
}
