// Stand-in for XMPPEngineer.Im.XmppIm (vendor XMPP library): the instant-messaging layer over the client's stream.
using XMPPEngineer.Core;

namespace XMPPEngineer.Im
{
    public class XmppIm
    {
        internal XmppIm(XmppCore core)
        {
            Core = core;
        }

        public XmppCore Core { get; }
    }
}
