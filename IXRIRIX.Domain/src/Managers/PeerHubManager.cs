/*
 * Wraps a session's peer hub and device hub in one manager that re-raises hub events and tracks
 * the user's own profile, availability, capability readiness, loaded peers and pending peer
 * requests. Device load, add, removal and readiness changes all go through OnDeviceReady, which
 * clears the peer profile cache, refetches the user's profile and availability, and one second
 * later recomputes the ready caps and reloads peers. Two background loops started in the
 * constructor drain queues: one fetches peer profiles through the session's profile cache, and the
 * other monitors or unmonitors batches of peers on the hub. Events, loops and scheduled actions
 * run on different threads, so shared state sits in concurrent collections or behind locks, and
 * Dispose cancels both loops.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Nito.AsyncEx;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.EventArgs;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Storage;
using IXRIRIX.Domain.EventArgs;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Domain.Managers
{
    public class PeerHubManager: IPeerHubManager
    {
        public PeerHubManager(UcSession session)
        {
            _session = session;
            // The hub is cached in a field because nearly every member forwards to it, and the
            // handlers wired below must stay attached for the manager's lifetime.
            _peerHub = session.PeerHub;
            _peerHub.LargeModeChanged += (sender, args) =>
                LargeModeChanged.Raise(this);
            // The async lambda is async void; FetchMyAvailability catches its own exceptions, so
            // none escape this handler.
            _peerHub.MyAvailabilityChanged += async (sender, args) =>
                await FetchMyAvailability();
            _peerHub.PeerProfileChanged += PeerHubOnPeerProfileChanged;
            _peerHub.MyProfileChanged += OnMyProfileChanged;
            // Hub peer-info updates are re-raised with this manager as sender, and the hub's
            // update result is carried along on the new event args.
            _peerHub.PeerInfoUpdated += 
                (sender, args) =>
                    PeerInfoUpdated.Raise(
                        this,
                        new PeerHubPeerInfoModelEventArgs(args.PeerInfo){UpdateResult = args.UpdateResult});
            _peerHub.IncomingPeerRequest += OnPeerRequest;

            // Added devices take the same path as loaded ones, so each subscribes to ReadyChanged
            // and gets an immediate readiness pass.
            _session.DeviceHub.DeviceLoaded += (s, args) => OnDeviceLoaded(args.Device);
            _session.DeviceHub.DeviceAdded += (sender, args) => OnDeviceLoaded(args.Device);
            _session.DeviceHub.DeviceRemoved += (sender, args) => OnDeviceUnloaded(args.Device);
            // Devices that were already loaded before these handlers were attached are walked
            // here, so they also get a ReadyChanged subscription and a first readiness pass.
            foreach (var dev in _session.DeviceHub.LoadUnloadDevices.Where(w => w.IsLoaded))
                OnDeviceLoaded(dev);

            // Profile consumer loop: the queue is backed by a ConcurrentStack, so the most
            // recently enqueued request is handled first. Cancelling the token makes
            // GetConsumingEnumerable throw OperationCanceledException, which ends the loop.
            _profileTask = RunningTask.Start(async (token) => 
            {
                foreach (var i in _peerProfileQueue.GetConsumingEnumerable(token))
                {
                    try
                    {
                        // Each failure is logged and the loop moves on, so one bad peer does not
                        // stop later requests.
                        await GetOrFetchPeerProfile(i.Peer, i.Force);
                    }
                    catch(Exception e)
                    {
                        Logger.Exception(e);
                    }
                }
            });

            // Monitor consumer loop: batches are taken in FIFO order, and all peers of a batch run
            // in parallel. The next batch starts only after every peer in the current one has
            // finished. Take(token) throws on cancellation, which ends the task.
            _monitorTask = RunningTask.Start(async (token) =>
            {
                while (!_monitoredPeersQueue.IsCompleted)
                {
                    var item = _monitoredPeersQueue.Take(token);
                    await Task.WhenAll(item.Peers.Select(async (s) =>
                    {
                        // The try sits inside the per-peer lambda, so one peer's failure is logged
                        // without faulting Task.WhenAll for the rest of the batch.
                        try
                        {
                            if (item.Monitor)
                                await s.Monitor(_peerHub);
                            else
                                await s.Unmonitor(_peerHub);
                        }
                        catch(Exception e)
                        {
                            Logger.Exception(e);
                        }
                    }));
                }
            });
        }

        private void PeerHubOnPeerProfileChanged(object sender, PeerHubModelEventArgs e)
        {
            PeerProfileChanged?.Invoke(this, e);
        }

        #region Devices

        /// <summary>
        /// The handler is detached before the readiness pass, so a removed device no longer
        /// triggers updates, while the cache, availability and caps are still recomputed for its
        /// current state.
        /// </summary>
        private void OnDeviceUnloaded(IDevice device)
        {
            device.ReadyChanged -= DeviceOnReadyChanged;
            OnDeviceReady(device);
        }

        private void OnDeviceLoaded(IDevice device)
        {
            device.ReadyChanged += DeviceOnReadyChanged;
            OnDeviceReady(device);
        }

        private void DeviceOnReadyChanged(object sender, ReadyChangedEventArgs e)
        {
            OnDeviceReady((IDevice) sender);
        }

        /// <summary>
        /// Called on load, add, removal and every ReadyChanged. The cache clear and profile fetch
        /// happen only when the device is ready, but availability is refetched on any change for a
        /// monitor device type, whether it became ready or not.
        /// </summary>
        private void OnDeviceReady(IDevice device)
        {
            if (device.IsReady)
                _session.PeerProfileCache.Clear();
            
            if(device.IsReady && _peerHub.ProfilePeerDevices.Contains(device.DeviceType))
                Task.Run(FetchMyProfile);

            if (_peerHub.MonitorPeerDevices.Contains(device.DeviceType))
                Task.Run(FetchMyAvailability);

            _scheduler.ScheduleAction(
                TimeSpan.FromSeconds(1),
                // Some Device-Accounts may not be ready after IsReady changed, so we intentionally
                // wait one more second before querying PeerProfile caps.
                () =>
                {
                    UpdateCapsReady();
                    // Virtual devices and devices that are not ready still update caps but never
                    // trigger a peer reload.
                    if (device.IsReady && !device.IsVirtual)
                        Task.Run(() => UpdatePeers());
                }, "OnDeviceReady");
        }

        private async Task FetchMyAvailability()
        {
            try
            {
                // Assigning through the property raises AvailabilityChanged only when the value
                // differs from the current one.
                Availability = await _peerHub.FetchMyAvailability();
            }
            catch
            {
                // On any failure availability falls back to Unknown rather than keeping a stale
                // value; if it is already Unknown with the same absence text, no event fires.
                Availability = new AvailabilityPair(IXRIRIX.Common.Availability.Unknown);
            }
        }

        /// <summary>
        /// Compares the hub's current readiness of every PeerFeatureCap value with the set and
        /// raises one event per cap that flipped. Example: cap X becomes ready and is not in the
        /// set, so Add returns true and (X, true) is raised; on the next pass Add returns false and
        /// nothing is raised.
        /// </summary>
        private void UpdateCapsReady()
        {
            foreach (PeerFeatureCap cap in Enum.GetValues(typeof(PeerFeatureCap)))
            {
                var changed = false;
                var ready = _peerHub.IsCapReady(cap);
                if (ready)
                {
                    if (_capsReady.Add(cap))
                        changed = true;
                }
                else
                {
                    if (_capsReady.Remove(cap))
                        changed = true;
                }

                if (changed)
                    CapReadyChanged.Raise(this, new PeerCapReadyChangedEventArgs(cap, ready));
            }
        }

        #endregion Devices

        #region Peer Requests

        private void OnPeerRequest(object sender, PeerRequestEventArgs e)
        {
            var r = e.PeerRequest;
            // Requests are keyed by id, case-insensitively; a repeated id replaces the earlier
            // entry before the event is re-raised.
            _peerRequests[r.Id] = r;
            IncomingPeerRequest?.Invoke(this, e);
        }

        #endregion Peer Requests

        #region My Profile

        /// <summary>
        /// The hub's change notice carries no data, so the profile is refetched off the event
        /// thread and published through MyProfile.
        /// </summary>
        private void OnMyProfileChanged(object o, System.EventArgs e)
        {
            Task.Run(FetchMyProfile);
        }

        private async Task FetchMyProfile()
        {
            try
            {
                MyProfile = await _peerHub.FetchMyProfile();
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
        }

        #endregion My Profile

        #region My Availability

        public Task SetMyAvailability(AvailabilityPair availability)
        {
            return _peerHub.UpdateMyAvailability(availability);
        }

        /// <summary>
        /// Returns the summary state of the caps of the profile peer features.
        /// </summary>
        public MyState MyProfileState
        {
            get
            {
                // With no profile device types at all, the state is NotAvailable even if feature
                // caps would set flags.
                if(!_peerHub.ProfilePeerDevices.Any())
                    return MyState.NotAvailable;

                var state = MyState.NotAvailable;
                foreach (var peerFeature in _peerHub.OrderedProfilePeerFeatures)
                {
                    if (peerFeature.Caps.Contains(PeerFeatureCap.WriteMyProfile))
                        state |= MyState.Read;
                    if (peerFeature.Caps.Contains(PeerFeatureCap.WriteMyAvailability))
                        state |= MyState.Write;
                }

                return state;
            }
        }

        /// <summary>
        /// Returns the summary state of the caps of the monitor and availability peer features.
        /// </summary>
        public MyState MyAvailabilityState
        {
            get
            {
                var state = MyState.NotAvailable;
                foreach (var peerFeature in _peerHub.MonitorPeerFeatures)
                {
                    // Only one monitoring peer feature with the cap is required.
                    if (peerFeature.Caps.Contains(PeerFeatureCap.ReadMyAvailability))
                    {
                        // The subscribe cap maps to MyState.Read, and the summarize cap on the
                        // next loop maps to AvailabilityPublish. The property reuses these flags,
                        // so their names do not match the availability meaning here.
                        state |= MyState.Read;
                        break;
                    }
                }
                // Write is added if any availability feature has the cap, so the result is
                // NotAvailable, Read, Write, or both together.
                foreach (var peerFeature in _peerHub.AvailabilityPeerFeatures)
                {
                    if (peerFeature.Caps.Contains(PeerFeatureCap.WriteMyAvailability))
                    {
                        state |= MyState.Write;
                        break;
                    }
                }

                return state;
            }
        }
        #endregion My Availability
        #region Peers

        public event EventHandler PeersChanged;
        public event EventHandler LargeModeChanged;

        public PeerHubPeerInfoModel GetPeerInfo(PeerHubPeerModel peer)
        {
            return _peerHub.GetMonitoredPeerInfo(peer.Id);
        }

        /// <summary>
        /// Requests go onto a stack-backed queue, so a newer request for any peer is processed
        /// before older pending ones.
        /// </summary>
        public void EnqueuePeerProfile(PeerHubPeerModel peer, bool force)
        {
            var p = new FetchPeerInfoData(peer, force);
            _peerProfileQueue.Add(p);
        }

        /// <summary>
        /// Matches peers on Contact.DisplayTel. It returns false without enqueuing when no loaded
        /// peer matches, and true once the request is queued.
        /// </summary>
        public bool EnqueuePeerProfileByTel(string tel, bool force)
        {
            var peer = Peers.FirstOrDefault(f => f.Contact.DisplayTel == tel);
            if (peer == null)
                return false;

            var p = new FetchPeerInfoData(peer, force);
            _peerProfileQueue.Add(p);

            return true;
        }

        /// <summary>
        /// Unlike the enqueue path, this awaits the fetch directly, so a fetch exception reaches
        /// the caller; null is returned when no peer matches or when no profile results.
        /// </summary>
        public async Task<RawImage> FetchAvatarByTel(string tel)
        {
            var peer = Peers.FirstOrDefault(f => f.Contact.DisplayTel == tel);
            if (peer == null)
                return null;

            var pinfo = await GetOrFetchPeerProfile(peer, force: false);
            return pinfo?.Photo;
        }

        public event EventHandler<FetchPeerHubModelEventArgs> PeerProfileFetched;
        public event EventHandler<PeerHubPeerInfoModelEventArgs> PeerInfoUpdated;
        public event EventHandler AvailabilityChanged;
        public event EventHandler MyProfileChanged;
        public event EventHandler<PeerHubModelEventArgs> PeerProfileChanged;
        public event EventHandler<PeerRequestEventArgs> IncomingPeerRequest;
        public event EventHandler<PeerCapReadyChangedEventArgs> CapReadyChanged;

        public PeerHubPeerModel FindPeerById(string id)
        {
            return _fetchedPeers.FirstOrDefault(f => f.Id == id);
        }

        /// <summary>
        /// Reads only the session cache and never fetches; the returned entry may be an empty
        /// marker stored after a fetch that found no profile.
        /// </summary>
        public PeerProfileModel GetPeerProfile(PeerHubPeerModel peer)
        {
            if (_session.PeerProfileCache.TryGetValue(peer.Id, out var result, noUpdateSave: false))
            {
                return (PeerProfileModel) result;
            }

            return null;
        }

        [Serializable]
        private class CachedPeerProfileModel: PeerProfileModel
        {

            /// <summary>
            /// Each entry is stamped with the id of the process that created it, so
            /// GetOrFetchPeerProfile can tell entries made by this process from others and refetch
            /// the latter.
            /// </summary>
            public CachedPeerProfileModel()
            {
                ProcessId = UcEnvironment.ProcessId;
            }

            public CachedPeerProfileModel(PeerProfile peerInfo): base(peerInfo)
            {
                ProcessId = UcEnvironment.ProcessId;
            }

            public int ProcessId { get; set; }

            // Flag if we have fetched empty data
            public bool IsEmpty { get; set; }
        }

        /// <summary>
        /// A cached entry is reused only when force is false and it was stamped by the current
        /// process; otherwise the hub is queried. PeerProfileFetched fires for any non-null result,
        /// including empty markers, whether it came from the cache or from a fetch.
        /// </summary>
        private async Task<PeerProfileModel> GetOrFetchPeerProfile(PeerHubPeerModel peer, bool force)
        {
            CachedPeerProfileModel result = (CachedPeerProfileModel)GetPeerProfile(peer);
            if (force || result == null || result.ProcessId != UcEnvironment.ProcessId)
            {
                result = (CachedPeerProfileModel) (await FetchPeerProfile(peer));
            }

            if (result != null)
            {
                PeerProfileFetched?.Invoke(this, new FetchPeerHubModelEventArgs(peer){Result = result});
            }

            return result;
        }

        /// <summary>
        /// The same time-to-live is passed to the cache for successful, empty and failed fetch
        /// results.
        /// </summary>
        private const int CachedPeerInfoModelTtl = 86400;

        private async Task<PeerProfileModel> FetchPeerProfile(PeerHubPeerModel peer)
        {
            CachedPeerProfileModel res;
            try
            {
                var pinfo = await _peerHub.FetchPeerProfile(peer);
                // A null profile is still cached as an IsEmpty marker, so later lookups find an
                // entry instead of querying the hub again.
                res = pinfo == null
                    ? new CachedPeerProfileModel {IsEmpty = true}
                    : new CachedPeerProfileModel(pinfo);
                _session.PeerProfileCache.Update(peer.Id, res, CachedPeerInfoModelTtl);
            }
            catch
            {
                // On failure the entry is overwritten with null before rethrowing, so a previously
                // cached profile is not kept after a failed fetch.
                _session.PeerProfileCache.Update(peer.Id, null, CachedPeerInfoModelTtl);
                throw;
            }

            return res;
        }

        public void EnqueueMonitorPeer(PeerHubPeerModel[] peers, bool monitor)
        {
            _monitoredPeersQueue.Add(new MonitorPeersData(peers, monitor));
        }

        private class MonitorPeersData
        {
            public PeerHubPeerModel[] Peers { get; }
            public bool Monitor { get; }

            public MonitorPeersData(PeerHubPeerModel[] peers, bool monitor)
            {
                Peers = peers;
                Monitor = monitor;
            }
        }

        /// <summary>
        /// Matches on Contact.DialString rather than DisplayTel; a null or empty number returns
        /// null before the peer list is scanned.
        /// </summary>
        public ContactModel FindContactByTel(string tel)
        {
            if (string.IsNullOrEmpty(tel))
                return null;

            var peer = Peers.FirstOrDefault(f => f.Contact.DialString == tel);
            return peer?.Contact;
        }

        #region Caps

        public bool IsCapReady(PeerFeatureCap cap)
        {
            return _capsReady.Contains(cap);
        }

        public PeerFeatureCap[] AvailableCaps => _peerHub.Caps;
        public Availability[] SupportedAvailabilities => _peerHub.SupportedAvailabilities;

        #endregion Caps

        public async Task AcceptPeerRequest(PeerRequest r, bool accept)
        {
            try
            {
                // The request is dropped from the pending list in finally, so it disappears even
                // if Accept throws; the exception still reaches the caller.
                await r.Accept(accept);
            }
            finally
            {
                _peerRequests.TryRemove(r.Id, out _);
            }
        }

        public Task UpdateMyProfile(PeerProfile info)
        {
            return _peerHub.UpdateMyInfo(info);
        }

        private readonly object _lockMyInfo = new object();
        private PeerProfile _myPeerInfo = default;
        public PeerProfile MyProfile
        {
            get
            {
                lock (_lockMyInfo)
                {
                    // A clone is returned under the lock, so callers never hold the shared
                    // instance that the setter replaces.
                    return (PeerProfile)_myPeerInfo?.Clone();
                }
            }
            private set
            {
                lock (_lockMyInfo)
                {
                    _myPeerInfo = value;
                }
                // The event is raised outside the lock, so handlers that read MyProfile do not run
                // while the lock is held.
                MyProfileChanged?.Invoke(this, System.EventArgs.Empty);
            }
        }

        private AvailabilityPair _availability = AvailabilityPair.None;
        public AvailabilityPair Availability
        {
            get => _availability;
            private set
            {
                // Only the availability and absence text are compared; assigning a value equal in
                // both is a no-op and raises nothing.
                if (value.Availability != _availability.Availability || value.AbsenceText != _availability.AbsenceText)
                {
                    _availability = value;
                    AvailabilityChanged?.Invoke(this, System.EventArgs.Empty);
                }
            }
        }

        private readonly AsyncLock _updatePeersOverlap = new AsyncLock();

        public Task<PeerHubPeerModel[]> SearchPeers(SearchParametersModel q)
        {
            return _peerHub.SearchPeers(_session.PeerCache, q);
        }

        public IEnumerable<PeerHubPeerModel> Peers => _fetchedPeers;
        public PeerRequest[] PeerRequests => _peerRequests.Values.ToArray();
        public bool IsLargeMode => _peerHub.IsLargeMode;

        /// <summary>
        /// AsyncLock serializes reloads, so overlapping triggers from several devices wait their
        /// turn instead of racing on the hub and the cache.
        /// </summary>
        private async Task UpdatePeers(bool resetCache = true)
        {
            // Only one loading operation to be executed concurrently.
            using (await _updatePeersOverlap.LockAsync())
            {
                var cache = _session.PeerCache;
                var res = await _peerHub.FetchPeers(cache, resetCache);
                // The whole bag is swapped atomically, so a reader of Peers sees either the old
                // list or the new one, never a partial one.
                Interlocked.Exchange(ref _fetchedPeers, new ConcurrentBag<PeerHubPeerModel>(res));
                PeersChanged?.Invoke(this, System.EventArgs.Empty);
                int ttl = Convert.ToInt32(Branding.Current.GetString("PeerCacheTtlMillisecondsInteger"));
                // Only for a reload that kept the cache: if the save time plus the ttl is earlier
                // than now, a full reload is queued. Example: with a ttl of 60000 ms and a save
                // time T, any check after T plus one minute queues it.
                if (!resetCache && cache.Info != null && cache.Info.SaveTime.AddMilliseconds(ttl) < DateTime.UtcNow)
                {
                    Logger.Debug("Peer cache is expired!");
                    // Task.Run lets the new reload wait on the lock after this one releases it,
                    // rather than re-entering the lock it already holds.
                    Task.Run(() => UpdatePeers());
                }
            }
        }

        #endregion Peers
        public void Dispose()
        {
            // Each loop is cancelled before it is disposed, so its blocking Take or consuming
            // enumeration exits through the token.
            _profileTask?.Cancel();
            _profileTask?.Dispose();
            _monitorTask?.Cancel();
            _monitorTask?.Dispose();
            _scheduler.Dispose();
        }

        private readonly UcSession _session;

        private class FetchPeerInfoData
        {
            public FetchPeerInfoData(PeerHubPeerModel peer, bool force)
            {
                Force = force;
                Peer = peer;
            }

            public PeerHubPeerModel Peer { get; }
            public bool Force { get; }
        }
        
        private const int NumberOfSimultaneousTasks = 5;

        #region Caps

        private readonly ConcurrentHashSet<PeerFeatureCap> _capsReady = new ConcurrentHashSet<PeerFeatureCap>();

        #endregion Caps
        
        private readonly Scheduler _scheduler = new Scheduler();
        private readonly BlockingCollection<MonitorPeersData> _monitoredPeersQueue = new BlockingCollection<MonitorPeersData>(new ConcurrentQueue<MonitorPeersData>());
        /// <summary>
        /// The stack backing gives LIFO order for profile requests, while the monitor queue above
        /// keeps FIFO order.
        /// </summary>
        private readonly BlockingCollection<FetchPeerInfoData> _peerProfileQueue = new BlockingCollection<FetchPeerInfoData>(new ConcurrentStack<FetchPeerInfoData>());
        private readonly PeerHub _peerHub;
        private readonly RunningTask _profileTask;
        private readonly RunningTask _monitorTask;
        /// <summary>
        /// Replaced as a whole by UpdatePeers and never changed in place after it is published.
        /// </summary>
        private ConcurrentBag<PeerHubPeerModel> _fetchedPeers = new ConcurrentBag<PeerHubPeerModel>();
        /// <summary>
        /// Ids are compared ordinal and case-insensitively, so requests whose ids differ only in
        /// letter case share one entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, PeerRequest> _peerRequests = new ConcurrentDictionary<string, PeerRequest>(StringComparer.OrdinalIgnoreCase);
    }
}
