/*
 * Storage kind of a variable in VARDESC.varkind. VAR_PERINSTANCE pairs with the union's oInst
 * member and VAR_CONST with lpvarValue.
 */
using System.Runtime.CompilerServices;

namespace Windows.Win32.System.Com;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.264+4d6898735f.RR")]
internal enum VARKIND : int
{
    VAR_PERINSTANCE = 0,
    VAR_STATIC = 1,
    VAR_CONST = 2,
    VAR_DISPATCH = 3,
}
