/*
 * Creation dispositions for the Win32 file-open call. The values run in sequence rather than as
 * bits, so exactly one is chosen.
 */
using System.Runtime.CompilerServices;

namespace Windows.Win32.Storage.FileSystem;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.264+4d6898735f.RR")]
internal enum FILE_CREATION_DISPOSITION : uint
{
    CREATE_NEW = 1,
    CREATE_ALWAYS = 2,
    OPEN_EXISTING = 3,
    OPEN_ALWAYS = 4,
    TRUNCATE_EXISTING = 5,
}
