/*
 * Device and platform kinds with explicit integer codes from 0 to 29, so adding a member does not
 * shift the existing codes. VelnoRel alone takes its display text through DescriptionFromBranding,
 * which names a branding resource key instead of giving a literal description.
 */
using IXRIRIX.Common.Branding;

namespace IXRIRIX.Common;

public enum DeviceType
{
    DeviceHub = 0,
    UcServer = 1,
    XsiCti = 2,
    XsiHttp = 3,
    Sip = 4,
    Lync = 5,
    Teams = 6,
    UcOne = 7,
    Demo = 8,
    Xmpp = 9,
    FenreRix = 10,
    VeldeDor = 11,
    CalneTo = 12,
    Webex = 13,
    [DescriptionFromBranding("VelnoRelPlatformNameString")] VelnoRel = 14,
    Telepo = 15,
    RingCentral = 16,
    LogMeIn = 17,
    Bluetooth = 18,
    Zoom = 19,
    Caltetix = 20,
    Dialpad = 21,
    T2600Hz = 22,
    Goto = 23,
    DaldevanTeams = 24,
    Custom = 25,
    VirtualAddinHost = 26,
    DeskphoneCisco = 27,
    DeskphoneJabra = 28,
    Gravatar = 29
}
