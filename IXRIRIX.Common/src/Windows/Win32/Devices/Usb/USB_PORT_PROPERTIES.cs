using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Windows.Win32.Devices.Usb;

/// <summary>
///  <para>Describes the properties of a USB port.</para>
/// </summary>
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.264+4d6898735f.RR")]
[StructLayout(LayoutKind.Explicit, Pack = 1)]
internal struct USB_PORT_PROPERTIES
{
    /// <summary>
    ///  <para>Type: <b>ULONG</b> with bitfields for child members.</para>
    ///  <para>Bit flags that specify the properties of the port.</para>
    /// </summary>
    [FieldOffset(0)]
    internal uint ul;

    [FieldOffset(0)]
    internal _Anonymous_e__Struct Anonymous;

    /// <summary>
    ///  <para>Type: <b>ULONG</b> with bitfields for child members.</para>
    ///  <para>Bit flags that specify the properties of the port.</para>
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.264+4d6898735f.RR")]
    internal struct _Anonymous_e__Struct
    {
        /// <summary>
        ///  <para>The type of value.</para>
        /// </summary>
        internal uint _bitfield;

        /// <summary>
        ///  <para><b>TRUE</b> if the port is user connectable; otherwise, <b>FALSE</b>.</para>
        /// </summary>
        internal bool PortIsUserConnectable
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            readonly get => (_bitfield & 0x1u) != 0u;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set => _bitfield = value ? _bitfield | 0x1u : _bitfield & ~0x1u;
        }

        /// <summary>
        ///  <para><b>TRUE</b> if the port is debug capable; otherwise, <b>FALSE</b>.</para>
        /// </summary>
        internal bool PortIsDebugCapable
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            readonly get => (_bitfield & 0x2u) != 0u;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set => _bitfield = value ? _bitfield | 0x2u : _bitfield & ~0x2u;
        }

        /// <summary>
        ///  <para><b>TRUE</b> if the port has more than one companion; otherwise, <b>FALSE</b>.</para>
        /// </summary>
        internal bool PortHasMultipleCompanions
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            readonly get => (_bitfield & 0x4u) != 0u;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set => _bitfield = value ? _bitfield | 0x4u : _bitfield & ~0x4u;
        }

        /// <summary>
        ///  <para><b>TRUE</b> if the port is a type C connector; otherwise, <b>FALSE</b>.</para>
        /// </summary>
        internal bool PortConnectorIsTypeC
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            readonly get => (_bitfield & 0x8u) != 0u;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set => _bitfield = value ? _bitfield | 0x8u : _bitfield & ~0x8u;
        }

        /// <summary>
        ///  <para>Reserved and must be set to zero.</para>
        /// </summary>
        internal uint ReservedMBZ
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            readonly get => (_bitfield >> 4) & 0xFFFFFFFu;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set => _bitfield = (_bitfield & ~(0xFFFFFFFu << 4)) | ((value & 0xFFFFFFFu) << 4);
        }
    }
}
