using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace Windows.Win32.Devices.DeviceAndDriverInstallation;

/// <summary>
///  <para>Defines device problem codes. Device problems are usually indicated in device manager by a yellow exclamation mark on the device's icon.</para>
/// </summary>
[SuppressMessage("Microsoft.Naming", "CA1712: Do not prefix enum values with type name")]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.264+4d6898735f.RR")]
internal enum CM_PROB : uint
{
    /// <summary>
    ///  <para>The CM_PROB_NOT_CONFIGURED constant is not used. It can be ignored.</para>
    /// </summary>
    CM_PROB_NOT_CONFIGURED = 0x00000001,

    /// <summary>
    ///  <para>The CM_PROB_DEVLOADER_FAILED constant indicates that the driver responsible for loading the device failed to load.</para>
    /// </summary>
    CM_PROB_DEVLOADER_FAILED = 0x00000002,

    /// <summary>
    ///  <para>The CM_PROB_OUT_OF_MEMORY constant indicates an out-of-memory condition.</para>
    /// </summary>
    CM_PROB_OUT_OF_MEMORY = 0x00000003,

    /// <summary>
    ///  <para>The CM_PROB_ENTRY_IS_WRONG_TYPE constant is not used. It can be ignored.</para>
    /// </summary>
    CM_PROB_ENTRY_IS_WRONG_TYPE = 0x00000004,

    /// <summary>
    ///  <para>The CM_PROB_LACKED_ARBITRATOR constant is not used. It can be ignored.</para>
    /// </summary>
    CM_PROB_LACKED_ARBITRATOR = 0x00000005,

    /// <summary>
    ///  <para>The CM_PROB_BOOT_CONFIG_CONFLICT constant is not used. It can be ignored.</para>
    /// </summary>
    CM_PROB_BOOT_CONFIG_CONFLICT = 0x00000006,

    /// <summary>
    ///  <para>The CM_PROB_FAILED_FILTER constant indicates that a class filter driver responsible for loading the device failed to load.</para>
    /// </summary>
    CM_PROB_FAILED_FILTER = 0x00000007,

    /// <summary>
    ///  <para>The CM_PROB_DEVLOADER_NOT_FOUND constant indicates that the driver responsible for loading the device failed to load.</para>
    /// </summary>
    CM_PROB_DEVLOADER_NOT_FOUND = 0x00000008,

    /// <summary>
    ///  <para>The CM_PROB_INVALID_DATA constant indicates that some device information is incorrect.</para>
    /// </summary>
    CM_PROB_INVALID_DATA = 0x00000009,

    /// <summary>
    ///  <para>The CM_PROB_FAILED_START constant indicates that the device was unable to start for some other reason.</para>
    /// </summary>
    CM_PROB_FAILED_START = 0x0000000A,

    /// <summary>
    ///  <para>The CM_PROB_LIAR constant is not used. It can be ignored.</para>
    /// </summary>
    CM_PROB_LIAR = 0x0000000B,

    /// <summary>
    ///  <para>The CM_PROB_NORMAL_CONFLICT constant is not used. It can be ignored.</para>
    /// </summary>
    CM_PROB_NORMAL_CONFLICT = 0x0000000C,

    /// <summary>
    ///  <para>The CM_PROB_NOT_VERIFIED constant is not used. It can be ignored.</para>
    /// </summary>
    CM_PROB_NOT_VERIFIED = 0x0000000D,

    /// <summary>
    ///  <para>The CM_PROB_NEED_RESTART constant indicates that the device cannot operate properly until the computer is restarted.</para>
    /// </summary>
    CM_PROB_NEED_RESTART = 0x0000000E,

    /// <summary>
    ///  <para>The CM_PROB_REENUMERATION constant indicates that the device is awaiting reenumeration performed by the Windows operating system.</para>
    /// </summary>
    CM_PROB_REENUMERATION = 0x0000000F,

    /// <summary>
    ///  <para>The CM_PROB_PARTIAL_LOG_CONF constant is not used. It can be ignored.</para>
    /// </summary>
    CM_PROB_PARTIAL_LOG_CONF = 0x00000010,

    /// <summary>
    ///  <para>The CM_PROB_UNKNOWN_RESOURCE constant indicates that the device requests an unknown resource type.</para>
    /// </summary>
    CM_PROB_UNKNOWN_RESOURCE = 0x00000011,

    /// <summary>
    ///  <para>The CM_PROB_REINSTALL constant indicates that the device drivers must be reinstalled.</para>
    /// </summary>
    CM_PROB_REINSTALL = 0x00000012,

    /// <summary>
    ///  <para>The CM_PROB_REGISTRY constant indicates a problem with the registry.</para>
    /// </summary>
    CM_PROB_REGISTRY = 0x00000013,

    /// <summary>
    ///  <para>The CM_PROB_VXDLDR constant is not used. It can be ignored.</para>
    /// </summary>
    CM_PROB_VXDLDR = 0x00000014,

    /// <summary>
    ///  <para>The CM_PROB_WILL_BE_REMOVED constant indicates that the device is about to be removed.</para>
    /// </summary>
    CM_PROB_WILL_BE_REMOVED = 0x00000015,

    /// <summary>
    ///  <para>The CM_PROB_DISABLED constant indicates that the device has disabled itself.</para>
    /// </summary>
    CM_PROB_DISABLED = 0x00000016,

    /// <summary>
    ///  <para>The CM_PROB_DEVLOADER_NOT_READY constant is not used. It can be ignored.</para>
    /// </summary>
    CM_PROB_DEVLOADER_NOT_READY = 0x00000017,

    /// <summary>
    ///  <para>The CM_PROB_DEVICE_NOT_THERE constant indicates that the device is not present.</para>
    /// </summary>
    CM_PROB_DEVICE_NOT_THERE = 0x00000018,

    /// <summary>
    ///  <para>The CM_PROB_MOVED constant is obsolete.</para>
    /// </summary>
    CM_PROB_MOVED = 0x00000019,

    /// <summary>
    ///  <para>The CM_PROB_TOO_EARLY constant indicates that the device was started prior to an earlier device that it depends on.</para>
    /// </summary>
    CM_PROB_TOO_EARLY = 0x0000001A,

    /// <summary>
    ///  <para>The CM_PROB_NO_VALID_LOG_CONF constant is not used. It can be ignored.</para>
    /// </summary>
    CM_PROB_NO_VALID_LOG_CONF = 0x0000001B,

    /// <summary>
    ///  <para>The CM_PROB_FAILED_INSTALL constant is not used. It can be ignored.</para>
    /// </summary>
    CM_PROB_FAILED_INSTALL = 0x0000001C,

    /// <summary>
    ///  <para>The CM_PROB_HARDWARE_DISABLED constant indicates that the device is disabled.</para>
    /// </summary>
    CM_PROB_HARDWARE_DISABLED = 0x0000001D,

    /// <summary>
    ///  <para>The CM_PROB_CANT_SHARE_IRQ constant indicates that the device requires an IRQ resource that another device already occupies.</para>
    /// </summary>
    CM_PROB_CANT_SHARE_IRQ = 0x0000001E,

    /// <summary>
    ///  <para>The CM_PROB_FAILED_ADD constant not used. It can be ignored.</para>
    /// </summary>
    CM_PROB_FAILED_ADD = 0x0000001F,

    /// <summary>
    ///  <para>The CM_PROB_DISABLED_SERVICE constant indicates that the service installed for the device is disabled.</para>
    /// </summary>
    CM_PROB_DISABLED_SERVICE = 0x00000020,

    /// <summary>
    ///  <para>The CM_PROB_TRANSLATION_FAILED constant indicates that the resource requirements of the device cannot be translated.</para>
    /// </summary>
    CM_PROB_TRANSLATION_FAILED = 0x00000021,

    /// <summary>
    ///  <para>The CM_PROB_NO_SOFTCONFIG constant not used. It can be ignored.</para>
    /// </summary>
    CM_PROB_NO_SOFTCONFIG = 0x00000022,

    /// <summary>
    ///  <para>The CM_PROB_BIOS_TABLE constant indicates that the device is missing an expected resource BIOS table entry.</para>
    /// </summary>
    CM_PROB_BIOS_TABLE = 0x00000023,

    /// <summary>
    ///  <para>The CM_PROB_IRQ_TRANSLATION_FAILED constant not used. It can be ignored.</para>
    /// </summary>
    CM_PROB_IRQ_TRANSLATION_FAILED = 0x00000024,

    /// <summary>
    ///  <para>The CM_PROB_FAILED_DRIVER_ENTRY constant indicates that the device driver reported failure from its Driver entry</para>
    /// </summary>
    CM_PROB_FAILED_DRIVER_ENTRY = 0x00000025,

    /// <summary>
    ///  <para>The CM_PROB_DRIVER_FAILED_PRIOR_UNLOAD constant indicates that the device driver fails to gracefully unload.</para>
    /// </summary>
    CM_PROB_DRIVER_FAILED_PRIOR_UNLOAD = 0x00000026,

    /// <summary>
    ///  <para>The CM_PROB_DRIVER_FAILED_LOAD constant indicates that the device driver's image file was not found or that the image file is corrupt.</para>
    /// </summary>
    CM_PROB_DRIVER_FAILED_LOAD = 0x00000027,

    /// <summary>
    ///  <para>The CM_PROB_DRIVER_SERVICE_KEY_INVALID constant indicates that the device driver's registry entry is invalid.</para>
    /// </summary>
    CM_PROB_DRIVER_SERVICE_KEY_INVALID = 0x00000028,

    /// <summary>
    ///  <para>The CM_PROB_LEGACY_SERVICE_NO_DEVICES constant applies to a subset of legacy drivers. It can be ignored for now.</para>
    /// </summary>
    CM_PROB_LEGACY_SERVICE_NO_DEVICES = 0x00000029,

    /// <summary>
    ///  <para>The CM_PROB_DUPLICATE_DEVICE constant indicates that a duplicate device instance was detected.</para>
    /// </summary>
    CM_PROB_DUPLICATE_DEVICE = 0x0000002A,

    /// <summary>
    ///  <para>The CM_PROB_FAILED_POST_START constant is not used. It can be ignored.</para>
    /// </summary>
    CM_PROB_FAILED_POST_START = 0x0000002B,

    /// <summary>
    ///  <para>The CM_PROB_HALTED constant indicates that the device is halted.</para>
    /// </summary>
    CM_PROB_HALTED = 0x0000002C,

    /// <summary>
    ///  <para>The CM_PROB_PHANTOM constant indicates a phantom device.</para>
    /// </summary>
    CM_PROB_PHANTOM = 0x0000002D,

    /// <summary>
    ///  <para>The CM_PROB_SYSTEM_SHUTDOWN constant not used. It can be ignored.</para>
    /// </summary>
    CM_PROB_SYSTEM_SHUTDOWN = 0x0000002E,

    /// <summary>
    ///  <para>The CM_PROB_HELD_FOR_EJECT constant indicates that the device is used by some other device that should be ejected before ejecting this device.</para>
    /// </summary>
    CM_PROB_HELD_FOR_EJECT = 0x0000002F,

    /// <summary>
    ///  <para>The CM_PROB_DRIVER_BLOCKED constant indicates that the device driver has been blocked from starting.</para>
    /// </summary>
    CM_PROB_DRIVER_BLOCKED = 0x00000030,

    /// <summary>
    ///  <para>The CM_PROB_REGISTRY_TOO_LARGE constant indicates that the registry is too large.</para>
    /// </summary>
    CM_PROB_REGISTRY_TOO_LARGE = 0x00000031,

    /// <summary>
    ///  <para>The CM_PROB_SETPROPERTIES_FAILED constant indicates that a device property value set operation failed because of an invalid parameter or a failure to change an existing value.</para>
    /// </summary>
    CM_PROB_SETPROPERTIES_FAILED = 0x00000032,

    /// <summary>
    ///  <para>The CM_PROB_WAITING_ON_DEPENDENCY constant indicates that the device is not started yet because it is waiting for a dependent device to start first.</para>
    /// </summary>
    CM_PROB_WAITING_ON_DEPENDENCY = 0x00000033,

    /// <summary>
    ///  <para>The CM_PROB_UNSIGNED_DRIVER constant indicates that the driver package that installed the driver is not trusted on the platform because the package is not signed.</para>
    /// </summary>
    CM_PROB_UNSIGNED_DRIVER = 0x00000034,

    /// <summary>
    ///  <para>The CM_PROB_USED_BY_DEBUGGER constant indicates that the kernel debugger is using the hardware the device occupies.</para>
    /// </summary>
    CM_PROB_USED_BY_DEBUGGER = 0x00000035,

    /// <summary>
    ///  <para>The CM_PROB_DEVICE_RESET constant indicates that the device is not started because a device, driver, or service reset the device.</para>
    /// </summary>
    CM_PROB_DEVICE_RESET = 0x00000036,

    /// <summary>
    ///  <para>The CM_PROB_CONSOLE_LOCKED constant indicates that the device is not started because the console is locked.</para>
    /// </summary>
    CM_PROB_CONSOLE_LOCKED = 0x00000037,

    /// <summary>
    ///  <para>The CM_PROB_NEED_CLASS_CONFIG constant is not used. It can be ignored.</para>
    /// </summary>
    CM_PROB_NEED_CLASS_CONFIG = 0x00000038,

    /// <summary>
    ///  <para>The CM_PROB_GUEST_ASSIGNMENT_FAILED constant indicates that the device is not started because the device or driver was unable to be assigned to a guest virtual machine.</para>
    /// </summary>
    CM_PROB_GUEST_ASSIGNMENT_FAILED = 0x00000039,
}
