using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Threading;
using Windows.Win32.Devices.DeviceAndDriverInstallation;
using Windows.Win32.Foundation;
using Windows.Win32.Security;
using Windows.Win32.Storage.FileSystem;
using Windows.Win32.System.RemoteDesktop;
using Windows.Win32.System.SystemInformation;

namespace Windows.Win32;

[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.264+4d6898735f.RR")]
internal static partial class PInvoke
{
    internal const uint GUID_STRING_SIZE = 40u;
    internal const uint GUID_PRESENT = 1u;
    internal const string GUID_USERS_CONTAINER_A = "a9d1ca15768811d1aded00c04fd8d5cd";
    internal const string GUID_COMPUTRS_CONTAINER_A = "aa312825768811d1aded00c04fd8d5cd";
    internal const string GUID_SYSTEMS_CONTAINER_A = "ab1d30f3768811d1aded00c04fd8d5cd";
    internal const string GUID_DOMAIN_CONTROLLERS_CONTAINER_A = "a361b2ffffd211d1aa4b00c04fd7d83a";
    internal const string GUID_INFRASTRUCTURE_CONTAINER_A = "2fbac1870ade11d297c400c04fd8d5cd";
    internal const string GUID_DELETED_OBJECTS_CONTAINER_A = "18e2ea80684f11d2b9aa00c04f79f805";
    internal const string GUID_LOSTANDFOUND_CONTAINER_A = "ab8153b7768811d1aded00c04fd8d5cd";
    internal const string GUID_FOREIGNSECURITYPRINCIPALS_CONTAINER_A = "22b70c67d56e4efb91e9300fca3dc1aa";
    internal const string GUID_PROGRAM_DATA_CONTAINER_A = "09460c08ae1e4a4ea0f64aee7daa1e5a";
    internal const string GUID_MICROSOFT_PROGRAM_DATA_CONTAINER_A = "f4be92a4c777485e878e9421d53087db";
    internal const string GUID_NTDS_QUOTAS_CONTAINER_A = "6227f0af1fc2410d8e3bb10615bb5b0f";
    internal const string GUID_USERS_CONTAINER_W = "a9d1ca15768811d1aded00c04fd8d5cd";
    internal const string GUID_COMPUTRS_CONTAINER_W = "aa312825768811d1aded00c04fd8d5cd";
    internal const string GUID_SYSTEMS_CONTAINER_W = "ab1d30f3768811d1aded00c04fd8d5cd";
    internal const string GUID_DOMAIN_CONTROLLERS_CONTAINER_W = "a361b2ffffd211d1aa4b00c04fd7d83a";
    internal const string GUID_INFRASTRUCTURE_CONTAINER_W = "2fbac1870ade11d297c400c04fd8d5cd";
    internal const string GUID_DELETED_OBJECTS_CONTAINER_W = "18e2ea80684f11d2b9aa00c04f79f805";
    internal const string GUID_LOSTANDFOUND_CONTAINER_W = "ab8153b7768811d1aded00c04fd8d5cd";
    internal const string GUID_FOREIGNSECURITYPRINCIPALS_CONTAINER_W = "22b70c67d56e4efb91e9300fca3dc1aa";
    internal const string GUID_PROGRAM_DATA_CONTAINER_W = "09460c08ae1e4a4ea0f64aee7daa1e5a";
    internal const string GUID_MICROSOFT_PROGRAM_DATA_CONTAINER_W = "f4be92a4c777485e878e9421d53087db";
    internal const string GUID_NTDS_QUOTAS_CONTAINER_W = "6227f0af1fc2410d8e3bb10615bb5b0f";
    internal const string GUID_MANAGED_SERVICE_ACCOUNTS_CONTAINER_W = "1EB93889E40C45DF9F0C64D23BBB6237";
    internal const string GUID_KEYS_CONTAINER_W = "683A24E2E8164BD3AF86AC3C2CF3F981";
    internal const string GUID_RECYCLE_BIN_OPTIONAL_FEATURE_A = "d8dc6d76d0ac5e44f3b9a7f9b6744f2a";
    internal const string GUID_RECYCLE_BIN_OPTIONAL_FEATURE_W = "d8dc6d76d0ac5e44f3b9a7f9b6744f2a";
    internal const string GUID_PRIVILEGED_ACCESS_MANAGEMENT_OPTIONAL_FEATURE_A = "73e843ece8cc4046b4ab07ffe4ab5bcd";
    internal const string GUID_PRIVILEGED_ACCESS_MANAGEMENT_OPTIONAL_FEATURE_W = "73e843ece8cc4046b4ab07ffe4ab5bcd";
    internal const string GUID_DATABASE_32K_PAGES_OPTIONAL_FEATURE_A = "c62a9852731e4f75ae2473ae2775aab8";
    internal const string GUID_DATABASE_32K_PAGES_OPTIONAL_FEATURE_W = "c62a9852731e4f75ae2473ae2775aab8";
    internal const string GUID_DATABASE_32K_PAGES_OPTIONAL_FEATURE_BYTE = "\u00c6*\u0098Rs\u001eOu\u00ae$s\u00ae'u\u00aa\u00b8";
    internal const string GUID_DEVINTERFACE_PWM_CONTROLLER_WSZ = "{60824B4C-EED1-4C9C-B49C-1B961461A819}";
    internal const uint CM_DISABLE_POLITE = 0u;
    internal const uint CM_DISABLE_ABSOLUTE = 1u;
    internal const uint CM_DISABLE_HARDWARE = 2u;
    internal const uint CM_DISABLE_UI_NOT_OK = 4u;
    internal const uint CM_DISABLE_PERSIST = 8u;
    internal const uint CM_DISABLE_BITS = 15u;
    internal const uint IOCTL_KS_PROPERTY = 3080195u;
    internal const uint KSPROPERTY_TYPE_GET = 1u;
    internal const uint KSPROPERTY_TYPE_GETPAYLOADSIZE = 4u;
    internal const uint KSPROPERTY_TYPE_SET = 2u;
    internal const uint KSPROPERTY_TYPE_SETSUPPORT = 256u;
    internal const uint KSPROPERTY_TYPE_BASICSUPPORT = 512u;
    internal const uint KSPROPERTY_TYPE_RELATIONS = 1024u;
    internal const uint KSPROPERTY_TYPE_SERIALIZESET = 2048u;
    internal const uint KSPROPERTY_TYPE_UNSERIALIZESET = 4096u;
    internal const uint KSPROPERTY_TYPE_SERIALIZERAW = 8192u;
    internal const uint KSPROPERTY_TYPE_UNSERIALIZERAW = 16384u;
    internal const uint KSPROPERTY_TYPE_SERIALIZESIZE = 32768u;
    internal const uint KSPROPERTY_TYPE_DEFAULTVALUES = 65536u;
    internal const uint KSPROPERTY_TYPE_TOPOLOGY = 268435456u;
    internal const uint KSPROPERTY_TYPE_HIGHPRIORITY = 134217728u;
    internal const uint KSPROPERTY_TYPE_FSFILTERSCOPE = 1073741824u;
    internal const uint KSPROPERTY_TYPE_COPYPAYLOAD = 2147483648u;
    internal const uint IOCTL_GET_USB_DESCRIPTOR = 2147491872u;
    internal const uint IOCTL_USB_HCD_GET_STATS_1 = 2229244u;
    internal const uint IOCTL_USB_HCD_GET_STATS_2 = 2229288u;
    internal const uint IOCTL_USB_HCD_DISABLE_PORT = 2229296u;
    internal const uint IOCTL_USB_HCD_ENABLE_PORT = 2229300u;
    internal const uint IOCTL_USB_DIAGNOSTIC_MODE_ON = 2229248u;
    internal const uint IOCTL_USB_DIAGNOSTIC_MODE_OFF = 2229252u;
    internal const uint IOCTL_USB_GET_ROOT_HUB_NAME = 2229256u;
    internal const uint IOCTL_USB_GET_NODE_INFORMATION = 2229256u;
    internal const uint IOCTL_USB_GET_NODE_CONNECTION_INFORMATION = 2229260u;
    internal const uint IOCTL_USB_GET_DESCRIPTOR_FROM_NODE_CONNECTION = 2229264u;
    internal const uint IOCTL_USB_GET_NODE_CONNECTION_NAME = 2229268u;
    internal const uint IOCTL_USB_DIAG_IGNORE_HUBS_ON = 2229272u;
    internal const uint IOCTL_USB_DIAG_IGNORE_HUBS_OFF = 2229276u;
    internal const uint IOCTL_USB_GET_NODE_CONNECTION_DRIVERKEY_NAME = 2229280u;
    internal const uint IOCTL_USB_GET_HUB_CAPABILITIES = 2229308u;
    internal const uint IOCTL_USB_HUB_CYCLE_PORT = 2229316u;
    internal const uint IOCTL_USB_GET_NODE_CONNECTION_ATTRIBUTES = 2229312u;
    internal const uint IOCTL_USB_GET_NODE_CONNECTION_INFORMATION_EX = 2229320u;
    internal const uint IOCTL_USB_RESET_HUB = 2229324u;
    internal const uint IOCTL_USB_GET_HUB_CAPABILITIES_EX = 2229328u;
    internal const uint IOCTL_USB_GET_HUB_INFORMATION_EX = 2229332u;
    internal const uint IOCTL_USB_GET_PORT_CONNECTOR_PROPERTIES = 2229336u;
    internal const uint IOCTL_USB_GET_NODE_CONNECTION_INFORMATION_EX_V2 = 2229340u;
    internal const uint IOCTL_USB_GET_TRANSPORT_CHARACTERISTICS = 2229348u;
    internal const uint IOCTL_USB_REGISTER_FOR_TRANSPORT_CHARACTERISTICS_CHANGE = 2229352u;
    internal const uint IOCTL_USB_NOTIFY_ON_TRANSPORT_CHARACTERISTICS_CHANGE = 2229356u;
    internal const uint IOCTL_USB_UNREGISTER_FOR_TRANSPORT_CHARACTERISTICS_CHANGE = 2229360u;
    internal const uint IOCTL_USB_START_TRACKING_FOR_TIME_SYNC = 2229364u;
    internal const uint IOCTL_USB_GET_FRAME_NUMBER_AND_QPC_FOR_TIME_SYNC = 2229368u;
    internal const uint IOCTL_USB_STOP_TRACKING_FOR_TIME_SYNC = 2229372u;
    internal const uint IOCTL_USB_GET_DEVICE_CHARACTERISTICS = 2229376u;
    internal const uint IOCTL_USB_GET_NODE_CONNECTION_SUPERSPEEDPLUS_INFORMATION = 2229380u;
    internal const uint MAXIMUM_USB_STRING_LENGTH = 255u;
    internal const uint USB_DEVICE_FIRMWARE_HASH_LENGTH = 32u;
    internal const uint USB_DEVICE_DESCRIPTOR_TYPE = 1u;
    internal const uint USB_DEVICE_QUALIFIER_DESCRIPTOR_TYPE = 6u;
    internal const uint USB_DEVICE_CAPABILITY_DESCRIPTOR_TYPE = 16u;
    internal const uint USB_DEVICE_CLASS_RESERVED = 0u;
    internal const uint USB_DEVICE_CLASS_AUDIO = 1u;
    internal const uint USB_DEVICE_CLASS_COMMUNICATIONS = 2u;
    internal const uint USB_DEVICE_CLASS_HUMAN_INTERFACE = 3u;
    internal const uint USB_DEVICE_CLASS_MONITOR = 4u;
    internal const uint USB_DEVICE_CLASS_PHYSICAL_INTERFACE = 5u;
    internal const uint USB_DEVICE_CLASS_POWER = 6u;
    internal const uint USB_DEVICE_CLASS_IMAGE = 6u;
    internal const uint USB_DEVICE_CLASS_PRINTER = 7u;
    internal const uint USB_DEVICE_CLASS_STORAGE = 8u;
    internal const uint USB_DEVICE_CLASS_HUB = 9u;
    internal const uint USB_DEVICE_CLASS_CDC_DATA = 10u;
    internal const uint USB_DEVICE_CLASS_SMART_CARD = 11u;
    internal const uint USB_DEVICE_CLASS_CONTENT_SECURITY = 13u;
    internal const uint USB_DEVICE_CLASS_VIDEO = 14u;
    internal const uint USB_DEVICE_CLASS_PERSONAL_HEALTHCARE = 15u;
    internal const uint USB_DEVICE_CLASS_AUDIO_VIDEO = 16u;
    internal const uint USB_DEVICE_CLASS_BILLBOARD = 17u;
    internal const uint USB_DEVICE_CLASS_DIAGNOSTIC_DEVICE = 220u;
    internal const uint USB_DEVICE_CLASS_WIRELESS_CONTROLLER = 224u;
    internal const uint USB_DEVICE_CLASS_MISCELLANEOUS = 239u;
    internal const uint USB_DEVICE_CLASS_APPLICATION_SPECIFIC = 254u;
    internal const uint USB_DEVICE_CLASS_VENDOR_SPECIFIC = 255u;
    internal const uint USB_DEVICE_CAPABILITY_WIRELESS_USB = 1u;
    internal const uint USB_DEVICE_CAPABILITY_USB20_EXTENSION = 2u;
    internal const uint USB_DEVICE_CAPABILITY_SUPERSPEED_USB = 3u;
    internal const uint USB_DEVICE_CAPABILITY_CONTAINER_ID = 4u;
    internal const uint USB_DEVICE_CAPABILITY_PLATFORM = 5u;
    internal const uint USB_DEVICE_CAPABILITY_POWER_DELIVERY = 6u;
    internal const uint USB_DEVICE_CAPABILITY_BATTERY_INFO = 7u;
    internal const uint USB_DEVICE_CAPABILITY_PD_CONSUMER_PORT = 8u;
    internal const uint USB_DEVICE_CAPABILITY_PD_PROVIDER_PORT = 9u;
    internal const uint USB_DEVICE_CAPABILITY_SUPERSPEEDPLUS_USB = 10u;
    internal const uint USB_DEVICE_CAPABILITY_PRECISION_TIME_MEASUREMENT = 11u;
    internal const uint USB_DEVICE_CAPABILITY_BILLBOARD = 13u;
    internal const uint USB_DEVICE_CAPABILITY_FIRMWARE_STATUS = 17u;
    internal const uint USB_DEVICE_CAPABILITY_USB20_EXTENSION_BMATTRIBUTES_RESERVED_MASK = 4294901985u;
    internal const uint USB_DEVICE_CAPABILITY_SUPERSPEED_BMATTRIBUTES_RESERVED_MASK = 253u;
    internal const uint USB_DEVICE_CAPABILITY_SUPERSPEED_BMATTRIBUTES_LTM_CAPABLE = 2u;
    internal const uint USB_DEVICE_CAPABILITY_SUPERSPEED_SPEEDS_SUPPORTED_RESERVED_MASK = 65520u;
    internal const uint USB_DEVICE_CAPABILITY_SUPERSPEED_SPEEDS_SUPPORTED_LOW = 1u;
    internal const uint USB_DEVICE_CAPABILITY_SUPERSPEED_SPEEDS_SUPPORTED_FULL = 2u;
    internal const uint USB_DEVICE_CAPABILITY_SUPERSPEED_SPEEDS_SUPPORTED_HIGH = 4u;
    internal const uint USB_DEVICE_CAPABILITY_SUPERSPEED_SPEEDS_SUPPORTED_SUPER = 8u;
    internal const uint USB_DEVICE_CAPABILITY_SUPERSPEED_U1_DEVICE_EXIT_MAX_VALUE = 10u;
    internal const uint USB_DEVICE_CAPABILITY_SUPERSPEED_U2_DEVICE_EXIT_MAX_VALUE = 2047u;
    internal const uint USB_DEVICE_CAPABILITY_MAX_U1_LATENCY = 10u;
    internal const uint USB_DEVICE_CAPABILITY_MAX_U2_LATENCY = 2047u;
    internal const uint USB_DEVICE_CAPABILITY_SUPERSPEEDPLUS_SPEED_LSE_BPS = 0u;
    internal const uint USB_DEVICE_CAPABILITY_SUPERSPEEDPLUS_SPEED_LSE_KBPS = 1u;
    internal const uint USB_DEVICE_CAPABILITY_SUPERSPEEDPLUS_SPEED_LSE_MBPS = 2u;
    internal const uint USB_DEVICE_CAPABILITY_SUPERSPEEDPLUS_SPEED_LSE_GBPS = 3u;
    internal const uint USB_DEVICE_CAPABILITY_SUPERSPEEDPLUS_SPEED_MODE_SYMMETRIC = 0u;
    internal const uint USB_DEVICE_CAPABILITY_SUPERSPEEDPLUS_SPEED_MODE_ASYMMETRIC = 1u;
    internal const uint USB_DEVICE_CAPABILITY_SUPERSPEEDPLUS_SPEED_DIR_RX = 0u;
    internal const uint USB_DEVICE_CAPABILITY_SUPERSPEEDPLUS_SPEED_DIR_TX = 1u;
    internal const uint USB_DEVICE_CAPABILITY_SUPERSPEEDPLUS_SPEED_PROTOCOL_SS = 0u;
    internal const uint USB_DEVICE_CAPABILITY_SUPERSPEEDPLUS_SPEED_PROTOCOL_SSP = 1u;
    internal const uint USB_DEVICE_CHARACTERISTICS_VERSION_1 = 1u;
    internal const uint USB_DEVICE_CHARACTERISTICS_MAXIMUM_PATH_DELAYS_AVAILABLE = 1u;
    internal const uint USB_REQUEST_REMOTE_WAKE_NOTIFICATION = 2u;
    internal const uint USB_REQUEST_GET_STATUS = 0u;
    internal const uint USB_REQUEST_CLEAR_FEATURE = 1u;
    internal const uint USB_REQUEST_SET_FEATURE = 3u;
    internal const uint USB_REQUEST_SET_ADDRESS = 5u;
    internal const uint USB_REQUEST_GET_DESCRIPTOR = 6u;
    internal const uint USB_REQUEST_SET_DESCRIPTOR = 7u;
    internal const uint USB_REQUEST_GET_CONFIGURATION = 8u;
    internal const uint USB_REQUEST_SET_CONFIGURATION = 9u;
    internal const uint USB_REQUEST_GET_INTERFACE = 10u;
    internal const uint USB_REQUEST_SET_INTERFACE = 11u;
    internal const uint USB_REQUEST_SYNC_FRAME = 12u;
    internal const uint USB_REQUEST_GET_FIRMWARE_STATUS = 26u;
    internal const uint USB_REQUEST_SET_FIRMWARE_STATUS = 27u;
    internal const uint USB_REQUEST_SET_SEL = 48u;
    internal const uint USB_REQUEST_ISOCH_DELAY = 49u;
    internal const uint USB_REQUEST_GET_STATE = 2u;
    internal const uint USB_REQUEST_CLEAR_TT_BUFFER = 8u;
    internal const uint USB_REQUEST_RESET_TT = 9u;
    internal const uint USB_REQUEST_GET_TT_STATE = 10u;
    internal const uint USB_REQUEST_STOP_TT = 11u;
    internal const uint USB_REQUEST_SET_HUB_DEPTH = 12u;
    internal const uint USB_REQUEST_GET_PORT_ERR_COUNT = 13u;
    internal const uint USB_STRING_DESCRIPTOR_TYPE = 3u;

    [DllImport("KERNEL32.dll", ExactSpelling = true, EntryPoint = "OutputDebugStringW")]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [SupportedOSPlatform("windows5.1.2600")]
    internal static extern void OutputDebugString([Optional] PCWSTR lpOutputString);

    [DllImport("KERNEL32.dll", ExactSpelling = true, EntryPoint = "GetCurrentThreadId")]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [SupportedOSPlatform("windows5.1.2600")]
    internal static extern uint GetCurrentThreadId();

    [DllImport("KERNEL32.dll", ExactSpelling = true, EntryPoint = "WTSGetActiveConsoleSessionId")]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [SupportedOSPlatform("windows6.0.6000")]
    internal static extern uint WTSGetActiveConsoleSessionId();

    [DllImport("OLEAUT32.dll", ExactSpelling = true, EntryPoint = "SysFreeString")]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern void SysFreeString([Optional] BSTR bstrString);

    [DllImport("CFGMGR32.dll", ExactSpelling = true, EntryPoint = "CM_Locate_DevNodeW")]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [SupportedOSPlatform("windows5.0")]
    internal static unsafe extern CONFIGRET CM_Locate_DevNode(uint* pdnDevInst, [Optional] PWSTR pDeviceID, CM_LOCATE_DEVNODE_FLAGS ulFlags);

    [DllImport("CFGMGR32.dll", ExactSpelling = true, EntryPoint = "CM_Get_DevNode_Status")]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [SupportedOSPlatform("windows5.0")]
    internal static unsafe extern CONFIGRET CM_Get_DevNode_Status(CM_DEVNODE_STATUS_FLAGS* pulStatus, CM_PROB* pulProblemNumber, uint dnDevInst, uint ulFlags);

    [DllImport("CFGMGR32.dll", ExactSpelling = true, EntryPoint = "CM_Enable_DevNode")]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [SupportedOSPlatform("windows5.0")]
    internal static extern CONFIGRET CM_Enable_DevNode(uint dnDevInst, uint ulFlags);

    [DllImport("CFGMGR32.dll", ExactSpelling = true, EntryPoint = "CM_Disable_DevNode")]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [SupportedOSPlatform("windows5.0")]
    internal static extern CONFIGRET CM_Disable_DevNode(uint dnDevInst, uint ulFlags);

    [DllImport("CFGMGR32.dll", ExactSpelling = true, EntryPoint = "CM_MapCrToWin32Err")]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [SupportedOSPlatform("windows6.1")]
    internal static extern uint CM_MapCrToWin32Err(CONFIGRET CmReturnCode, uint DefaultErr);

    [DllImport("WTSAPI32.dll", ExactSpelling = true, EntryPoint = "WTSFreeMemory")]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [SupportedOSPlatform("windows6.0.6000")]
    internal static extern unsafe void WTSFreeMemory(void* pMemory);

    [DllImport("KERNEL32.dll", ExactSpelling = true, EntryPoint = "CloseHandle")]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern BOOL CloseHandleNative(HANDLE hObject);

    [DllImport("KERNEL32.dll", ExactSpelling = true, EntryPoint = "CreateFileW")]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern unsafe HANDLE CreateFileNative(
        PCWSTR lpFileName,
        uint dwDesiredAccess,
        FILE_SHARE_MODE dwShareMode,
        [Optional] SECURITY_ATTRIBUTES* lpSecurityAttributes,
        FILE_CREATION_DISPOSITION dwCreationDisposition,
        FILE_FLAGS_AND_ATTRIBUTES dwFlagsAndAttributes,
        [Optional] HANDLE hTemplateFile);

    [DllImport("KERNEL32.dll", ExactSpelling = true, EntryPoint = "DeviceIoControl")]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern unsafe BOOL DeviceIoControlNative(
        HANDLE hDevice,
        uint dwIoControlCode,
        [Optional] void* lpInBuffer,
        uint nInBufferSize,
        [Optional] void* lpOutBuffer,
        uint nOutBufferSize,
        [Optional] uint* lpBytesReturned,
        [Optional] NativeOverlapped* lpOverlapped);

    [DllImport("KERNEL32.dll", ExactSpelling = true, EntryPoint = "GetSystemFirmwareTable")]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern unsafe uint GetSystemFirmwareTableNative(FIRMWARE_TABLE_PROVIDER FirmwareTableProviderSignature, uint FirmwareTableID, [Optional] byte* pFirmwareTableBuffer, uint BufferSize);

    [DllImport("KERNEL32.dll", ExactSpelling = true, EntryPoint = "SetComputerNameExW")]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern BOOL SetComputerNameExNative(COMPUTER_NAME_FORMAT NameType, PCWSTR lpBuffer);

    [DllImport("KERNEL32.dll", ExactSpelling = true, EntryPoint = "WritePrivateProfileStringW")]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern BOOL WritePrivateProfileStringNative([Optional] PCWSTR lpAppName, [Optional] PCWSTR lpKeyName, [Optional] PCWSTR lpString, [Optional] PCWSTR lpFileName);

    [DllImport("KERNEL32.dll", ExactSpelling = true, EntryPoint = "GetPrivateProfileStringW")]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern uint GetPrivateProfileStringNative([Optional] PCWSTR lpAppName, [Optional] PCWSTR lpKeyName, [Optional] PCWSTR lpDefault, [Optional] PWSTR lpReturnedString, uint nSize, [Optional] PCWSTR lpFileName);

    [DllImport("WTSAPI32.dll", ExactSpelling = true, EntryPoint = "WTSQuerySessionInformationW")]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern unsafe BOOL WTSQuerySessionInformationNative([Optional] HANDLE hServer, uint SessionId, WTS_INFO_CLASS WTSInfoClass, PWSTR* ppBuffer, uint* pBytesReturned);

    [SupportedOSPlatform("windows5.1.2600")]
    [OverloadResolutionPriority(1)]
    internal static unsafe void OutputDebugString([Optional] string lpOutputString)
    {
        fixed (char* lpOutputString2 = lpOutputString)
            OutputDebugString((PCWSTR)lpOutputString2);
    }

    [SupportedOSPlatform("windows5.0")]
    internal static BOOL CloseHandle(HANDLE hObject)
    {
        Marshal.SetLastSystemError(0);
        BOOL result = CloseHandleNative(hObject);
        Marshal.SetLastPInvokeError(Marshal.GetLastSystemError());
        return result;
    }
}
