/*
 * Merges the peer features of every device in a DeviceHub into one hub for presence, profiles and
 * peer lists. The constructor takes the hub's own peer feature, which must exist, and re-raises
 * its request, availability and profile events with the hub as sender. Monitored-peer changes and
 * per-peer bundle updates are copied into a concurrent map of info models keyed by peer id, and
 * each update is announced through PeerInfoUpdated. Fetch, search, monitor and profile calls fan
 * out with Task.WhenAll over features picked by device-type lists read from environment settings.
 * A feature that reports too many peers is kept apart and searched live rather than fetched and
 * cached.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.EventArgs;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Storage;
using IXRIRIX.Common.Utils;
using IXRIRIX.Domain.EventArgs;
using IXRIRIX.Domain.Models;
using static IXRIRIX.Common.Device.MonitoredPeer;
using static IXRIRIX.Common.EventArgs.MonitoredPeerChangedEventArgs;

namespace IXRIRIX.Domain
{
    /// <summary>
    /// Combines the peer features of all devices.
    /// </summary>
    public class PeerHub
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PeerHub"/> class.
        /// </summary>
        /// <param name="deviceHub">The device hub.</param>
        /// <exception cref="InvalidOperationException">No peer feature!</exception>
        public PeerHub(DeviceHub deviceHub)
        {
            _deviceHub = deviceHub;

            // Fails construction when the device hub has no peer feature, so _peerFeature is never
            // null afterwards; MonitoredPeerOnProfileChanged relies on it when converting peers.
            _peerFeature = deviceHub.PeerFeature() ?? throw new InvalidOperationException("No peer feature!");

            // Only this one feature's events are subscribed here; the per-peer Info.Updated and
            // ProfileChanged handlers are attached later, when a peer is reported as Added.
            _peerFeature.MonitoredPeerChanged += PeerFeatureOnMonitoredPeerChanged;
            _peerFeature.IncomingPeerRequest += PeerFeatureOnIncomingPeerRequest;
            _peerFeature.MyAvailabilityChanged += PeerFeatureOnMyAvailabilityChanged;
            _peerFeature.MyProfileChanged += PeerFeatureOnMyProfileChanged;
        }

        #endregion

        #region Private fields

        /// <summary>
        /// The infos
        /// </summary>
        readonly ConcurrentDictionary<string, PeerHubPeerInfoModel> _infos = new();

        /// <summary>
        /// Features whose FetchPeers threw MaximumPeerFetchSizeExceededException; nothing in this
        /// class removes entries, so once added a feature stays in large mode and is skipped by the
        /// public FetchPeers.
        /// </summary>
        readonly ConcurrentHashSet<IPeerFeature> _largePeerModeFeatures = new();
        readonly DeviceHub _deviceHub;
        readonly IPeerFeature _peerFeature;
        /// <summary>
        /// Backing field for IsLargeMode, written only through its setter so LargeModeChanged fires
        /// on real changes.
        /// </summary>
        bool _isLargeMode;

        #endregion

        #region Availabilities and Capabilities

        /// <summary>
        /// Built anew on each read from the current availability features; features with a null
        /// list are skipped and the HashSet drops duplicates, so the array order is not defined.
        /// </summary>
        public Availability[] SupportedAvailabilities
        {
            get
            {
                HashSet<Availability> set = new(AvailabilityPeerFeatures
                                             .Where(w => w.SupportedAvailabilities != null)
                                             .SelectMany(s => s.SupportedAvailabilities));

                return set.ToArray();
            }
        }

        /// <summary>
        /// Union drops a feature that is both an availability and a profile feature, and Distinct
        /// drops caps offered by several features; the device lists are read again on every access.
        /// </summary>
        public PeerFeatureCap[] Caps
        {
            get
            {
                return AvailabilityPeerFeatures
                   .Union(OrderedProfilePeerFeatures)
                   .SelectMany(s => s.Caps)
                   .Distinct()
                   .ToArray();
            }
        }

        /// <summary>
        /// Only the four my-availability and my-profile caps are handled; any other cap throws
        /// NotSupportedException rather than returning false.
        /// </summary>
        public bool IsCapReady(PeerFeatureCap capability)
        {
            IEnumerable<IPeerFeature> peerFeatures;
            switch (capability)
            {
                case PeerFeatureCap.ReadMyAvailability:
                case PeerFeatureCap.WriteMyAvailability:
                    peerFeatures = AvailabilityPeerFeatures;
                    break;
                case PeerFeatureCap.ReadMyProfile:
                case PeerFeatureCap.WriteMyProfile:
                    peerFeatures = OrderedProfilePeerFeatures;
                    break;
                default:
                    throw new NotSupportedException(capability.ToString());
            }

            // True as soon as one feature of the matching group lists the cap; false when that
            // group is empty.
            return peerFeatures.Any(a => a.Caps.Contains(capability));
        }

        #endregion

        #region Incoming Peer Requests

        /// <summary>
        /// Relayed from _peerFeature with the hub as sender and the original arguments unchanged.
        /// </summary>
        public event EventHandler<PeerRequestEventArgs>? IncomingPeerRequest;

        void PeerFeatureOnIncomingPeerRequest(object? sender, PeerRequestEventArgs e)
        {
            IncomingPeerRequest?.Invoke(this, e);
        }

        #endregion

        #region Availability

        /// <summary>
        /// Raised with the hub as sender, passing on the feature's AvailabilityEventArgs as a plain
        /// EventArgs.
        /// </summary>
        public event EventHandler? MyAvailabilityChanged;

        void PeerFeatureOnMyAvailabilityChanged(object? sender, AvailabilityEventArgs e)
        {
            MyAvailabilityChanged?.Invoke(this, e);
        }

        #endregion

        #region Profile

        public event EventHandler<System.EventArgs>? MyProfileChanged;

        void PeerFeatureOnMyProfileChanged(object? sender, System.EventArgs e)
        {
            // The feature's arguments are dropped and EventArgs.Empty is sent instead.
            MyProfileChanged?.Invoke(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Raised from MonitoredPeerOnProfileChanged with a model built from the changed peer.
        /// </summary>
        public event EventHandler<PeerHubModelEventArgs>? PeerProfileChanged;

        #endregion

        #region Monitored Peers

        /// <summary>
        /// Occurs when [peer info updated].
        /// </summary>
        public event EventHandler<PeerHubPeerInfoModelEventArgs>? PeerInfoUpdated;

        /// <summary>
        /// Entry point for peer add, update and remove reports from _peerFeature; it keeps _infos
        /// in step and attaches or detaches the per-peer handlers.
        /// </summary>
        void PeerFeatureOnMonitoredPeerChanged(object? sender, MonitoredPeerChangedEventArgs e)
        {
            // The sender must be the reporting IPeerFeature; its device id is passed to Load as
            // the source of these values.
            IPeerFeature feature = (IPeerFeature)sender!;

            Bundle newInfo = e.MonitoredPeer.Info;
            // Copies the bundle items into a new dictionary so the Availability override below
            // never writes into the peer's own bundle.
            Dictionary<string, object> strings = newInfo.Items
                                                        .ToDictionary(d => d.Key, d => d.Value);
            Analyst.Current.TrackEvent("Presence.Peer.Changed");

            // When no availability feature can write my availability, every peer is reported
            // Online whatever the device sent; Caps is recomputed on each event.
            if (!Caps.Contains(PeerFeatureCap.WriteMyAvailability))
            {
                strings["Availability"] = new AvailabilityPair(Availability.Online);
            }

            // A Removed change drops the cached info and raises no PeerInfoUpdated; every other
            // change loads the values and raises it.
            bool isOffline = e.Change is ChangeType.Removed;

            if (isOffline)
            {
                _infos.TryRemove(e.MonitoredPeer.Id, out _);
            }
            else
            {
                // GetOrAdd creates the entry on first report, so an update for an unknown id still
                // yields an info model.
                PeerHubPeerInfoModel info = GetOrAddMonitoredPeerInfo(e.MonitoredPeer.Id);
                UpdateResult result = info.Load(feature.Device.Id, strings);
                PeerInfoUpdated?.Invoke(this,
                                        new PeerHubPeerInfoModelEventArgs(info)
                                        {
                                            UpdateResult = result
                                        });
            }

            // Per-peer handlers are attached on Added and detached on Removed, so later bundle and
            // profile changes arrive through MonitorPeerInfoOnUpdated and
            // MonitoredPeerOnProfileChanged; other change kinds leave subscriptions untouched.
            if (e.Change is ChangeType.Added)
            {
                e.MonitoredPeer.Info.Updated += MonitorPeerInfoOnUpdated;
                e.MonitoredPeer.ProfileChanged += MonitoredPeerOnProfileChanged;
            }
            else if (e.Change is ChangeType.Removed)
            {
                e.MonitoredPeer.ProfileChanged -= MonitoredPeerOnProfileChanged;
                e.MonitoredPeer.Info.Updated -= MonitorPeerInfoOnUpdated;
            }
        }

        /// <summary>
        /// Turns a peer's profile change into a PeerHubPeerModel and raises PeerProfileChanged.
        /// </summary>
        void MonitoredPeerOnProfileChanged(object? sender, System.EventArgs e)
        {
            MonitoredPeer monitoredPeer = (MonitoredPeer)sender!;

            // The peer is always converted with the hub's own _peerFeature, whichever feature
            // reported the change.
            PeerHubPeerModel model = PeerHubPeerModel.FromPeer(monitoredPeer.ToPeer(_peerFeature));
            PeerProfileChanged?.Invoke(this, new PeerHubModelEventArgs(model));
        }

        /// <summary>
        /// Handles monitored peer custom data updated event
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="UpdatedEventArgs"/> instance containing the event data.</param>
        void MonitorPeerInfoOnUpdated(object? sender, UpdatedEventArgs e)
        {
            // The sender is the peer's ActiveBundle, whose Owner is the MonitoredPeer it belongs
            // to; both casts assume that shape.
            ActiveBundle info = (ActiveBundle)sender!;

            // Same copy-then-override steps as PeerFeatureOnMonitoredPeerChanged, so both paths
            // load identical value sets.
            Dictionary<string, object> strings = info.Items.ToDictionary(d => d.Key, d => d.Value);

            if (!Caps.Contains(PeerFeatureCap.WriteMyAvailability))
            {
                strings["Availability"] = new AvailabilityPair(Availability.Online);
            }

            MonitoredPeer monitoredPeer = (MonitoredPeer)info.Owner!;

            PeerHubPeerInfoModel peerInfo = GetOrAddMonitoredPeerInfo(monitoredPeer.Id);
            // The device id comes from the owning feature via Parent, matching the source id used
            // on the change path.
            UpdateResult result = peerInfo.Load(monitoredPeer.Parent.Device.Id, strings);

            PeerInfoUpdated?.Invoke(this,
                                    new PeerHubPeerInfoModelEventArgs(peerInfo)
                                    {
                                        UpdateResult = result
                                    });
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the peer features used for fetching peers.
        /// </summary>
        /// <value>The fetch peer features.</value>
        public IEnumerable<IPeerFeature> FetchPeerFeatures
            => _deviceHub.AllDevices.Where(w => FetchPeerDevices.Contains(w.DeviceType))
                         .Select(s => s.PeerFeature())
                         .Where(w => w is not null);

        /// <summary>
        /// Gets the peer features used for monitoring peers.
        /// </summary>
        /// <value>The monitor peer features.</value>
        public IEnumerable<IPeerFeature> MonitorPeerFeatures
            => _deviceHub.AllDevices.Where(w => MonitorPeerDevices.Contains(w.DeviceType))
                         .Select(s => s.PeerFeature())
                         .Where(w => w is not null);

        /// <summary>
        /// Gets the peer features of all devices.
        /// </summary>
        /// <value>The peer features.</value>
        public IEnumerable<IPeerFeature> PeerFeatures
            => _deviceHub.AllDevices.Select(s => s.PeerFeature())
                         .Where(w => w is not null);

        /// <summary>
        /// Profile features sorted by each device type's position in the configured profile list,
        /// so the first entry has priority in FetchMyProfile and FetchPeerProfile.
        /// </summary>
        public IEnumerable<IPeerFeature> OrderedProfilePeerFeatures
            => _deviceHub.AllDevices.Where(w => ProfilePeerDevices.Contains(w.DeviceType))
                   .OrderBy(o =>
                    {
                        // Example: with a list of types A then B, an A device gets 0 and a B
                        // device 1, so A comes first; a missing type gets int.MaxValue and sorts
                        // last, and OrderBy keeps AllDevices order among equal types.
                        int index = ProfilePeerDevices.IndexOf(o.DeviceType);

                        return index < 0 ? int.MaxValue : index;
                    })
                   .Select(s => s.PeerFeature())
                   .Where(w => w is not null);

        /// <summary>
        /// Gets the peer features used for availability.
        /// </summary>
        public IEnumerable<IPeerFeature> AvailabilityPeerFeatures
            => _deviceHub.AllDevices.Where(w => AvailabilityDevices.Contains(w.DeviceType))
                         .Select(s => s.PeerFeature())
                         .Where(w => w is not null);

        /// <summary>
        /// Each of these four properties reads its environment setting again and builds a new set
        /// on every access, so the feature lists follow setting changes without caching.
        /// </summary>
        public HashSet<DeviceType> AvailabilityDevices => UcEnvironment.GetDevices("PeersAvailabilityDevicesStringArray").ToSet();
        public HashSet<DeviceType> ProfilePeerDevices => UcEnvironment.GetDevices("PeersProfileDevicesStringArray").ToSet();
        public HashSet<DeviceType> FetchPeerDevices => UcEnvironment.GetDevices("PeersFetchPeerDevicesStringArray").ToSet();
        public HashSet<DeviceType> MonitorPeerDevices => UcEnvironment.GetDevices("PeersMonitorPeerDevicesStringArray").ToSet();

        /// <summary>
        /// Recomputed by the public FetchPeers from _largePeerModeFeatures.
        /// </summary>
        public bool IsLargeMode
        {
            get => _isLargeMode;
            set
            {
                // Equal values are ignored, so LargeModeChanged fires only on a real switch.
                if (value != _isLargeMode)
                {
                    _isLargeMode = value;
                    LargeModeChanged.Raise(this);
                }
            }
        }

        public event EventHandler? LargeModeChanged;
        #endregion

        #region Checking

        /// <summary>
        /// Checks the peer status.
        /// </summary>
        /// <param name="ph">The ph.</param>
        /// <returns>PeerStatus.</returns>
        public async Task<PeerStatus> CheckPeerStatus(PeerHubPeerModel ph)
        {
            // Asks every peer feature at once; a feature that throws counts as Offline, so one
            // failing device cannot fail the whole check.
            PeerStatus[] tasks = await Task.WhenAll(PeerFeatures.Select(async s =>
                                                    {
                                                        Peer p = ph.ToPeer(s);

                                                        try
                                                        {
                                                            return await s.CheckPeerStatus(p);
                                                        }
                                                        catch
                                                        {
                                                            return PeerStatus.Offline();
                                                        }
                                                    }));

            // Task.WhenAll keeps input order, so the first online status in PeerFeatures order
            // wins; with none online or no features at all the result is Offline.
            PeerStatus result = tasks.Where(w => w is not null)
                                     .FirstOrDefault(f => f.IsOnline) ?? PeerStatus.Offline();

            return result;
        }

        #endregion

        #region Fetching

        /// <summary>
        /// Searches each fetch feature and gathers all matches, with no merging by address as in
        /// FetchPeers.
        /// </summary>
        public async Task<PeerHubPeerModel[]> SearchPeers(Cache cache, SearchParametersModel q)
        {
            Logger.Trace($"q: {q}");

            SearchParameters sp = q.ToSearchParameters();
            // Shared by the concurrent per-feature lambdas, so every AddRange is done under a lock
            // on the list.
            List<PeerHubPeerModel> bag = new();
            // Each feature's search is wrapped in TaskUtils.WaitSilent, and all of them run
            // together.
            await Task.WhenAll(FetchPeerFeatures
                                     .Select(s => TaskUtils.WaitSilent(async () =>
                                                                       {
                                                                           // Large-mode features have no cached list, so they
                                                                           // are searched on the device itself; a device that
                                                                           // is not ready adds nothing.
                                                                           if (_largePeerModeFeatures.Contains(s))
                                                                           {
                                                                               if (!s.Device.IsReady)
                                                                               {
                                                                                   return;
                                                                               }

                                                                               try
                                                                               {
                                                                                   Peer[] fetched = await s.SearchPeers(sp);
                                                                                   PeerHubPeerModel[] res = fetched.Select(z => new PeerModel(z).ToPeerHubPeerModel())
                                                                                                                   .ToArray();

                                                                                   lock (bag)
                                                                                   {
                                                                                       bag.AddRange(res);
                                                                                   }
                                                                               }
                                                                               catch (Exception e)
                                                                               {
                                                                                   // The failure is logged with the feature and then
                                                                                   // rethrown into the WaitSilent wrapper.
                                                                                   Logger.Warning($"Couldn't perform search ({s}): {e.Message}");
                                                                                   throw;
                                                                               }
                                                                           }
                                                                           else
                                                                           {
                                                                               // Other features are searched locally against their
                                                                               // cached peer list, keyed the same way as in
                                                                               // FetchPeers.
                                                                               string key = GetPeerCacheKey(s);

                                                                               cache.TryGetValue(key, out object? item);
                                                                               PeerModel[]? models = (PeerModel[]?)item;

                                                                               // A cache miss forces a device fetch, which also
                                                                               // stores the list; if that fetch overflows, the
                                                                               // feature is marked large and any earlier cached
                                                                               // models are used.
                                                                               if (item is null)
                                                                               {
                                                                                   models = await FetchPeers(cache, s, true);
                                                                               }
                                                                               else
                                                                               {
                                                                                   models = models.ToArrayWithNullCheck();
                                                                               }

                                                                               lock (bag)
                                                                               {
                                                                                   // The local Search extension filters the converted
                                                                                   // models with the same SearchParameters used for
                                                                                   // live searches.
                                                                                   bag.AddRange(models.Select(z => z.ToPeerHubPeerModel())
                                                                                                      .Search(sp));
                                                                               }
                                                                           }
                                                                       })));

            return bag.ToArray();
        }

        /// <summary>
        /// Cache key is the device id, plus an underscore and PeerCacheKey when the feature has
        /// one; example: id dev1 with key abc gives dev1_abc, with no key just dev1.
        /// </summary>
        static string GetPeerCacheKey(IPeerFeature s)
        {
            string k = s.Device.Id ?? "";

            if (s.PeerCacheKey is not null)
                k += $"_{s.PeerCacheKey}";

            return k;
        }


        /// <summary>
        /// Fetches one feature's peers into the cache and returns them; the cached list is the
        /// fallback whenever nothing is fetched.
        /// </summary>
        async Task<PeerModel[]> FetchPeers(Cache cache, IPeerFeature s, bool force)
        {
            string key = GetPeerCacheKey(s);

            cache.TryGetValue(key, out object? item);
            // Starts from the cached list so a device that is not ready, or an overflowing fetch,
            // still returns the last known peers.
            PeerModel[] models = ((PeerModel[]?)item).ToArrayWithNullCheck();

            if (s.Device.IsReady)
            {
                // Without force the device is queried only when the cached list is empty.
                if (force || !models.Any())
                {
                    try
                    {
                        Peer[] fetched = await s.FetchPeers();
                        models = fetched.Select(z => new PeerModel(z))
                                        .ToArray();

                        Analyst.Current.TrackEvent("Presence.Peer.Fetched",
                                                   DictionaryUtils.CreateStringDictionaryAndAdd("Count", fetched.Count()
                                                                                                                .ToString()));
                    }
                    catch (MaximumPeerFetchSizeExceededException)
                    {
                        // Overflow is not rethrown: the feature is marked large and the cached
                        // models are stored and returned.
                        _largePeerModeFeatures.Add(s);
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex);
                        // Any other failure is logged and rethrown, so the cache is not updated
                        // and the caller's WhenAll faults.
                        throw;
                    }
                }
            }

            // Stores the list even when nothing was fetched, using the feature's own
            // PeerCacheInterval.
            cache.Update(key, models, s.PeerCacheInterval);
            return models;
        }

        /// <summary>
        /// Retrieves the peers of all fetch peer features.
        /// </summary>
        /// <param name="cache">The cache.</param>
        /// <param name="force">if set to <c>true</c> [force].</param>
        public async Task<PeerHubPeerModel[]> FetchPeers(Cache cache, bool force = false)
        {
            // Large-mode features are left out here; SearchPeers queries them directly instead.
            PeerModel[][] peers = await Task.WhenAll(FetchPeerFeatures
                                                           .Where(w => !_largePeerModeFeatures.Contains(w))
                                                           .Select(s => FetchPeers(cache, s, force)));

            // Set after the fetches because a fetch may just have marked a feature as large.
            IsLargeMode = _largePeerModeFeatures.Count > 0;

            // With a single feature's result there is nothing to merge, so every group is kept
            // whole.
            bool single = peers.Length == 1;
            // Entries from different features sharing an ImAddress collapse to one, preferring the
            // first with a dial string; example: feature 1 gives x without dial string, feature 2
            // gives x with one, so feature 2's entry is kept. Empty addresses keep every entry.
            return peers.SelectMany(s => s)
                        .GroupBy(g => g.ImAddress)
                        .Select(s =>
                         {
                             if (single
                                 || s.Key.IsNullOrEmpty())
                             {
                                 return s.ToArray();
                             }

                             foreach (var d in s)
                             {
                                 if (!d.Contact.DialString.IsNullOrEmpty())
                                     return new[] { d };
                             }

                             return new[] { s.First() };
                         })
                        .SelectMany(s => s)
                        .Select(s => s.ToPeerHubPeerModel())
                        .ToArray();
        }

        #endregion

        #region Monitoring Operations

        /// <summary>
        /// Starts monitoring the peer.
        /// </summary>
        /// <param name="p">The peer to monitor.</param>
        /// <param name="increment"></param>
        /// <returns>Task.</returns>
        public Task Monitor(PeerHubPeerModel p, bool increment = true)
        {
            // Creates the info entry first so GetMonitoredPeerInfo finds it before any device
            // reports back.
            PeerHubPeerInfoModel info = GetOrAddMonitoredPeerInfo(p.Id);

            if (MonitorPeerFeatures.Any())
            {
                // Clears data loaded under the fixed source key by the fallback branch below, so
                // only device reports remain once monitoring is possible.
                info.Unload("Not-A-Device-589bddb9-47e2-4087-ac14-608c4d03cc43");
                return Task.WhenAll(MonitorPeerFeatures.Select(async s =>
                                                           {
                                                               Peer newPeer = p.ToPeer(s);
                                                               // Each feature gets its own converted Peer;
                                                               // increment is passed through to Peer.Monitor.
                                                               await newPeer.Monitor(increment);
                                                           }));
            }

            // With no monitoring devices, fixed values are loaded under that same key: Online and
            // HookState.NoMonitor, so the peer shows as available but unmonitored.
            UpdateResult result = info.Load("Not-A-Device-589bddb9-47e2-4087-ac14-608c4d03cc43",
                                            new Dictionary<string, object>
                                            {
                                                ["Availability"] = new AvailabilityPair(Availability.Online),
                                                ["HookState"] = HookState.NoMonitor
                                            });

            // Raised at once because no device event will follow in this branch.
            PeerInfoUpdated?.Invoke(this,
                                    new PeerHubPeerInfoModelEventArgs(info)
                                    {
                                        UpdateResult = result
                                    });

            return Task.CompletedTask;
        }

        public Task UnmonitorAll(UnmonitorKind unmonitorKind = UnmonitorKind.Soft)
        {
            // Skips devices that are not ready and wraps each call in TaskUtils.WaitSilent.
            return Task.WhenAll(MonitorPeerFeatures.Select(s => TaskUtils.WaitSilent(() => s.Device.IsReady
                                                                                         ? s.UnmonitorAll(unmonitorKind)
                                                                                         : Task.CompletedTask)));
        }

        /// <summary>
        /// Stops monitoring the peer.
        /// </summary>
        /// <param name="p">The p.</param>
        /// <param name="unmonitorKind"></param>
        /// <returns>Task.</returns>
        public Task Unmonitor(PeerHubPeerModel p, UnmonitorKind unmonitorKind = UnmonitorKind.Soft)
        {
            // Devices that are not ready are skipped; each ready feature unmonitors its own
            // converted copy of the peer.
            return Task.WhenAll(MonitorPeerFeatures.Select(async s =>
                                                       {
                                                           if (!s.Device.IsReady)
                                                           {
                                                               return;
                                                           }

                                                           Peer newPeer = p.ToPeer(s);
                                                           await newPeer.Unmonitor(unmonitorKind);
                                                       }));
        }

        #endregion

        #region Information Operations

        public async Task<PeerProfile?> FetchMyProfile()
        {
            // Queries only ready profile features; WhenAll keeps their priority order.
            PeerProfile?[] tasks = await Task.WhenAll(OrderedProfilePeerFeatures
                                                          .Where(w => w.Device.IsReady)
                                                          .Select(s => s.FetchMyProfile()));

            // First non-null profile in priority order, or null if every ready feature returned
            // none.
            return tasks.FirstOrDefault(f => f is not null);
        }

        public async Task<AvailabilityPair> FetchMyAvailability()
        {
            // Uses the monitoring features rather than the availability features, skipping devices
            // that are not ready.
            var tasks = await Task.WhenAll(MonitorPeerFeatures
                                                               .Where(w => w.Device.IsReady)
                                                               .Select(s => s.FetchMyAvailability()));

            // PeerHubPeerInfoModel.ChooseAvailability combines the per-device answers into one
            // value.
            return PeerHubPeerInfoModel.ChooseAvailability(tasks!);
        }

        public Task UpdateMyAvailability(AvailabilityPair availability)
        {
            Logger.Trace($"{nameof(availability)}:{availability}");

            // Sends the new availability to every availability feature; a failure is logged and
            // swallowed, so the returned task completes even if some devices fail.
            return Task.WhenAll(AvailabilityPeerFeatures.Select(async s =>
                                                                {
                                                                    try
                                                                    {
                                                                        await s.UpdateMyAvailability(availability);
                                                                    }
                                                                    catch (Exception e)
                                                                    {
                                                                        Logger.Exception(e);
                                                                    }
                                                                }).ToArray());
        }

        public Task UpdateMyInfo(PeerProfile info)
        {
            // Unlike availability updates, errors are not caught and devices are not checked for
            // readiness, so one failing feature faults the returned task.
            return Task.WhenAll(OrderedProfilePeerFeatures.Select(s => s.UpdateMyProfile(info))
                                                    .ToArray());
        }

        public async Task<PeerProfile?> FetchPeerProfile(PeerHubPeerModel p)
        {
            Logger.Trace($"p: {p}");

            // The counter is bumped while WhenAll enumerates the query once, so ready features get
            // 0, 1, 2 in profile priority order.
            int order = 0;
            var infos = await Task.WhenAll(OrderedProfilePeerFeatures.Where(w => w.Device.IsReady)
                                                                     .Select(s => new { Order = order++, PeerFeature = s })
                                                                     .Select(async s =>
                                                                      {
                                                                          Peer peer = p.ToPeer(s.PeerFeature);
                                                                          try
                                                                          {
                                                                              // Each profile is tagged with its feature's priority
                                                                              // so the best source can be chosen after all finish.
                                                                              return new { Profile = await peer.FetchProfile(), Order = s.Order };
                                                                          }
                                                                          catch (Exception ex)
                                                                          {
                                                                              Logger.Exception(ex);
                                                                          }

                                                                          // A feature that throws yields null and is filtered
                                                                          // out below.
                                                                          return null;
                                                                      }));

            // Returns the non-null profile from the highest-priority feature; null when no feature
            // returned one.
            return infos.Where(w => w is not null)
                        .OrderBy(o => o!.Order)
                        .Select(s => s!.Profile)
                        .FirstOrDefault(f => f is not null);
        }
        #endregion

        /// <summary>
        /// Collects the monitored peer with this id from every peer feature, skipping features that
        /// do not track it.
        /// </summary>
        public MonitoredPeer[] GetMonitoredPeers(PeerHubPeerModel peerHubModel)
        {
            IEnumerable<MonitoredPeer?> g = PeerFeatures.Select(s =>
                                                                {
                                                                    return s.GetMonitoredPeerById(peerHubModel.Id);
                                                                });

            return g.Where(w => w is not null).ToArray()!;
        }

        public PeerHubPeerInfoModel? GetMonitoredPeerInfo(string id)
        {
            // Returns null for an id that was never monitored or was removed by a Removed change.
            return _infos.GetValueOrDefault(id);
        }

        PeerHubPeerInfoModel GetOrAddMonitoredPeerInfo(string id)
        {
            // ConcurrentDictionary.GetOrAdd may run the factory more than once under contention,
            // but only one model is stored and returned to all callers.
            return _infos.GetOrAdd(id, s => new PeerHubPeerInfoModel(s));
        }
    }
}
