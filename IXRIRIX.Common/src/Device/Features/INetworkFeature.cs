/*
 * Declares a device feature set up synchronously from a NetworkInfo, unlike the awaited audio
 * setup.
 */
namespace IXRIRIX.Common.Device.Features {
    public interface INetworkFeature : IFeature {

        void Setup(NetworkInfo info);
    }
}
