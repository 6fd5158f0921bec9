/*
 * Single-bit flags telling an IDispatch invoke call whether a member is called as a method, read
 * as a property, or assigned.
 */
using System;
using System.Runtime.CompilerServices;

namespace Windows.Win32.System.Com;

[Flags]
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.264+4d6898735f.RR")]
internal enum DISPATCH_FLAGS : ushort
{
    DISPATCH_METHOD = 0x1,
    DISPATCH_PROPERTYGET = 0x2,
    DISPATCH_PROPERTYPUT = 0x4,
    DISPATCH_PROPERTYPUTREF = 0x8,
}
