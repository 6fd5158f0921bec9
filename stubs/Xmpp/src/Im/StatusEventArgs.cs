// Stand-in for XMPPEngineer.Im.StatusEventArgs (vendor XMPP library): a presence received from a contact's resource.
using System;

namespace XMPPEngineer.Im
{
    public class StatusEventArgs : EventArgs
    {
        public StatusEventArgs(Jid jid, Status status)
        {
            Jid = jid;
            Status = status;
        }

        public Jid Jid { get; }

        public Status Status { get; }
    }
}
