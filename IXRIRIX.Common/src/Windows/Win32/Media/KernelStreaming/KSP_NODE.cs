/*
 * A property identifier followed by a node id and a reserved uint, laid out in sequence so it
 * matches the native node-property request.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

namespace Windows.Win32.Media.KernelStreaming;

[StructLayout(LayoutKind.Sequential)]
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.264+4d6898735f.RR")]
internal unsafe partial struct KSP_NODE
{
    public KSIDENTIFIER Property;

    public uint NodeId;

    public uint Reserved;
}
