using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace Windows.Win32.Devices.DeviceAndDriverInstallation;

/// <summary>
///  <para>Defines constants that are used by Plug and Play (PnP) configuration manager (CM) functions. These constants are used to access device nodes.</para>
/// </summary>
[SuppressMessage("Microsoft.Naming", "CA1712: Do not prefix enum values with type name")]
[Flags]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.264+4d6898735f.RR")]
internal enum CM_DEVNODE_STATUS_FLAGS : uint
{
    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_CHANGEABLE_FLAGS constant masks the dynamic flags.</para>
    /// </summary>
    DN_CHANGEABLE_FLAGS = 0x61BB62C0,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_ROOT_ENUMERATED constant is obsolete.</para>
    /// </summary>
    DN_ROOT_ENUMERATED = 0x00000001,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_DRIVER_LOADED constant is obsolete.</para>
    /// </summary>
    DN_DRIVER_LOADED = 0x00000002,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_ENUM_LOADED constant is obsolete.</para>
    /// </summary>
    DN_ENUM_LOADED = 0x00000004,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_STARTED constant is a dynamic flag that indicates that the device is configured and active.</para>
    /// </summary>
    DN_STARTED = 0x00000008,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_MANUAL constant is obsolete.</para>
    /// </summary>
    DN_MANUAL = 0x00000010,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_NEED_TO_ENUM constant is a dynamic flag that indicates that the device tree is incomplete.</para>
    /// </summary>
    DN_NEED_TO_ENUM = 0x00000020,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_NOT_FIRST_TIME constant indicates that the device is not being configured for the first time.</para>
    /// </summary>
    DN_NOT_FIRST_TIME = 0x00000040,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_HARDWARE_ENUM constant is obsolete.</para>
    /// </summary>
    DN_HARDWARE_ENUM = 0x00000080,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_LIAR constant is obsolete.</para>
    /// </summary>
    DN_LIAR = 0x00000100,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_HAS_MARK constant is obsolete.</para>
    /// </summary>
    DN_HAS_MARK = 0x00000200,

    /// <summary>
    ///  <para>The DN_HAS_PROBLEM constant is a dynamic flag that indicates that the device has a problem. The device's current problem code is stored in the device registry under the Problem registry value.</para>
    /// </summary>
    DN_HAS_PROBLEM = 0x00000400,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_FILTERED constant is obsolete.</para>
    /// </summary>
    DN_FILTERED = 0x00000800,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_MOVED constant is obsolete.</para>
    /// </summary>
    DN_MOVED = 0x00001000,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_DISABLEABLE constant is a dynamic flag that indicates that Plug and Play (PnP) considers it safe to disable the device and its descendants.</para>
    /// </summary>
    DN_DISABLEABLE = 0x00002000,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_REMOVABLE constant is a dynamic flag that indicates that the physical device that represents the device node can be removed from the computer system after a specified delay, such as 30 seconds.</para>
    /// </summary>
    DN_REMOVABLE = 0x00004000,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_PRIVATE_PROBLEM constant is obsolete.</para>
    /// </summary>
    DN_PRIVATE_PROBLEM = 0x00008000,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_MF_PARENT constant indicates that the device is a multi-function device.</para>
    /// </summary>
    DN_MF_PARENT = 0x00010000,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_MF_CHILD constant indicates that the device is a standalone device or a child device of a multi-function device.</para>
    /// </summary>
    DN_MF_CHILD = 0x00020000,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_WILL_BE_REMOVED constant is a dynamic flag that indicates that the device is about to be removed.</para>
    /// </summary>
    DN_WILL_BE_REMOVED = 0x00040000,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_NOT_FIRST_TIMEE constant is obsolete.</para>
    /// </summary>
    DN_NOT_FIRST_TIMEE = 0x00080000,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_STOP_FREE_RES constant is obsolete.</para>
    /// </summary>
    DN_STOP_FREE_RES = 0x00100000,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_REBAL_CANDIDATE constant is obsolete.</para>
    /// </summary>
    DN_REBAL_CANDIDATE = 0x00200000,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_BAD_PARTIAL constant is obsolete.</para>
    /// </summary>
    DN_BAD_PARTIAL = 0x00400000,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_NT_ENUMERATOR constant is obsolete.</para>
    /// </summary>
    DN_NT_ENUMERATOR = 0x00800000,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_NT_DRIVER constant is obsolete.</para>
    /// </summary>
    DN_NT_DRIVER = 0x01000000,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_NEEDS_LOCKING constant is obsolete.</para>
    /// </summary>
    DN_NEEDS_LOCKING = 0x02000000,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_ARM_WAKEUP constant is obsolete.</para>
    /// </summary>
    DN_ARM_WAKEUP = 0x04000000,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_APM_ENUMERATOR constant is obsolete.</para>
    /// </summary>
    DN_APM_ENUMERATOR = 0x08000000,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_APM_DRIVER constant is obsolete.</para>
    /// </summary>
    DN_APM_DRIVER = 0x10000000,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_SILENT_INSTALL constant is obsolete.</para>
    /// </summary>
    DN_SILENT_INSTALL = 0x20000000,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_NO_SHOW_IN_DM constant is obsolete.</para>
    /// </summary>
    DN_NO_SHOW_IN_DM = 0x40000000,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_BOOT_LOG_PROB constant is obsolete.</para>
    /// </summary>
    DN_BOOT_LOG_PROB = 0x80000000,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_NEED_RESTART constant is a dynamic flag that indicates the computer should be restarted immediately to accommodate the device's current configuration. The flag is maintained for legacy compatibility.</para>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_NEED_RESTART dynamic flag is returned only if the DN_HAS_PROBLEM flag is returned and the device's current problem code is CM_PROB_NEED_RESTART. The device's current problem code is stored under the device node's Problem registry value.</para>
    ///  <para>Note that if a device has a CM_PROB_NEED_RESTART problem, it might also have one or more of the following dynamic flags:</para>
    /// <para><see href="https://learn.microsoft.com/windows-hardware/drivers/install/cm-devnode-status-flag-driver-loaded">CM_DEVNODE_STATUS_FLAG_DN_DRIVER_LOADED</see> or <see href="https://learn.microsoft.com/windows-hardware/drivers/install/cm-devnode-status-flag-dn-started">CM_DEVNODE_STATUS_FLAG_DN_STARTED</see>.</para>
    /// </summary>
    DN_NEED_RESTART = 0x00000100,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_DRIVER_BLOCKED constant is obsolete.</para>
    /// </summary>
    DN_DRIVER_BLOCKED = 0x00000040,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_LEGACY_DRIVER constant indicates that the driver stack contains a legacy driver. A legacy driver is a driver that has not been ported to the Windows Driver Model (WDM) architecture.</para>
    /// </summary>
    DN_LEGACY_DRIVER = 0x00001000,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_CHILD_WITH_INVALID_ID constant is obsolete.</para>
    /// </summary>
    DN_CHILD_WITH_INVALID_ID = 0x00000200,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_DEVICE_DISCONNECTED constant is obsolete.</para>
    /// </summary>
    DN_DEVICE_DISCONNECTED = 0x02000000,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_QUERY_REMOVE_PENDING constant is a dynamic flag that indicates a query remove-device operation is pending on the device node.</para>
    /// </summary>
    DN_QUERY_REMOVE_PENDING = 0x00010000,

    /// <summary>
    ///  <para>The CM_DEVNODE_STATUS_FLAG_DN_QUERY_REMOVE_ACTIVE constant is a dynamic flag that indicates a query stop-device or query remove-device operation is in progress on the device node.</para>
    /// </summary>
    DN_QUERY_REMOVE_ACTIVE = 0x00020000,
}
