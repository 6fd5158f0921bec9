/*
 * Adds peers to, or removes them from, either the favourites list or the always-monitored list
 * when the fragment asks. The handler is hooked on attach and unhooked on detach. Each request is
 * split into peers to add and peers to remove. Added peers are also queued for monitoring and a
 * profile request, and then each non-empty group goes to the manager in one call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Extensions;
using IXRIRIX.Presentation.Fragments;

namespace IXRIRIX.Presentation.FragmentPresenters
{
    public class FavouritesAddRemoveFragmentPresenter :
        FragmentPresenter<IFavouritesAddRemoveFragment>
    {
        private readonly IFavouritesManager _favouritesManager;
        private readonly IPeerHubManager _peerHubManager;

        public FavouritesAddRemoveFragmentPresenter(IFavouritesManager favouritesManager,
            IPeerHubManager peerHubManager, IViewPresenter parent)
            : base(parent)
        {
            _favouritesManager = favouritesManager;
            _peerHubManager = peerHubManager;
        }

        protected override void OnDetachFragment()
        {
            base.OnDetachFragment();
            Fragment.AddRemoveFavourites -= FragmentOnAddRemoveFavourites;
        }

        private async void FragmentOnAddRemoveFavourites(object sender, FavouritesAddRemoveEventArgs e)
        {
            // Peer models are built from each event peer's Peer value before the start check.
            var pms = e.Peers.Select(s => new PeerModel(s.Peer)).ToArray();

            Exception ex = null;
            try
            {
                if (!await e.InvokeStarting()) return;

                // The split and the manager calls run on one thread-pool task, and an exception
                // from any call ends the task and reaches the catch; for example, a failed add
                // means the removes are not sent.
                await Task.Run(async () =>
                {
                    var toAdd = new List<PeerModel>();
                    var toRemove = new List<PeerModel>();
                    foreach (var pm in pms)
                    {
                        bool isAdd;
                        // ForceAdd and ForceRemove fix the direction, and any other kind toggles:
                        // a peer already on the list is removed, and one not on it is added.
                        // IsAlwaysMonitor selects which list is checked.
                        if (e.Kind == FavouritesAddRemoveEventArgs.AddRemoveKind.ForceAdd)
                            isAdd = true;
                        else if (e.Kind == FavouritesAddRemoveEventArgs.AddRemoveKind.ForceRemove)
                            isAdd = false;
                        else
                            isAdd = !(e.IsAlwaysMonitor
                                ? _favouritesManager.IsAlwaysMonitored(pm.Id)
                                : _favouritesManager.IsFavourite(pm.Id));

                        if (isAdd)
                        {
                            toAdd.Add(pm);

                            // Each added peer is queued on its own for monitoring and for a
                            // profile request before the list update runs.
                            var ph = pm.ToPeerHubPeerModel();
                            _peerHubManager.EnqueueMonitorPeer(new[] { ph }, true);
                            _peerHubManager.EnqueuePeerProfile(ph, false);
                        }
                        else
                        {
                            toRemove.Add(pm);
                        }
                    }

                    // Adds are sent before removes, and an empty group makes no manager call; with
                    // ForceAdd or ForceRemove only one group can be non-empty.
                    if (toAdd.Any())
                    {
                        if (e.IsAlwaysMonitor)
                            await _favouritesManager.AddToAlwaysMonitoredList(toAdd);
                        else
                            await _favouritesManager.AddToFavourites(toAdd);
                    }

                    if (toRemove.Any())
                    {
                        if (e.IsAlwaysMonitor)
                            await _favouritesManager.RemoveFromAlwaysMonitoredList(toRemove);
                        else
                            await _favouritesManager.RemoveFromFavourites(toRemove);
                    }
                }).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                ex = exception;
            }
            finally
            {
                // Completion gets the caught exception or null, including after a declined start.
                OnFragment(f => { e.InvokeCompleted(ex); });
            }
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();
            Fragment.AddRemoveFavourites += FragmentOnAddRemoveFavourites;
        }
    }
}
