/*
 * The Win32 security attributes block for interop: a byte length, an untyped pointer to a security
 * descriptor, and a BOOL for handle inheritance.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.System.Threading;

namespace Windows.Win32.Security;

[StructLayout(LayoutKind.Sequential)]
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.264+4d6898735f.RR")]
internal unsafe partial struct SECURITY_ATTRIBUTES
{
    /// <summary>
    /// Callers fill this with the struct's byte size before passing it to Win32.
    /// </summary>
    public uint nLength;

    public void* lpSecurityDescriptor;

    public global::Windows.Win32.Foundation.BOOL bInheritHandle;
}
