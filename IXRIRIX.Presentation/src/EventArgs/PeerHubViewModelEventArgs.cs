/*
 * Synchronous arguments carrying a presence peer view model through the generic ViewModelEventArgs
 * base.
 */
namespace IXRIRIX.Presentation.EventArgs
{
    using IXRIRIX.Presentation.ViewModels;

    public class PeerHubViewModelEventArgs : ViewModelEventArgs<PeerHubModelViewModel>
    {
        public PeerHubViewModelEventArgs(PeerHubModelViewModel peerViewModel)
            : base(peerViewModel)
        {
        }
    }
}
