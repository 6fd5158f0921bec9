using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace Windows.Win32.Devices.DeviceAndDriverInstallation;

/// <summary>
///  <para>Specifies how a device ID is located in the device tree.</para>
/// </summary>
[SuppressMessage("Microsoft.Naming", "CA1712: Do not prefix enum values with type name")]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.264+4d6898735f.RR")]
internal enum CM_LOCATE_DEVNODE_FLAGS : uint
{
    /// <summary>
    ///  <para>Locates a device that is present in the device tree. Returns an error if the device does not exist.</para>
    /// </summary>
    CM_LOCATE_DEVNODE_NORMAL = 0x00000000,

    /// <summary>
    ///  <para>Locates a device that is not currently present in the device tree.</para>
    /// </summary>
    CM_LOCATE_DEVNODE_PHANTOM = 0x00000001,

    /// <summary>
    ///  <para>Obsolete.</para>
    /// </summary>
    CM_LOCATE_DEVNODE_CANCELREMOVE = 0x00000002,

    /// <summary>
    ///  <para>Obsolete.</para>
    /// </summary>
    CM_LOCATE_DEVNODE_NOVALIDATION = 0x00000004,

    /// <summary>
    ///  <para>Specifies the set of valid flags for the <b>CM_Locate_DevNodeW</b> and <b>CM_Locate_DevNodeA</b> functions. For more information, see Remarks.</para>
    /// </summary>
    CM_LOCATE_DEVNODE_BITS = 0x00000007,
}
