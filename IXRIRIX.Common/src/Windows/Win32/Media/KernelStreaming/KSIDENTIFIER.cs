/*
 * Mirrors the native kernel-streaming identifier layout. Set, Id and Flags (16 + 4 + 4 = 24 bytes)
 * share offset 0 with a long, which raises the union's alignment to eight bytes.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.System.Diagnostics.Debug;

namespace Windows.Win32.Media.KernelStreaming;

[StructLayout(LayoutKind.Sequential)]
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.264+4d6898735f.RR")]
internal partial struct KSIDENTIFIER
{
    public _Anonymous_e__Union Anonymous;

    [StructLayout(LayoutKind.Explicit)]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.264+4d6898735f.RR")]
    internal partial struct _Anonymous_e__Union
    {
        [FieldOffset(0)]
        public _Anonymous_e__Struct Anonymous;

        /// <summary>
        /// Only there for alignment: it overlaps the first eight bytes of Set, so reading it as
        /// data gives no meaningful value.
        /// </summary>
        [FieldOffset(0)]
        public long Alignment;

        [StructLayout(LayoutKind.Sequential)]
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.264+4d6898735f.RR")]
        internal partial struct _Anonymous_e__Struct
        {
            public global::System.Guid Set;

            public uint Id;

            public uint Flags;
        }

    }
}
