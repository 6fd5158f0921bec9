// Stand-in for the TAPI structures a service provider fills in. Each starts with its total/needed/used sizes and keeps
// its fixed part at the size the provider counts with (228, 252, 112 bytes...), followed by its variable data.
using System.Runtime.InteropServices;

namespace Tapi
{
    [StructLayout(LayoutKind.Sequential)]
    public struct LINEADDRESSCAPS
    {
        public int dwTotalSize, dwNeededSize, dwUsedSize, dwAddressSize, dwAddressOffset;
        public LINEADDRESSSHARING dwAddressSharing;
        public LINECALLINFOSTATE dwCallInfoStates;
        public LINECALLPARTYID dwCallerIDFlags, dwCalledIDFlags;
        public LINECALLSTATE dwCallStates;
        public LINEDISCONNECTMODE dwDisconnectModes;
        public int dwMaxNumActiveCalls, dwMaxNumOnHoldCalls, dwMaxNumOnHoldPendingCalls, dwMaxNumConference;
        public LINEADDRCAPFLAGS dwAddrCapFlags;
        public LINECALLFEATURE dwCallFeatures;
        public LINEADDRFEATURE dwAddressFeatures;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 228 - 18 * 4)] public byte[] Reserved;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)] public byte[] Data;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct LINEADDRESSSTATUS
    {
        public int dwTotalSize, dwNeededSize, dwUsedSize, dwNumActiveCalls, dwNumOnHoldCalls;
        public LINEADDRFEATURE dwAddressFeatures;
        public int dwForwardNumEntries, dwForwardSize, dwForwardOffset;
        public LINEFORWARDMODE dwForwardMode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64 - 10 * 4 + 32)] public byte[] Reserved;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct LINEDEVCAPS
    {
        public int dwTotalSize, dwNeededSize, dwUsedSize, dwProviderInfoSize, dwProviderInfoOffset, dwSwitchInfoSize, dwSwitchInfoOffset, dwPermanentLineID, dwLineNameSize, dwLineNameOffset;
        public LINESTRINGFORMAT dwStringFormat;
        public LINEADDRESSMODE dwAddressModes;
        public int dwNumAddresses;
        public LINEBEARERMODE dwBearerModes;
        public LINEMEDIAMODE dwMediaModes;
        public int dwDevCapFlags, dwMaxNumActiveCalls, dwRingModes;
        public LINEDEVSTATE dwLineStates;
        public LINEFEATURE dwLineFeatures;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 252 - 20 * 4)] public byte[] Reserved;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)] public byte[] Data;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct LINEDEVSTATUS
    {
        public int dwTotalSize, dwNeededSize, dwUsedSize, dwNumActiveCalls, dwNumOnHoldCalls;
        public LINEMEDIAMODE dwOpenMediaModes;
        public LINEFEATURE dwLineFeatures;
        public LINEDEVSTATUSFLAGS dwDevStatusFlags;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 176 - 8 * 4)] public byte[] Reserved;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct LINETRANSLATECAPS
    {
        public int dwTotalSize, dwNeededSize, dwUsedSize, dwNumLocations, dwLocationListSize, dwLocationListOffset, dwCurrentLocationID, dwNumCards, dwPermanentLocationID,
            dwLocationNameSize, dwLocationNameOffset, dwCountryCode, dwCityCodeSize, dwCityCodeOffset, dwLocalAccessCodeSize, dwLocalAccessCodeOffset,
            dwLongDistanceAccessCodeSize, dwLongDistanceAccessCodeOffset, dwTollPrefixListSize, dwTollPrefixListOffset, dwCountryID, dwOptions,
            dwCancelCallWaitingSize, dwCancelCallWaitingOffset;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 112 - 24 * 4)] public byte[] Reserved;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)] public byte[] Data;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct lineExtensionId
    {
        public uint dwExtensionID0, dwExtensionID1, dwExtensionID2, dwExtensionID3;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct DRVLINE
    {
        public nint htLine;
        public LineEvent_Delegate pfnEventProc;
        public uint dwDeviceID;
    }

    // What a provider sends its UI DLL (TUISPI_providerGenericDialog) through LINE_CREATEDIALOGINSTANCE.
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public unsafe struct TUISPICREATEDIALOGINSTANCEPARAMS
    {
        public uint dwRequestID;
        public int* hdDlgInst;
        public string lpszUIDLLName;
        public string lpParams;
        public int dwSize;
    }
}
