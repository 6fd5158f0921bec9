/*
 * SIP transport protocols, where Udp is 0, Tls is 1 and Tcp is 2.
 */
namespace IXRIRIX.Common;

public enum SipTransportType
{
	Udp = 0,
	Tls = 1,
	Tcp = 2
}
