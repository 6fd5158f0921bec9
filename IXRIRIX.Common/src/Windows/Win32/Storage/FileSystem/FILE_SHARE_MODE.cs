/*
 * Share-mode bits for opening files. They combine with OR, e.g. READ | WRITE = 0x3, while NONE (0)
 * denies sharing.
 */
using System;
using System.Runtime.CompilerServices;

namespace Windows.Win32.Storage.FileSystem;

[Flags]
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.264+4d6898735f.RR")]
internal enum FILE_SHARE_MODE : uint
{
    FILE_SHARE_NONE = 0,
    FILE_SHARE_DELETE = 0x00000004,
    FILE_SHARE_READ = 0x00000001,
    FILE_SHARE_WRITE = 0x00000002,
}
