/*
 * Queries a USB hub by device path through DeviceIoControl for per-port data: its port count, a
 * port's connection state, and the attached device's device descriptor and string descriptors.
 * Each public async method yields once, opens its own hub handle and disposes it before returning,
 * so the calls are independent and can come in any order. GetHubPortConnectorPropertiesAsync
 * chains the others: connection info, then the device descriptor, then the product string, which
 * first asks the device for a language ID. Descriptor requests and replies share one layout, a
 * USB_DESCRIPTOR_REQUEST header followed by the descriptor bytes.
 */
using System.Runtime.InteropServices;
using IXRIRIX.Common.Logging;
using Windows.Win32;
using Windows.Win32.Devices.Usb;
using Windows.Win32.Foundation;
using Windows.Win32.Storage.FileSystem;
using static Windows.Win32.PInvoke;

namespace IXRIRIX.Common.Usb;

public static class UsbHelper
{
    /// <summary>
    /// BCD-coded USB versions in the same form as BcdUSB; for example 0x0310 reads as 3.10.
    /// </summary>
    public const ushort USB_VERSION_1_0 = 0x0100;
    public const ushort USB_VERSION_1_1 = 0x0110;
    public const ushort USB_VERSION_2_0 = 0x0200;
    public const ushort USB_VERSION_3_0 = 0x0300;
    public const ushort USB_VERSION_3_1 = 0x0310;
    public const ushort USB_VERSION_3_2 = 0x0320;

    /// <summary>
    ///     Returns the device descriptor for the device connected to the specified port.
    /// </summary>
    public static async Task<UsbDeviceDescriptor?> GetHubPortDeviceDescriptorAsync(string hubDevicePath, uint portIndex)
    {
        // make sure the IO is not executed on the current thread.
        await Task.Yield();

        // The reply must hold the request header plus one whole device descriptor;
        // SizeOf(descriptorSize) gives that total, and it is used for both the request and the
        // output buffer.
        int descriptorSize = Marshal.SizeOf<USB_DEVICE_DESCRIPTOR>();
        int bufferSize = USB_DESCRIPTOR_REQUEST.SizeOf(descriptorSize);
        Span<byte> requestBuffer = stackalloc byte[bufferSize];
        requestBuffer.Clear();

        // Standard GET_DESCRIPTOR setup packet: bmRequest 0x80 is device-to-host, bRequest 0x06 is
        // GET_DESCRIPTOR, and wValue 0x0100 puts descriptor type 1 (device) in the high byte with
        // index 0. ConnectionIndex selects the hub port.
        MemoryMarshal.Write<USB_DESCRIPTOR_REQUEST>(requestBuffer, new USB_DESCRIPTOR_REQUEST
        {
            ConnectionIndex = portIndex,
            SetupPacket =
            {
                bmRequest = 0x80,
                bRequest = 0x06,
                wValue = 0x0100,
                wIndex = 0x0000,
                wLength = (ushort)descriptorSize
            }
        });


        using var hubHandle = PInvoke.CreateFile(hubDevicePath, (uint)GENERIC_ACCESS_RIGHTS.GENERIC_WRITE, FILE_SHARE_MODE.FILE_SHARE_WRITE, null, FILE_CREATION_DISPOSITION.OPEN_EXISTING, 0, null);
        Span<byte> outputBuffer = stackalloc byte[bufferSize];
        outputBuffer.Clear();
        bool result;
        unsafe
        {
            // The unsafe block is there for the null overlapped pointer; the handle was opened
            // without an overlapped flag, so the call completes before it returns.
            result = PInvoke.DeviceIoControl(
                hubHandle,
                IOCTL_USB_GET_DESCRIPTOR_FROM_NODE_CONNECTION,
                requestBuffer,
                outputBuffer,
                out _,
                null);
        }

        // The descriptor bytes follow the header, starting at SizeOf<USB_DESCRIPTOR_REQUEST>() -
        // 1, where the struct's trailing data byte sits. This read runs even when the call failed;
        // that zero-filled result is dropped below and null is returned.
        var usbDeviceDescriptor = MemoryMarshal.Read<USB_DEVICE_DESCRIPTOR>(outputBuffer.Slice(Marshal.SizeOf<USB_DESCRIPTOR_REQUEST>() - 1));

        return result
            ? new UsbDeviceDescriptor()
            {
                DescriptorType = usbDeviceDescriptor.bDescriptorType,
                BcdUSB = usbDeviceDescriptor.bcdUSB,
                DeviceClass = usbDeviceDescriptor.bDeviceClass,
                DeviceSubClass = usbDeviceDescriptor.bDeviceSubClass,
                DeviceProtocol = usbDeviceDescriptor.bDeviceProtocol,
                MaxPacketSize0 = usbDeviceDescriptor.bMaxPacketSize0,
                VendorId = usbDeviceDescriptor.idVendor,
                ProductId = usbDeviceDescriptor.idProduct,
                BcdDevice = usbDeviceDescriptor.bcdDevice,
                ManufacturerStringIndex = usbDeviceDescriptor.iManufacturer,
                ProductStringIndex = usbDeviceDescriptor.iProduct,
                SerialNumberStringIndex = usbDeviceDescriptor.iSerialNumber,
                NumConfigurations = usbDeviceDescriptor.bNumConfigurations
            }
            : null;
    }


    /// <summary>
    ///     Returns the connector information for the specified port on a
    ///     USB hub.
    /// </summary>
    public static async Task<UsbPortConnectorProperties?> GetHubPortConnectorPropertiesAsync(string hubDevicePath, uint portIndex)
    {
        // make sure the IO is not executed on the current thread.
        await Task.Yield();

        // Get info about the specified port.
        using var hubHandle = PInvoke.CreateFile(hubDevicePath, (uint)GENERIC_ACCESS_RIGHTS.GENERIC_WRITE, FILE_SHARE_MODE.FILE_SHARE_WRITE, null, FILE_CREATION_DISPOSITION.OPEN_EXISTING, 0, null);
        // One buffer serves as input and output: ConnectionIndex selects the port going in, and
        // the hub fills in the remaining fields coming out.
        Span<byte> portInformation = stackalloc byte[Marshal.SizeOf<USB_NODE_CONNECTION_INFORMATION>()];
        portInformation.Clear();
        MemoryMarshal.Write<USB_NODE_CONNECTION_INFORMATION>(portInformation, new USB_NODE_CONNECTION_INFORMATION { ConnectionIndex = portIndex });
        bool result;
        unsafe
        {
            result = PInvoke.DeviceIoControl(
                hubHandle,
                IOCTL_USB_GET_NODE_CONNECTION_INFORMATION,
                portInformation,
                portInformation,
                out _,
                null);
        }
        if (!result)
        {
            return null;
        }
        var nodeConnection = MemoryMarshal.Read<USB_NODE_CONNECTION_INFORMATION>(portInformation);


        // The callee opens its own hub handle. A descriptor that can't be read gives null, just as
        // a failed connection query does.
        UsbDeviceDescriptor? deviceDescriptor = await GetHubPortDeviceDescriptorAsync(hubDevicePath, portIndex);
        if (deviceDescriptor == null)
        {
            return null;
        }

        // A downstream hub is reported only as a fixed device named "hub". Its address, status and
        // descriptor are left unset, and no string is read.
        if (nodeConnection.DeviceIsHub)
        {
            return new UsbPortConnectorProperties
            {
                IsFixedDevice = true,
                DeviceDescription = "hub"
            };
        }

        // Get producet name
        string? deviceDescription = deviceDescriptor.ProductStringIndex == 0 ? null : await GetHubPortStringDescriptorAsync(
            hubDevicePath,
            portIndex,
            deviceDescriptor.ProductStringIndex);

        // DeviceDescription is the product string, or null when ProductStringIndex is 0.
        // ConnectionStatus is cast through int, so UsbConnectionStatusType must keep the native
        // enum's numbering.
        return new UsbPortConnectorProperties
        {
            IsFixedDevice = false,
            DeviceDescription = deviceDescription,

            BusAddress = nodeConnection.DeviceAddress,
            ConnectionIndex = nodeConnection.ConnectionIndex,
            ConnectionStatus = (UsbConnectionStatusType)(int)nodeConnection.ConnectionStatus,
            CurrentConfigurationValue = nodeConnection.CurrentConfigurationValue,

            DeviceDescriptor = deviceDescriptor,
            BcdUSB = deviceDescriptor.BcdUSB,
        };
    }

    /// <summary>
    ///     Returns the number of ports on the specified USB hub.
    /// </summary>
    public static async Task<byte> GetHubPortCountAsync(string hubDevicePath)
    {
        // make sure the IO is not executed on the current thread.
        await Task.Yield();

        // Get the hub's information.
        using var hubHandle = PInvoke.CreateFile(hubDevicePath, (uint)GENERIC_ACCESS_RIGHTS.GENERIC_WRITE, FILE_SHARE_MODE.FILE_SHARE_WRITE, null, FILE_CREATION_DISPOSITION.OPEN_EXISTING, 0, null);
        Span<byte> nodeInformation = stackalloc byte[Marshal.SizeOf<USB_NODE_INFORMATION>()];
        nodeInformation.Clear();
        // NodeType is set to UsbHub before the call, and the reply is then read through the hub
        // branch of the union, u.HubInformation.
        MemoryMarshal.Write<USB_NODE_INFORMATION>(nodeInformation, new USB_NODE_INFORMATION { NodeType = USB_HUB_NODE.UsbHub });
        bool result;
        unsafe
        {
            result = PInvoke.DeviceIoControl(
                hubHandle,
                IOCTL_USB_GET_NODE_INFORMATION,
                nodeInformation,
                nodeInformation,
                out _,
                null);
        }

        // Zero marks failure, so a failed query looks the same as a hub that reports no ports.
        return result
            ? MemoryMarshal.Read<USB_NODE_INFORMATION>(nodeInformation).u.HubInformation.HubDescriptor.bNumberOfPorts
            : (byte)0;
    }

    /// <summary>
    ///     Returns the supported language ID at the specified port, or the default
    ///     ID if there is an error.
    /// </summary>
    private static async unsafe Task<ushort> GetHubPortStringDescriptorLanguageIdAsync(SafeHandle hubHandle, uint portIndex)
    {
        // 0x0409 is the USB language ID for English (United States). It is returned whenever the
        // device's own list can't be read.
        const ushort defaultLanguageId = 0x0409;
        ushort LanguageID = defaultLanguageId;

        try
        {
            // id 为0 说明是 language id string
            var descriptorRequest = new USB_DESCRIPTOR_REQUEST
            {
                ConnectionIndex = portIndex,
                SetupPacket =
                {
                    bmRequest = 0x80, // in request

                    bRequest = 0x06, // String descripter
                    wValue = (ushort)(((ushort)USB_DESCRIPTOR_REQUEST_TYPE.USB_STRING_DESCRIPTOR_TYPE << 8) | (ushort)0),
                    wIndex = 0,//wLANGID
                    wLength = 0xFF
                }
            };

            // bufferSize is the bare request size. It also serves as the threshold below: a reply
            // no longer than that holds no descriptor bytes.
            int bufferSize = Marshal.SizeOf<USB_DESCRIPTOR_REQUEST>(descriptorRequest);
            Span<byte> requestBuffer = stackalloc byte[bufferSize];
            requestBuffer.Clear();
            MemoryMarshal.Write<USB_DESCRIPTOR_REQUEST>(requestBuffer, descriptorRequest);

            // Output room matches wLength 0xFF, the largest size a string descriptor's one-byte
            // length field can state.
            Span<byte> outputBuffer = stackalloc byte[USB_DESCRIPTOR_REQUEST.SizeOf(0xFF)];
            outputBuffer.Clear();
            bool ok = PInvoke.DeviceIoControl(
                hubHandle,
                IOCTL_USB_GET_DESCRIPTOR_FROM_NODE_CONNECTION,
                requestBuffer,
                outputBuffer,
                out uint numBytesReturned,
                null);

            // The reply data is bLength, then bDescriptorType, then 2-byte language IDs. bLength
            // >= 4 means at least one ID is present, and the first ID, at start + 2, is taken.
            // Example: bytes 04 03 09 04 give bLength 4 and ID 0x0409.
            if (ok &&
                numBytesReturned > bufferSize)
            {
                int start = bufferSize - 1;
                if (outputBuffer[start] >= 4)
                {
                    LanguageID = MemoryMarshal.Read<ushort>(outputBuffer.Slice(start + 2, 2));
                }
            }
        }
        catch (Exception e)
        {
            // The exception is logged and not rethrown, so callers get the default ID instead.
            Logger.Warn($"Failed to get language ID for hub port: {hubHandle}({portIndex}), exception: {e}");
        }

        return LanguageID;
    }

    /// <summary>
    ///     Returns the string descriptor at the specified index for the device
    ///     connected to the specified port on a USB hub.
    /// </summary>
    public static async Task<string?> GetHubPortStringDescriptorAsync(string hubDevicePath, uint portIndex, byte stringIndex)
    {
        // make sure the IO is not executed on the current thread.
        await Task.Yield();

        using var hubHandle = PInvoke.CreateFile(hubDevicePath, (uint)GENERIC_ACCESS_RIGHTS.GENERIC_WRITE, FILE_SHARE_MODE.FILE_SHARE_WRITE, null, FILE_CREATION_DISPOSITION.OPEN_EXISTING, 0, null);
        // The language ID is read first on the same handle because the string request below has to
        // name it in wIndex.
        ushort languageId = await GetHubPortStringDescriptorLanguageIdAsync(hubHandle, portIndex);

        // wValue puts the string descriptor type in the high byte and stringIndex in the low byte;
        // for stringIndex 2 it becomes 0x0302.
        var descriptorRequest = new USB_DESCRIPTOR_REQUEST
        {
            ConnectionIndex = portIndex,
            SetupPacket =
            {
                bmRequest = 0x80, // in request

                bRequest = 0x06, // String descripter
                wValue = (ushort)(((ushort)USB_DESCRIPTOR_REQUEST_TYPE.USB_STRING_DESCRIPTOR_TYPE << 8) | stringIndex),
                wIndex = languageId,//wLANGID
                wLength = 0xFF
            }
        };

        var requestBuffer = new byte[Marshal.SizeOf<USB_DESCRIPTOR_REQUEST>()];
        MemoryMarshal.Write<USB_DESCRIPTOR_REQUEST>(requestBuffer, descriptorRequest);

        // The output length is computed with USB_MAXCHILDREN as the data size, while the slice
        // below takes 0xFF bytes after the header, so this buffer must be at least that large.
        var outputBuffer = new byte[USB_DESCRIPTOR_REQUEST.SizeOf(USB_MAXCHILDREN)];

        unsafe
        {
            PInvoke.DeviceIoControl(
                hubHandle,
                IOCTL_USB_GET_DESCRIPTOR_FROM_NODE_CONNECTION,
                requestBuffer,
                outputBuffer,
                out _,
                null);
        }

        // The parser receives the 0xFF bytes after the header, starting at the descriptor's length
        // byte. If the call fails, this buffer is still all zeros.
        string? stringDescriptor = UsbBasic.ReadStringDescriptor(outputBuffer.AsSpan(Marshal.SizeOf<USB_DESCRIPTOR_REQUEST>() - 1, 0xFF));

        return stringDescriptor;
    }

    /// <summary>
    ///     Returns the identifier of a device from its hub port and, when present,
    ///     its companion hub port, ordered so that both sides give the same value.
    /// </summary>
    public static string GetCompositeDeviceHubId(string deviceHubPath, ushort deviceHubPort, string companionHubSymbolicLinkName, ushort companionPortNumber)
    {
        // With no companion hub the ID is just path and port joined; for example "hubA" and 3 give
        // "hubA3".
        if (string.IsNullOrWhiteSpace(companionHubSymbolicLinkName))
        {
            return $"{deviceHubPath}{deviceHubPort}";
        }

        string devicePortId = deviceHubPath + deviceHubPort.ToString();
        string companionPortId = companionHubSymbolicLinkName + companionPortNumber.ToString();

        // The culture-sensitive CompareTo puts the smaller port ID first, so both sides of a pair
        // build the same string. Example: device "A"/2 with companion "B"/1 compares "A2" to "B1"
        // and gives "A2|B1". With the arguments swapped, "B1" is compared to "A2", and the result
        // is again "A2|B1".
        return devicePortId.CompareTo(companionPortId) >= 0
            ? $"{companionHubSymbolicLinkName}{companionPortNumber}|{deviceHubPath}{deviceHubPort}"
            : $"{deviceHubPath}{deviceHubPort}|{companionHubSymbolicLinkName}{companionPortNumber}";
    }
}
