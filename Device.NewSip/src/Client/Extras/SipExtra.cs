using Device.NewSip.Utils;
using IXRIRIX.Common.Extensions;

namespace Device.NewSip.Client.Extras
{
    // One part of a multipart SIP body; a dialog-info part is read into a dialoginfo.
    public class SipExtra
    {
        public SipExtra(SipParser.Parsed part)
        {
            Content = part.Body.TryDeserialize(out dialoginfo info) ? info : (object)part.Body;
        }

        public object Content { get; }
    }
}
