/*
 * Asynchronous request to add peers to favourites or remove them, either for one peer or for many
 * at once.
 */
namespace IXRIRIX.Presentation.EventArgs
{
    using System.Collections.Generic;
    using System.Linq;
    using IXRIRIX.Presentation.ViewModels;

    public class FavouritesAddRemoveEventArgs : AsyncEventArgs
    {
        /// <summary>
        /// Kind defaults to Auto, value 0. Only MultipleAtOnce sets it; the single-peer constructor
        /// never does.
        /// </summary>
        public enum AddRemoveKind
        {
            Auto = 0,

            ForceAdd = 1,

            ForceRemove = 2,
        }

        /// <summary>
        /// Wraps the single peer in a one-element array and reuses the private constructor.
        /// </summary>
        public FavouritesAddRemoveEventArgs(PeerHubModelViewModel vm, bool isAlwaysMonitor = false)
            : this(new[] { vm }, isAlwaysMonitor)
        {
        }

        public AddRemoveKind Kind { get; set; }

        public static FavouritesAddRemoveEventArgs MultipleAtOnce(IEnumerable<PeerHubModelViewModel> peers, bool isAlwaysMonitor = false, AddRemoveKind kind = AddRemoveKind.Auto)
        {
            return new FavouritesAddRemoveEventArgs(peers, isAlwaysMonitor) { Kind = kind };
        }

        /// <summary>
        /// ToArray copies the sequence, so later changes to the source do not reach Peers and a
        /// lazy query runs only once, here. A null sequence throws.
        /// </summary>
        private FavouritesAddRemoveEventArgs(IEnumerable<PeerHubModelViewModel> peers, bool isAlwaysMonitor)
        {
            Peers = peers.ToArray();
            IsAlwaysMonitor = isAlwaysMonitor;
        }

        public PeerHubModelViewModel[] Peers { get; }

        public bool IsAlwaysMonitor { get; }

    }
}
