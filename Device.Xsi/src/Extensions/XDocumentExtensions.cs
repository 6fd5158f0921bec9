/*
 * Builds device profiles from an XSI configuration document. A config/device element yields at
 * most one SIP profile, whose transport and port fall back to branding settings. Otherwise, for
 * the UC-One device types, the sip or protocols/sip sections yield either a SIP softphone or a
 * UC-One profile. An XMPP profile is added when XMPP credentials exist. Any other layout returns
 * an empty array, and a null document returns null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Extensions;

namespace Device.Xsi.Extensions
{
    public static class XDocumentExtensions
    {
        /// <summary>
        /// Fixed line port for the XMPP profile, used instead of the caller's deviceLinePort.
        /// </summary>
        public const string XmppId = "xsi_xmpp";
        public static DeviceProfile[] ToDeviceProfiles(this XDocument config, string deviceLinePort, string deviceName, string deviceType, string deviceVersion)
        {
            if (config == null) return null;

            var dev = config.XPathSelectElement("config/device");

            const string UC_GALNOTEC = "Galnotec Communicator - PC";

            // This is null when branding lacks the key. In that case only the constant name
            // selects the UC-One branch, unless deviceType is itself null.
            var xmppDeviceName = Branding.Current.TryGetStringOrDefault("XsiUcOneDeviceNameString", null);

            var items = new List<DeviceProfile>();

            string fix = null;
            if (dev != null)
            {
                var sip = dev.XPathSelectElement("sip");
                var rtp = dev.XPathSelectElement("rtp");
                bool tls = false;
                bool.TryParse(sip?.Element("use-tls")?.Value, out tls);
                if (tls) fix = "Tls";

                // An explicit transport element wins over use-tls. For example, use-tls true with
                // transport "Udp" gives "Udp", while use-tls alone gives "Tls".
                fix = sip?.Element("transport")?.Value ?? fix;
                int? port = sip?.Element("proxy-port")?.Value.ToNullable<int>();
                // With no transport from either element, both transport and port come from
                // branding, so any proxy-port in the config is ignored here. The port becomes 5060
                // when branding has none.
                if (fix == null)
                {
                    fix = Branding.Sip.TransportType.Value.ToSafeString();
                    port = Branding.Sip.Port.Value ?? 5060;
                }

                // Without a sip element nothing is added, and the result is an empty array.
                if (sip != null)
                {

                    // A transport was found but proxy-port was missing, so the branding port or
                    // 5060 is used.
                    if (!port.HasValue) port = Branding.Sip.Port.Value ?? 5060;
                    // PickupCode becomes *97 when the config has no pickup-code element, while the
                    // other custom values stay null when their elements are absent.
                    items.Add(
                        new DeviceProfile(deviceLinePort)
                        {
                            DeviceClass = DeviceClass.SipDevice,
                            DeviceType = DeviceType.Sip,
                            Domain = sip.Element("domain")?.Value,
                            Server = sip.Element("proxy")?.Value,
                            Port = port,
                            Username = sip.Element("username")?.Value,
                            Extension = sip.Element("extension")?.Value,
                            Password = sip.Element("password")?.Value,
                            CustomData =
                            {
                                {"BlfUser", sip.Element("blf-uri")?.Value},
                                {"SipDnsSrv", sip.Element("dnssrv")?.Value},
                                {"SipTransportType", fix},
                                {"SipRtpSecure", rtp?.Element("secure")?.Value},
                                {"SipRtpCodecs", rtp?.Element("codecs")?.Value},
                                {"SipRtpPortStart", rtp?.Element("preferred-audio-port-start")?.Value},
                                {"SipRtpPortEnd", rtp?.Element("preferred-audio-port-end")?.Value},
                                {"PickupCode", sip.Element("pickup-code")?.Value ?? "*97" }
                            }
                        }.WithAudioInfo().WithNetworkInfo());
                }

            }
            else if (deviceType == xmppDeviceName || deviceType == UC_GALNOTEC)
            {
                // A null version becomes empty, so Contains cannot throw. A version containing the
                // teams marker skips every profile and returns an empty array.
                var ver = deviceVersion.ToStringEmptyIfNull();
                if (!ver.Contains("bc-uc: teams"))
                {
                    // Each lookup tries the flat config/sip layout first, then
                    // config/protocols/sip.
                    var sip = config.XPathSelectElement("config/sip")
                              ?? config.XPathSelectElement("config/protocols/sip");
                    var sipCred = config.XPathSelectElement("config/sip/credentials")
                                  ?? config.XPathSelectElement("config/protocols/sip/credentials");
                    var sipAuth = config.XPathSelectElement("config/sip/auth/auth401/default")
                                  ?? config.XPathSelectElement("config/protocols/sip/auth/auth401/default");

                    // The constant device type, or the branding flag read as a bool with false as
                    // default, turns the UC-One config into a plain SIP softphone.
                    if (deviceType == "Galnotec Communicator - PC" || Branding.Current.TryGetStringOrDefault("XsiUcOneAsSoftphoneBoolean", bool.FalseString).To<bool>(false))
                    {

                        // The softphone profile needs a sip section. Without one, only the XMPP
                        // profile below can be added.
                        if (sip != null)
                        {
                            items.Add(
                                new DeviceProfile(deviceLinePort)
                                {
                                    DeviceClass = DeviceClass.SipDevice,
                                    DeviceType = DeviceType.Sip,
                                    Server = sip?.Element("proxy")?.Attribute("address")?.Value,
                                    Domain = sip?.Element("domain")?.Value,
                                    Port = sip?.Element("proxy")?.Attribute("port")?.Value.ToNullable<int>(),
                                    Username = sipAuth?.Element("username")?.Value,
                                    Extension = sipCred?.Element("username")?.Value,
                                    Password = sipAuth?.Element("password")?.Value,
                                }.WithAudioInfo().WithNetworkInfo());
                        }
                    }
                    else
                    {
                        // Unlike the softphone case, this UC-One profile is added even when sip is
                        // null, which leaves server, domain, port and credentials null.
                        items.Add(
                            new DeviceProfile(deviceLinePort)
                            {
                                DeviceType = DeviceType.UcOne,
                                DeviceClass = DeviceClass.XsiUcOneDevice,
                                Server = sip?.Element("proxy")?.Attribute("address")?.Value,
                                Domain = sip?.Element("domain")?.Value,
                                Port = sip?.Element("proxy")?.Attribute("port")?.Value.ToNullable<int>(),
                                Username = sipAuth?.Element("username")?.Value,
                                Extension = sipCred?.Element("username")?.Value,
                                Password = sipAuth?.Element("password")?.Value,
                            });
                    }

                    var xmpp = config.XPathSelectElement("config/protocols/xmpp");
                    var xmppCred = config.XPathSelectElement("config/protocols/xmpp/credentials");
                    // The length comparison is false when credentials or username are missing. The
                    // XMPP profile therefore needs both the xmpp section and a non-empty username.
                    if (xmpp != null && xmppCred?.Element("username")?.Value.Length > 0)
                    {
                        // Port is fixed at 5222, and the server comes from the xmpp domain
                        // element.
                        items.Add(
                            new DeviceProfile(XmppId)
                            {
                                DeviceClass = DeviceClass.XmppDevice,
                                DeviceType = DeviceType.Xmpp,
                                Server = xmpp.Element("domain")?.Value,
                                Port = 5222,
                                Username = xmppCred.Element("username")?.Value,
                                Password = xmppCred.Element("password")?.Value
                            }
                        );
                    }
                }
            }

            return items.ToArray();
        }
    }
}
