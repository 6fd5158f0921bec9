/*
 * Declares a device feature whose audio is set up asynchronously from an AudioInfo.
 */
using System.Threading.Tasks;

namespace IXRIRIX.Common.Device.Features {
    public interface IAudioFeature : IFeature {

        Task Setup(AudioInfo info);
    }
}
