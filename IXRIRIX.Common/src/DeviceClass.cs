using System.ComponentModel;

namespace IXRIRIX.Common
{
    // What kind of endpoint a device or dialing endpoint is; shown to users through its description.
    public enum DeviceClass
    {
        [Description("Unknown")] Unknown = 0,
        [Description("All devices")] Multi,
        [Description("Desk phone")] Deskphone,
        [Description("Phone")] Phone,
        [Description("Phone (native)")] PhoneNative,
        [Description("Hardware phone")] HardwarePhone,
        [Description("Physical device")] PhysicalDevice,
        [Description("Softphone")] Softphone,
        [Description("Portal softphone")] PortalSoftphone,
        [Description("Web portal")] WebPortal,
        [Description("Mobile")] Mobile,
        [Description("UC mobile")] UcMobile,
        [Description("UC desktop")] UcDesktop,
        [Description("SIP user agent")] SipUa,
        [Description("SIP device")] SipDevice,
        [Description("SIP endpoint")] SipEndPoint,
        [Description("VoIP SIP")] VoipSip,
        [Description("VoIP phone")] VoipPhone,
        [Description("UC One device")] XsiUcOneDevice,
        [Description("XMPP device")] XmppDevice,
        [Description("IM system")] IMSystem,
        [Description("Teams")] Teams,
        [Description("Teams connector")] TeamsConnector,
        [Description("Forwarding profile")] ForwardingProfile,
        [Description("Audio")] Audio,
        [Description("PBX")] PBX,
        [Description("Peer profile")] PeerProfile,
        [Description("Serial port")] SerialPort,
        [Description("Graph endpoint")] ArtificalGraphEndpoint
    }
}
