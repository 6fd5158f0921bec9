/*
 * Keeps a list of merged calls, each grouping live telephony calls from different devices that
 * share the same remote number, and routes call-control requests from a merged call down to one
 * underlying call. Creating, updating or removing a call, or a change of preferred device,
 * rebuilds the list through GetCallGroups and RecalcMergedCalls and then raises
 * MergedCallsChanged. Control methods find the raw call with GetCall, which prefers the call on
 * the preferred dialing endpoint's device. Most of them return a completed task when no raw call
 * is found. The list is refilled under a lock on itself, and readers get copies or single elements
 * taken under that lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.EventArgs;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Utils;
using IXRIRIX.Domain.Content;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Domain
{
    public sealed class MergedCallHub
    {
        /// <summary>
        /// Event data carrying a single MakeCallRequestModel, set once in the constructor.
        /// </summary>
        public class MakeCallRequestEventArgs:System.EventArgs
        {

            public MakeCallRequestModel  Request { get; }


            public MakeCallRequestEventArgs(MakeCallRequestModel request)
            {
                
                Request = request;
            }
        }

        private DeviceHub DeviceHub { get;  }
        private readonly ITelephonyFeature _telephonyFeature;
        private readonly UcSession _session;
        public event System.EventHandler MergedCallsChanged;

        /// <summary>
        /// Current merged calls. It is also the lock object for every read and for the
        /// clear-and-refill in RecalcMergedCalls.
        /// </summary>
        private readonly List<MergedCallModel> _mergedCalls = new List<MergedCallModel>();
        /// <summary>
        /// Branding default for automatic number correction, read once on first use. MakeCall
        /// passes it as the fallback value to ToSafe.
        /// </summary>
        private Lazy<bool> ParseDialingBoolean { get; } = new Lazy<bool>(() => Branding.Current.GetString("GeneralParseDialingBoolean").ToSafe<bool>());
        /// <summary>
        /// Device types read once from the environment setting and handed to every MergedCallModel
        /// built in RecalcMergedCalls.
        /// </summary>
        private Lazy<DeviceType[]> HideAnswer { get; } = new Lazy<DeviceType[]>(() => UcEnvironment.GetDevices("BehaviorAlwaysHideAnswerDevicesStringArray").ToArray());

        /// <summary>
        /// Subscribes to preferred-device changes and to call creation and removal. The per-call
        /// Updated handlers are attached later, in OnCallCreated.
        /// </summary>
        public MergedCallHub(UcSession session)
        {
            _session = session;
            DeviceHub = session.DeviceHub;
            DeviceHub.PreferredDeviceChanged += DeviceHubOnPreferredDeviceChanged;
            _telephonyFeature = DeviceHub.TelephonyFeature();
            _telephonyFeature.CallCreated += OnCallCreated;
            _telephonyFeature.CallRemoved += OnCallRemoved;

        }

      

        /// <summary>
        /// Rebuilds the merged list and raises MergedCallsChanged when the preferred device
        /// changes.
        /// </summary>
        private void DeviceHubOnPreferredDeviceChanged(object sender, System.EventArgs e)
        {
            ScheduleCallsChanged();
        }

        public bool CanMakeCall => DeviceHub.AllDialingEndpoints.Any();

        /// <summary>
        /// This obsolete indexer matches UniqueId, not Id.
        /// </summary>
        [Obsolete("Use GetCallBy(...)")]
        public MergedCallModel this[string id] => GetCallByUniqueId(id);

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while a rebuild runs.
        /// </summary>
        public MergedCallModel[] MergedCalls
        {
            get
            {
                lock (_mergedCalls)
                {
                    return _mergedCalls.ToArray();
                }
            }
        }


        public MergedCallModel GetCallById(string id)
        {
            lock (_mergedCalls)
            {
                return _mergedCalls.FirstOrDefault(a => a.Id == id);
            }
        }

        public MergedCallModel GetCallByUniqueId(string id)
        {
            lock (_mergedCalls)
            {
                return _mergedCalls.FirstOrDefault(a => a.UniqueId == id);
            }
        }
        /// <summary>
        /// Returns the first merged call in Connected state, or null. With several connected calls,
        /// list order decides.
        /// </summary>
        public MergedCallModel ConnectedCall
        {
            get
            {
                lock (_mergedCalls)
                {
                    return _mergedCalls.FirstOrDefault(a => a.CallState == CallState.Connected);
                }
            }
        }




        /// <summary>
        /// Answers on the endpoint tied to the merged call, falling back to the preferred endpoint.
        /// A missing raw call yields a completed task.
        /// </summary>
        public Task Answer(MergedCallModel call)
        {
            var endpoint = GetEndpoint(call);
            return GetCall(call)?.Answer(endpoint) ?? Task.CompletedTask;
        }

        public Task Hangup(MergedCallModel call)
        {
            return GetCall(call)?.Hangup() ?? Task.CompletedTask;
        }

        public Task HoldAllCalls()
        {
            return HoldUnholdAll(true);
        }

        public Task UnholdAllCalls()
        {
            return HoldUnholdAll(false);
        }

        /// <summary>
        /// Works on a snapshot of the list. Only calls whose CallActions include the matching flag
        /// are acted on, each through TaskUtils.WaitSilent, and the returned task completes when
        /// all of them have.
        /// </summary>
        private Task HoldUnholdAll(bool hold)
        {
            var mergedCalls = MergedCalls;
            return Task.WhenAll(mergedCalls.Select(s =>
            {
                if (hold && s.CallActions.HasFlag(CallAction.Hold))
                {
                    return TaskUtils.WaitSilent(() => Hold(s));
                }
                else if (!hold && s.CallActions.HasFlag(CallAction.Unhold))
                {
                    return TaskUtils.WaitSilent(() => Unhold(s));
                }

                return Task.CompletedTask;
            }));
        }

        public Task Unhold(MergedCallModel call)
        {
            return GetCall(call)?.Unhold() ?? Task.CompletedTask;
        }

        public Task Hold(MergedCallModel call)
        {
            return GetCall(call)?.Hold() ?? Task.CompletedTask;
         
        }

        public Task Mute(MergedCallModel call)
        {
            return GetCall(call)?.Mute() ?? Task.CompletedTask;
        }

        public Task Unmute(MergedCallModel call)
        {
            return GetCall(call)?.Unmute() ?? Task.CompletedTask;
        }

        public Task RecordSuspend(MergedCallModel call)
        {
            return GetCall(call)?.RecordSuspend() ?? Task.CompletedTask;
        }

        public Task RecordResume(MergedCallModel call)
        {
            return GetCall(call)?.RecordResume() ?? Task.CompletedTask;
        }

        public Task TransferBlind(MergedCallModel call, string tel)
        {
            var endpoint = GetEndpoint(call);
            return GetCall(call)?.TransferBlind(tel, endpoint) ?? Task.CompletedTask;
        }

        // The telephony features have no voicemail verb: the call goes blind to the voicemail number.
        public Task TransferVm(MergedCallModel call, string tel)
        {
            return TransferBlind(call, tel);
        }

        public Task TransferConsult(MergedCallModel call, string tel)
        {
            var endpoint = GetEndpoint(call);
            return GetCall(call)?.TransferConsult(tel, endpoint) ?? Task.CompletedTask;
        }

        /// <summary>
        /// GetHeldCall returns the active raw call and its held partner. The held call then
        /// completes the transfer against the active one.
        /// </summary>
        public Task TransferComplete(MergedCallModel call)
        {
            var call2 = GetHeldCall(call, out var held);
            return held?.TransferComplete(call2) ?? Task.CompletedTask;
        }

        public Task ConferenceStart(MergedCallModel call, string tel)
        {
            var endpoint = GetEndpoint(call);
            return GetCall(call)?.ConferenceStart(tel, endpoint) ?? Task.CompletedTask;
        }

        /// <summary>
        /// Same pairing as TransferComplete: the held call conferences in the active raw call.
        /// </summary>
        public Task Conference(MergedCallModel call)
        {
            var call2 = GetHeldCall(call, out var held);
            return held?.Conference(call2) ?? Task.CompletedTask;
        }

        /// <summary>
        /// Picks up on the preferred dialing endpoint, not on an endpoint tied to a merged call.
        /// </summary>
        public Task PickupCall(string tel)
        {
            return _telephonyFeature.PickupCall(tel, DeviceHub.PreferredDialingEndpointOrDefault);
        }

        /// <summary>
        /// If the given call is itself held, it is the held side and no second call is passed.
        /// Otherwise its held partner on the same parent cancels against it.
        /// </summary>
        public Task TransferCancel(MergedCallModel call)
        {
            Call call2 = null;
            Call held;

            if (call.CallState == CallState.Held || call.CallState == CallState.HeldXfer)
            {
                held = GetCall(call);
            }
            else
            {
                call2 = GetHeldCall(call, out held);
            }

            return held?.TransferCancel(call2) ?? Task.CompletedTask;
        }

        public Task Deflect(MergedCallModel call, string tel)
        {
            return GetCall(call)?.Deflect(tel) ?? Task.CompletedTask;
        }

        /// <summary>
        /// Unlike most control methods, this passes the resolved call to the feature even when it
        /// is null.
        /// </summary>
        public Task SendDigits(MergedCallModel call, string dtmf)
        {
            return _telephonyFeature.SendDigits(GetCall(call), dtmf);
        }
        /// <summary>
        /// With a merged call, sets the outcome on each of its calls still listed by the telephony
        /// feature. With no call, or none of its calls still listed, it falls back to the
        /// feature-wide SetOutcome.
        /// </summary>
        public async Task SetOutcome(string outcome,MergedCallModel call = null)
        {
            if (call != null)
            {
                var calls = call.Calls.Select(s => _telephonyFeature.Calls.FirstOrDefault(f => f.HostId == s.HostId)).Where(w=> w != null).ToArray();
                if (calls.Any())
                {
                    await Task.WhenAll(calls.Select(s => s.SetOutcome(outcome)));
                    return;

                }
            }

            await _telephonyFeature.SetOutcome(outcome);
        }


        /// <summary>
        /// Returns the raw call for the merged call. The out parameter receives the first Held call
        /// on the same parent, else the first HeldXfer call; if neither exists, First throws
        /// InvalidOperationException. With no raw call, both are null.
        /// </summary>
        private Call GetHeldCall(MergedCallModel call, out Call held)
        {
            Logger.Trace($"{nameof(call)}={call}");
            var call1 = GetCall(call);
            held = null;
            if (call1 == null) return null;
            held = call1.Parent.Calls.FirstOrDefault(w => w.CallState == CallState.Held);
            if (held == null)
            {
                held = call1.Parent.Calls.First(w => w.CallState == CallState.HeldXfer);
            }
           
            return call1;
        }

        /// <summary>
        /// Prefers the member on the preferred dialing endpoint's device, else the first member,
        /// then returns the live feature call with the same HostId, or null. For example, with
        /// members on devices D1 and D2 and the preferred endpoint on D2, the D2 call is returned.
        /// </summary>
        private Call GetCall(MergedCallModel call)
        {
            Logger.Trace($"call={call.VerboseDescription()}");
            if (call == null) return null;
            Logger.Debug($"Locating the call by device id: {DeviceHub.PreferredDialingEndpointOrDefault?.Parent.Device.Id}");
            var call_ = call.Calls.FirstOrDefault(f => f.DeviceId == DeviceHub.PreferredDialingEndpointOrDefault?.Parent.Device.Id);
            if (call_ == null)
            {
                call_ = call.Calls.FirstOrDefault();
                Logger.Debug($"Call wasn't found. Taking the first one: {call_.VerboseDescription()}");
            }


            if (call_ != null)
            {
                var r = _telephonyFeature.Calls.FirstOrDefault(f => f.HostId == call_.HostId);
                Logger.Debug($"Getting the actual call: {r.VerboseDescription()}");
                return r;
            }
            Logger.Debug($"Couldn't get the call");
            return null;
        }

        /// <summary>
        /// Maps the merged call's endpoint unique ids to a configured dialing endpoint via
        /// DialingEndpointModel.CalcUniqueId. The first match wins, otherwise the preferred
        /// endpoint is used; a null call gives null.
        /// </summary>
        private DialingEndpoint GetEndpoint(MergedCallModel call)
        {
            if (call == null) return null;
            var eps = call.Endpoints.ToEnumerableWithNullCheck().Select(s => s.UniqueId).ToSet();
            var dialingEndpoint = DeviceHub.AllDialingEndpoints.FirstOrDefault(f => eps.Contains(DialingEndpointModel.CalcUniqueId(f)));
            return dialingEndpoint ?? DeviceHub.PreferredDialingEndpointOrDefault;
        }

        /// <summary>
        /// Groups live calls whose remote party (the caller on incoming calls, the callee
        /// otherwise) has the same display number, with at most one call per device in a group. A
        /// call joins the first existing group for its number that has no call from its device;
        /// otherwise it opens a new group under a fresh GUID key. For example, with A on device1, B
        /// on device2 and C on device1, all with number 100: A opens g1, B joins g1, and C opens
        /// g2.
        /// </summary>
        private Dictionary<string, List<Call>> GetCallGroups()
        {
            var calls = _telephonyFeature.Calls
                .Select(c =>
                {
                    // A missing contact gives an empty number, so all such calls share one merge
                    // key.
                    var callerR = c.CallerContact?.DisplayTel ?? "";
                    var calleeR = c.CalledContact?.DisplayTel ?? "";
                    var other = c.Direction == CallDirection.Incoming ? callerR : calleeR;
                    return new
                    {
                        Call = c,
                        MergeKey = $"Contact: {other}"
                    };
                });

            var allGroups = new Dictionary<string, Dictionary<string, List<Call>>>();
            // Holds the HostIds already placed into an existing group, which stops a call joining
            // more than one group in the loop below.
            var hashSet = new HashSet<string>();
            foreach (var call in calls)
            {
                if (!allGroups.TryGetValue(call.MergeKey, out var group))
                {
                    group = new Dictionary<string, List<Call>>();
                    allGroups[call.MergeKey] = group;
                }


                // Stays true if the call joined no existing group.
                var all = true;
                foreach (var c2 in group)
                {
                    if (!c2.Value.Any()) continue; //no calls no group , it's a garbage
                    if (!hashSet.Contains(call.Call.HostId) && c2.Value.All(a => a.Parent.Device.Id != call.Call.Parent.Device.Id))
                    {
                        c2.Value.Add(call.Call);
                        hashSet.Add(call.Call.HostId);
                        all = false;
                    }
                }

                if (all)
                {
                    group.Add(Guid.NewGuid().ToString(), new List<Call> { call.Call });
                }
            }
            // Flattens the result to GUID key and calls. The merge key only limited which groups a
            // call could join.
            var r = new Dictionary<string, List<Call>>();
            foreach (var v in allGroups)
            {
                foreach (var x in v.Value)
                {
                    r.Add(x.Key, x.Value);
                }
            }

            return r;
        }

        /// <summary>
        /// Auto-answer for Cisco and Jabra deskphones. A Ringing call is answered after 500 ms if
        /// the configuration blob enables AutomaticOffhookDialingEnabled. This happens on creation
        /// (no updateResult) or on an update that changed CallState.
        /// </summary>
        private void ConfigureCall(Call call, UpdateResult updateResult = null)
        {
            if (call.Parent.Device.DeviceType == DeviceType.DeskphoneCisco ||
                call.Parent.Device.DeviceType == DeviceType.DeskphoneJabra)
            {
                if (call.CallState == CallState.Ringing && (updateResult?.Contains(nameof(Call.CallState)) ?? true))
                {
                    var k = _session.GetConfigurationBlob();
                    var enabled = k.Items.GetValueOrDefault("ConfigurationItems.AutomaticOffhookDialingEnabled").ToSafe<bool>();
                    if (enabled)
                    {
                        Logger.Info($"Sending auto-answer for {call}");
                        // The endpoint is captured now, before the delay, so the answer uses the
                        // endpoint preferred at ring time.
                        var ep = DeviceHub.PreferredDialingEndpointOrDefault;
                        Task.Run(() =>
                        {
                            System.Threading.Thread.Sleep(500);
                            call.Answer(ep);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every call update. ConfigureCall gets the update result so auto-answer reacts
        /// only to state changes.
        /// </summary>
        private void OnCallUpdated(object sender, UpdatedEventArgs e)
        {
            Logger.Trace();
            ConfigureCall((Call)sender, e.UpdateResult);
            ScheduleCallsChanged();
        }

        /// <summary>
        /// Subscribes to Updated before the first ConfigureCall, so later state changes of this
        /// call are seen.
        /// </summary>
        private void OnCallCreated(object sender, CallEventArgs e)
        {
            Logger.Trace();
            e.Call.Updated += OnCallUpdated;
            ConfigureCall(e.Call);
            ScheduleCallsChanged();
        }
        /// <summary>
        /// Detaches the handler added in OnCallCreated, then rebuilds.
        /// </summary>
        private void OnCallRemoved(object sender, CallEventArgs e)
        {
            Logger.Trace();
            e.Call.Updated -= OnCallUpdated;
            ScheduleCallsChanged();
        }

        /// <summary>
        /// Runs synchronously on the thread that raised the triggering event. The list is rebuilt
        /// first, so MergedCallsChanged handlers read the new list.
        /// </summary>
        private void ScheduleCallsChanged()
        {
            Logger.Trace();
            RecalcMergedCalls();
            MergedCallsChanged?.Invoke(this, System.EventArgs.Empty);
        }




        /// <summary>
        /// Rebuilds the list from fresh groups. Grouping runs outside the lock; only the clear and
        /// refill are locked.
        /// </summary>
        private void RecalcMergedCalls()
        {
            Logger.Trace();
            var filtered = GetCallGroups();

            lock (_mergedCalls)
            {
                var oldIds = _mergedCalls.Select(s => new
                {
                    OldMergedCall = s,
                    OldIds = s.Calls.Select(z => z.UniqueId)
                }).ToArray();
                _mergedCalls.Clear();
                _mergedCalls.AddRange(filtered.Select(s =>
                {
                    var newCallModels = s.Value.Select(z => CallModel.CreateUniqueId(z)).ToArray();
                    // A new merged call reuses the Id of the first old merged call that shares any
                    // call unique id. For example, an old merged call M1 with {a,b} and a new
                    // group {b,c} intersect on b, so the new group gets M1's Id. A new group {d}
                    // gets a null old Id.
                    var oldCallModel = oldIds.FirstOrDefault(f => f.OldIds.Intersect(newCallModels).Any())?.OldMergedCall;
                    return new MergedCallModel(s.Value, _session, HideAnswer.Value,oldCallModel?.Id);
                }));
            }

        }


        /// <summary>
        /// Optionally corrects the number, dials on the preferred endpoint and rebuilds the list.
        /// It returns the merged call containing the new call's HostId, or null.
        /// </summary>
        public async Task<MergedCallModel> MakeCall(PreparedNumber tel, string origin)
        {
            Logger.Trace($"{nameof(tel)}: {tel}, {nameof(origin)}: {origin}");

            var cfg = _session.GetConfigurationBlob();
            // The configuration blob setting is read first, with the branding default passed as
            // the ToSafe fallback.
            var correctNumber = cfg.Items.GetValueOrDefault("ConfigurationItems.UseAutomaticNumberCorrection").ToSafe<bool>(ParseDialingBoolean.Value);

            // The branding switch overrides configuration: with assisted dialing off, numbers are
            // never corrected.
            if (!Branding.General.AssistedDialingEnabled.Value)
            {
                Logger.Warning("Branding disabled assisted dialing");
                correctNumber = false;
            }

            if (correctNumber)
            {
                var area = DeviceHub.Area;
                var str = tel.DialString;
                // Rewrites the dial string for the hub's area through AreaProvider.Default.
                var number = AreaProvider.Default.CreateNumber(str, area);
                tel = number.DialString;
            }

            var call = await _telephonyFeature.MakeCall(tel, DeviceHub.PreferredDialingEndpointOrDefault,origin);
            // Rebuilds here so the lookup below can find the new call in MergedCalls.
            RecalcMergedCalls();
            return MergedCalls.FirstOrDefault(w => w.Calls.Any(a => a.HostId == call?.HostId));

        }
    }
}
