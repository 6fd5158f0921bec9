using System.Threading.Tasks;
using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Exceptions;

namespace Addin.Api
{
    // The API's virtual device in the host's device list: ready once loaded, nothing to connect to or keep alive.
    internal class ApiDevice : DeviceBase
    {
        private readonly IAddinHost _addinHost;

        public ApiDevice(IAddinHost addinHost) : base(DeviceType.VirtualAddinHost)
        {
            _addinHost = addinHost;
        }

        public override bool IsVirtual => true;

        public override IFeature GetFeature(FeatureType type) => null;

        protected override Task<object> InnerLoad(DeviceLoadInfo cfg)
        {
            IsReady = true;
            return Task.FromResult<object>(null);
        }

        protected override Task KeepAliveProc(KeepAliveState arg)
        {
            throw new TerminateKeepAliveException("Virtual Api Device doesn't support keep alive");
        }

        protected override Task InnerUnload(bool reset) => Task.CompletedTask;

        // Without notifyReady the device goes without a ready-state change: the add-in takes it out of the host next.
        public new Task Unload(bool notifyReady) => notifyReady || !IsLoaded ? base.Unload() : InnerUnload(false);
    }
}
