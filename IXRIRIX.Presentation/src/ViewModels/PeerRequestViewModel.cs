/*
 * Wraps a PeerRequest for display and uses the request's Id as its display name, read on each
 * access.
 */
namespace IXRIRIX.Presentation.ViewModels
{
    public class PeerRequestViewModel
    {
        public Common.Device.PeerRequest PeerRequest { get; }

        public PeerRequestViewModel(Common.Device.PeerRequest peerRequest)
        {
            PeerRequest = peerRequest;
        }

        public string DisplayName => PeerRequest.Id;
    }
}
