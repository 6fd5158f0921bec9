/*
 * Immutable record describing one USB port's connector: its connection index, capability flags and
 * companion port location. Members marked required must be set in the object initializer.
 */
namespace IXRIRIX.Common.Usb;

public record UsbPortConnectorProperties
{
    public required uint ConnectionIndex { get; init; }
    public bool PortIsUserConnectable { get; init; }
    public bool PortIsDebugCapable { get; init; }
    public bool PortHasMultipleCompanions { get; init; }
    public bool PortConnectorIsTypeC { get; init; }

    public required ushort CompanionIndex { get; init; }
    public required ushort CompanionPortNumber { get; init; }
    public required string CompanionHubSymbolicLinkName { get; init; }
}
