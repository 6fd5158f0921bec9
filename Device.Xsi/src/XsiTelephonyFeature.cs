using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;

namespace Device.Xsi
{
    // Call control shared by the XSI devices: calls go out from the chosen endpoint ("xsi:" is the user's own phone,
    // other ids name a location such as a remote office); call states come from the device's call events.
    public abstract class XsiTelephonyFeature<T> : TelephonyFeature<T> where T : XsiDevice
    {
        protected XsiTelephonyFeature(T device) : base(device)
        {
        }

        public override DialingEndpoint[] DialingEndpoints => Device.LoadInfo?.DialingEndpoints?.Length > 0
            ? base.DialingEndpoints
            : new[] { new DialingEndpoint(this, "xsi:", "", Device.LoadInfo?.DeviceClass ?? DeviceClass.Deskphone, null, true) };

        public override Call CreateCall(CallUpdateInfo info) => new XsiCall(this, info, true);

        protected abstract Task InnerSetPreferredEndpoint(DialingEndpoint e);

        protected abstract Task<Call> InnerInnerMakeCallAsync(PreparedNumber destination, DialingEndpoint dialingEndpoint, string origin = null);

        public override Task SetPreferredEndpoint(DialingEndpoint e = null) => InnerSetPreferredEndpoint(e);

        protected override Task<Call> InnerMakeCallAsync(PreparedNumber destination, DialingEndpoint dialingEndpoint, string origin = null)
        {
            var endpoint = dialingEndpoint ?? DialingEndpoints.FirstOrDefault(e => e.IsPrimary) ?? DialingEndpoints.First();
            return InnerInnerMakeCallAsync(destination, endpoint, origin);
        }

        // A feature code is dialled like a number.
        public override Task<Call> FeatureCall(PreparedNumber destination, DialingEndpoint dialingEndpoint) => InnerMakeCallAsync(destination, dialingEndpoint);
    }
}
