using IXRIRIX.Common.Core;

namespace IXRIRIX.Common.Device.Features.PeerData
{
    // Peer data that carries an availability (the bundle key is its member's name).
    public interface IAvailabilityProvider
    {
        AvailabilityPair Availability { get; }
    }
}
