/*
 * Immutable copy of a USB standard device descriptor, one property per field, filled by UsbHelper
 * from a hub's reply. BCD fields read like 0x0200 for 2.00, and a string index of 0 means the
 * device has no such string.
 */
namespace IXRIRIX.Common.Usb;
public record UsbDeviceDescriptor
{
    public required byte DescriptorType { get; init; }
    public required ushort BcdUSB { get; init; }
    public required byte DeviceClass { get; init; }
    public required byte DeviceSubClass { get; init; }
    public required byte DeviceProtocol { get; init; }
    public required byte MaxPacketSize0 { get; init; }
    public required ushort VendorId { get; init; }
    public required ushort ProductId { get; init; }
    public required ushort BcdDevice { get; init; }
    public required byte ManufacturerStringIndex { get; init; }
    public required byte ProductStringIndex { get; init; }
    public required byte SerialNumberStringIndex { get; init; }
    public required byte NumConfigurations { get; init; }
}
