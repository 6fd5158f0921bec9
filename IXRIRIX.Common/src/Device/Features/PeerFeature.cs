/*
 * Tracks the peers monitored for a device as reference-counted entries in a concurrent dictionary
 * keyed by peer id. Monitor adds an entry or raises its counter, and asks the subclass through
 * InnerMonitorPeer to start monitoring; the result marks the entry attached, invalid or detached.
 * Unmonitor lowers the counter, and at a count of one or on a hard request it removes the entry
 * and calls InnerUnmonitorPeer. When the device stops being ready every entry is detached, and
 * when it is ready again wanted entries are monitored anew without changing their counters. An
 * optional timer, set from branding, periodically hard-unmonitors entries flagged unwanted.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.EventArgs;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Utils;

namespace IXRIRIX.Common.Device.Features
{
    public abstract class PeerFeature<T> : Feature<T>, IPeerFeature
        where T:IDevice
    {
        /// <summary>
        /// Created only when the configured cleanup interval is positive; otherwise it stays null.
        /// </summary>
        readonly Timer _unwantedTimer;
        readonly ConcurrentDictionary<string, MonitoredPeer> _monitoredPeers = new ConcurrentDictionary<string, MonitoredPeer>();
        /// <summary>
        /// Seconds between unwanted-peer sweeps, read once from branding on first use; zero or less
        /// disables the sweep.
        /// </summary>
        Lazy<int> UnwantedCleanupSeconds { get; } = new Lazy<int>(() => Branding.Branding.Current.TryGetStringOrDefault("PeersUnwantedCleanupSecondsInteger").ToSafe<int>());

        protected PeerFeature(T parent) : base(parent)
        {
            if (UnwantedCleanupSeconds.Value > 0)
            {
                // AutoReset is off, so the next sweep is scheduled only after the current one
                // finishes. For example, 30 seconds gives a 30000 ms wait measured from the end of
                // each sweep.
                _unwantedTimer = new Timer(UnwantedCleanupSeconds.Value * 1000) {AutoReset = false};
                _unwantedTimer.Elapsed += async (object sender, ElapsedEventArgs args) =>
                {
                    // The unwanted entries are copied with ToArray before unmonitoring, because a
                    // hard Unmonitor removes entries from this same dictionary whatever their
                    // counter.
                    await Task.WhenAll(_monitoredPeers.Values
                        .Where(w=>w.IsUnwanted)
                        .ToArray()
                        .Select(s => TaskUtils.WaitSilent(() => Unmonitor(s.ToPeer(this), UnmonitorKind.Hard))));
                    // Restarting after Dispose throws ObjectDisposedException, which is ignored so
                    // the sweep loop ends quietly.
                    try { _unwantedTimer.Start(); } catch (ObjectDisposedException) { }
                };
                _unwantedTimer.Start();
            }
        }

        public virtual void Dispose()
        {
            // Stopping the timer ends the sweeps; monitored entries are left in place.
            _unwantedTimer?.Dispose();
        }
        
        public event EventHandler<MonitoredPeerChangedEventArgs> MonitoredPeerChanged;
        public event EventHandler<AvailabilityEventArgs> MyAvailabilityChanged;
        public event EventHandler MyProfileChanged;
        public event EventHandler<PeerRequestEventArgs> IncomingPeerRequest;

        public virtual string PeerCacheKey => null;
        public virtual int PeerCacheInterval => 3600; // 1 hour;

        public virtual Task<PeerStatus> CheckPeerStatus(Peer peer) => Task.FromResult<PeerStatus>(null);

        /// <summary>
        /// By default no capabilities and no availabilities are advertised.
        /// </summary>
        public virtual PeerFeatureCap[] Caps => new PeerFeatureCap[0];
        public virtual Availability[] SupportedAvailabilities => new Availability[0];
        public virtual Task AcceptPeerRequest(PeerRequest peer, bool accept) => Task.CompletedTask;
        public virtual Task UpdateMyProfile(PeerProfile info) => Task.CompletedTask;
        public virtual Task<PeerProfile> FetchMyProfile() => Task.FromResult<PeerProfile>(null);
        public virtual Task<AvailabilityPair> FetchMyAvailability() => Task.FromResult(AvailabilityPair.None);
        public virtual Task UpdateMyAvailability(AvailabilityPair availability) => Task.CompletedTask;
        public virtual Task<PeerProfile> FetchPeerProfile(Peer peer) => Task.FromResult<PeerProfile>(null);
        public virtual Task<Peer[]> SearchPeers(SearchParameters p) => Task.FromResult(new Peer[0]);

        public abstract Task<Peer[]> FetchPeers();

        public abstract Task<Peer> FetchPeerById(string id);
        public Task UnmonitorAll(UnmonitorKind unmonitorKind = UnmonitorKind.Soft) => InnerUnmonitorAll(unmonitorKind);

        /// <summary>
        /// Throws InvalidOperationException for an unknown id and does nothing for a detached
        /// entry. Unwanted zeroes the counter but keeps the entry, which then drops out of
        /// GetMonitoredPeers(true).
        /// </summary>
        public async Task Unmonitor(Peer peer,UnmonitorKind unmonitorKind=UnmonitorKind.Soft)
        {
            if (_monitoredPeers.TryGetValue(peer.Id, out var mp))
            {
                if (mp.IsDetached)
                    return;

                if (unmonitorKind == UnmonitorKind.Unwanted)
                {
                    mp.Counter = 0;
                    OnMonitoredPeerChanged(mp, MonitoredPeerChangedEventArgs.ChangeType.CounterChanged, mp.Counter, peer);
                } 
                else if (mp.Counter <= 1 || unmonitorKind == UnmonitorKind.Hard)
                {
                    // The entry is removed before the awaited subclass call. Failures of
                    // InnerUnmonitorPeer are swallowed, and Removed is raised either way.
                    _monitoredPeers.TryRemove(peer.Id, out _);
                    
                    try
                    {
                        await InnerUnmonitorPeer(peer);
                    }
                    catch { }
                    finally
                    {
                        OnMonitoredPeerChanged(mp, MonitoredPeerChangedEventArgs.ChangeType.Removed, 0, peer);
                    }
                }
                else
                {
                    mp.Counter--;
                    OnMonitoredPeerChanged(mp, MonitoredPeerChangedEventArgs.ChangeType.CounterChanged, mp.Counter, peer);
                }
            }
            else
                throw new InvalidOperationException($"Peer {peer.Id} not found!");
        }

        protected enum MonitorResultReason
        {
            Valid, Invalid, Detached
        }

        /// <summary>
        /// Result that a subclass returns from InnerMonitorPeer. Message is used only in the
        /// Invalid case, where it is passed to MakeInvalid.
        /// </summary>
        protected struct MonitorResult
        {
            public MonitorResult(MonitorResultReason reason, string message = null)
            {
                Reason = reason;
                Message = message;
            }

            public MonitorResultReason Reason { get; }
            public string Message { get; }
            public static MonitorResult Valid { get; } = new MonitorResult(MonitorResultReason.Valid);

            public static MonitorResult Invalid { get; } = new MonitorResult(MonitorResultReason.Invalid);

            public static MonitorResult Detached { get; } = new MonitorResult(MonitorResultReason.Detached);
        }

        protected abstract Task<MonitorResult> InnerMonitorPeer(Peer peer);
        protected abstract Task InnerUnmonitorPeer(Peer peer);

        /// <summary>
        /// InnerMonitorPeer runs only for a peer not yet tracked, or for a detached entry that is
        /// not invalid; a detached invalid entry is never retried here. In other cases only the
        /// counter changes, and only when increment is true.
        /// </summary>
        public async Task Monitor(Peer peer,bool increment=true)
        {
            if (!_monitoredPeers.TryGetValue(peer.Id, out var p) || p.IsDetached && !p.IsInvalid)
            {
                var isAdded = false;

                // A detached entry being reattached gains one count here only when increment is true.
                if (p == null)
                {
                    p = CreateMonitoredPeer(peer);
                    // isAdded decides whether Added or CounterChanged is raised below.
                    isAdded = _monitoredPeers.TryAdd(peer.Id, p);
                }
                else if (increment) p.Counter++;

                // Any exception from the subclass leaves the entry detached instead of propagating
                // to the caller.
                try
                {
                    var res = await InnerMonitorPeer(peer);

                    switch (res.Reason)
                    {
                        case MonitorResultReason.Valid:
                            p.Attach();
                            break;
                        case MonitorResultReason.Invalid:
                            p.Attach();
                            p.MakeInvalid(res.Message);
                            break;
                        // The entry stays in the dictionary, so it is attempted again when the
                        // device becomes ready.
                        case MonitorResultReason.Detached:
                            p.Detach();
                            break;
                        default:
                            Debug.Assert(false);
                            break;
                    }
                }
                catch { p.Detach();}
                    
                OnMonitoredPeerChanged(p, isAdded ? MonitoredPeerChangedEventArgs.ChangeType.Added : MonitoredPeerChangedEventArgs.ChangeType.CounterChanged,p.Counter,peer);
            }
            else if (increment)
            {
                p.Counter++;
                OnMonitoredPeerChanged(p, MonitoredPeerChangedEventArgs.ChangeType.CounterChanged, p.Counter, peer);
            }
        }

        /// <summary>
        /// wantedOnly keeps only entries whose counter is positive.
        /// </summary>
        public MonitoredPeer[] GetMonitoredPeers(bool wantedOnly=false)
        {
            return _monitoredPeers.Values.Where(w => !wantedOnly || w.Counter > 0).ToArray();
        }

        public MonitoredPeer GetMonitoredPeerById(string id)
            => _monitoredPeers.GetValueOrDefault(id);

        protected virtual MonitoredPeer CreateMonitoredPeer(Peer peer)
        {
            return new MonitoredPeer(peer);
        }

        protected void OnIncomingPeerRequest(PeerRequest p)
        {
            IncomingPeerRequest?.Invoke(this,new PeerRequestEventArgs(p));
        }

        protected virtual void OnMyAvailabilityChanged(AvailabilityPair availability)
        {
            MyAvailabilityChanged?.Invoke(this, new AvailabilityEventArgs(availability));
        }

        protected void OnMyProfileChanged()
        {
            MyProfileChanged?.Invoke(this,System.EventArgs.Empty);
        }

        /// <summary>
        /// Losing readiness marks every entry detached without calling InnerUnmonitorPeer.
        /// Regaining it monitors wanted entries again with increment false, so their counters stay
        /// unchanged.
        /// </summary>
        protected override async void OnDeviceReadyChanged(object sender, ReadyChangedEventArgs e)
        {
            base.OnDeviceReadyChanged(sender, e);

            if (!e.IsReady)
                await DetachAllMonitoredPeers();
            else
                await AttachMonitoredPeers();
        }

        protected virtual void OnMonitoredPeerChanged(MonitoredPeer mp, MonitoredPeerChangedEventArgs.ChangeType ct,int counter=0,Peer peer=null)
        {
            MonitoredPeerChanged?.Invoke(this, new MonitoredPeerChangedEventArgs(mp,ct){Peer=peer,Counter=counter});
        }

        async Task AttachMonitoredPeers()
        {
           // Only entries with a positive counter are passed on, and Monitor itself skips entries
           // that are attached or invalid.
           await Task.WhenAll(GetMonitoredPeers(true).Select(s => Monitor(s.ToPeer(this), false)));
        }

        Task DetachAllMonitoredPeers()
        {
            foreach (var mp in GetMonitoredPeers(false))
                mp.Detach();

            return Task.CompletedTask;
        }

        /// <summary>
        /// Each entry is turned back into a Peer bound to this feature, and all are unmonitored
        /// concurrently with the given kind.
        /// </summary>
        Task InnerUnmonitorAll(UnmonitorKind unmonitorKind = UnmonitorKind.Soft) =>
            Task.WhenAll(_monitoredPeers.Select(s => _monitoredPeers[s.Key].ToPeer(this)).ToArray().
                Select(s => TaskUtils.WaitSilent(()=>s.Unmonitor(unmonitorKind))));
    }
}
