/*
 * Powers of two naming kinds of lock on storage. The enum is declared without the Flags attribute.
 */
using System.Runtime.CompilerServices;

namespace Windows.Win32.System.Com;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.264+4d6898735f.RR")]
internal enum LOCKTYPE : int
{
    LOCK_WRITE = 1,
    LOCK_EXCLUSIVE = 2,
    LOCK_ONLYONCE = 4,
}
