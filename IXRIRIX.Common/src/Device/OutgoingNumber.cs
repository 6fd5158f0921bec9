/*
 * Immutable outgoing number offered by a call center, with an id, a description and a prepared
 * number. SetOutgoingNumber asks that call center's parent feature to select this number.
 */
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device.Features;

namespace IXRIRIX.Common.Device
{
    public class OutgoingNumber
    {
        public OutgoingNumber(CallCenter callCenter, string id, string desc, PreparedNumber number)
        {
            CallCenter = callCenter;
            Id = id;
            Description = desc;
            Number = number;            
        }

        public CallCenter CallCenter { get; }
        public string Id { get; }
        public PreparedNumber Number { get; }
        public string Description { get; }
        public Task SetOutgoingNumber() => CallCenter.Parent.SetOutgoingNumber(this);
    }
}
