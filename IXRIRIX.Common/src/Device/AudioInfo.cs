/*
 * Builds an audio settings snapshot from stored preferences and the platform audio capability. It
 * also models a telephony call whose state, parties, endpoints and custom data are merged from
 * incremental update records. AudioInfo.FromPreferences reads the enhancement levels, picks the
 * first preferred device in each list that is currently active, and keeps only configured codecs
 * that branding supports. Call forwards each action to its parent telephony feature and records
 * state transitions in a locked history. It works out its allowed actions from its own state plus
 * the states of the parent's calls. Update returns the names of changed properties, and
 * RaiseUpdated turns that result into an Updated event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.EventArgs;

namespace IXRIRIX.Common.Device
{
    public class AudioInfo
    {
        /// <summary>
        /// Returns null when the platform exposes no audio capability; otherwise every field is
        /// filled, though device selections and Codecs may individually be null.
        /// </summary>
        public static AudioInfo FromPreferences()
        {
            var capihw = (IAudioCapability)Platform.Platform.Current.GetCapability(PlatformCapabilityKind.Audio);
            if (capihw == null) return null;
            // Each level is read as a string and converted with a default (Medium, Low, Medium)
            // passed as the fallback value.
            var ec = Preferences.Preferences.Default.GetString((PreferencesKey)"Audio.EchoCancellation").ToSafeEnum(EchoCancellation.Medium);
            var nr = Preferences.Preferences.Default.GetString((PreferencesKey)"Audio.NoiseReduction").ToSafeEnum(NoiseReduction.Low);
            var ag = Preferences.Preferences.Default.GetString((PreferencesKey)"Audio.AutoGain").ToSafeEnum(AutoGain.Medium);
            // Each enumerated item d is a group of entries sharing an EquipmentId. The dictionary
            // maps that id to the name of the group's active entry, or to its first entry's name
            // when none is active.
            var allDevices = capihw.EnumerateDevices(ActiveState.Active).ToSafeDictionary(d => d.EquipmentId, d => (d.FirstOrDefault(f => f.IsActive)??d.First()).Name);
            // Walks the preferred devices in stored order and returns the first whose Id is among
            // the active devices, paired with that device's name; returns null when none matches.
            KeyValuePair<string, string>? Selector(Preferences.Preferences.Audio.PrefAudioDeviceInfo[] arr)
            {
                foreach (var item in arr.ToEnumerableWithNullCheck())
                {
                    if (allDevices.TryGetValue(item.Id, out var n)) return new KeyValuePair<string, string>(item.Id, n);
                }
                return null;
            }
            var headset = Selector(Preferences.Preferences.Audio.Headsets);
            var microphone = Selector(Preferences.Preferences.Audio.Microphones);
            var ringer = Selector(Preferences.Preferences.Audio.Ringers);
            // usr stays null unless at least one codec qualifies, so Codecs ends up null rather
            // than an empty array.
            List<AudioCodecs> usr = null;
            var ucs = Branding.Branding.General.SupportedAudioCodecs.Value.ToAudioCodecs(null);
            foreach (var u in Preferences.Preferences.Default.GetStringArray("Audio.Codecs"))
            {
                // A codec is kept only if it parses as AudioCodecs and branding lists it. For
                // example, stored ["G722", "Foo"] with branding allowing G722 yields [G722], and
                // "Foo" is dropped.
                if (u.TryToEnum<AudioCodecs>(out var cdec) && ucs.Contains(cdec))
                {
                    if (usr == null) usr = new List<AudioCodecs>();
                    usr.Add(cdec);
                }
            }
            return new AudioInfo
            {
                AutoGain = ag,
                Codecs = usr?.ToArray(),
                EchoCancellation = ec,
                NoiseReduction = nr,
                Headset = headset,
                Microphone = microphone,
                Ringer = ringer
            };
        }

        [VerboseDescription]
        public override string ToString()
        {
            return string.Format("Codecs: {0}, aec: {1}, ag: {2}, nr: {3}, ringer: {4}/{5}, headset: {6}/{7}, mic: {8}/{9}", Codecs, EchoCancellation, AutoGain, NoiseReduction, Ringer?.Key, Ringer?.Value, Headset?.Key, Headset?.Value, Microphone?.Key, Microphone?.Value);
        }

        /// <summary>
        /// Key is the device EquipmentId and Value its display name, as chosen by Selector; null
        /// means no preferred device was active.
        /// </summary>
        public KeyValuePair<string, string>? Ringer { get; set; }
        public KeyValuePair<string, string>? Headset { get; set; }
        public KeyValuePair<string, string>? Microphone { get; set; }
        public AudioCodecs[] Codecs { get; set; }
        public NoiseReduction NoiseReduction { get; set; }
        public AutoGain AutoGain { get; set; }
        public EchoCancellation EchoCancellation { get; set; }
    }

    /// <summary>
    /// One call on a telephony feature; action methods delegate to Parent, and state is changed
    /// only through Update.
    /// </summary>
    public class Call
    {
        /// <summary>
        /// Guarded by locking on the list itself, both when appending in the CallState setter and
        /// when copying in CallStateHistory.
        /// </summary>
        private readonly List<CallStateHistoryItem> _callStateHistory = new List<CallStateHistoryItem>();
        /// <summary>
        /// Endpoint identifiers are compared case-insensitively, so "A" and "a" count as the same
        /// endpoint.
        /// </summary>
        private readonly HashSet<string> _aors = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
        private CallState _callState;
        private Dictionary<string, string> _customData;
        /// <summary>
        /// States not listed here, such as CallState.Update, fall back to SimpleCallState.None in
        /// the SimpleCallState property.
        /// </summary>
        private static readonly Dictionary<IXRIRIX.Common.CallState, IXRIRIX.Common.SimpleCallState> CallState2SimpleCallStateMap = new Dictionary<IXRIRIX.Common.CallState, IXRIRIX.Common.SimpleCallState>
        {
            {CallState.Dialtone, SimpleCallState.Other},
            {CallState.Dialing, SimpleCallState.Other},
            {CallState.Dialback, SimpleCallState.Other},
            {CallState.Network, SimpleCallState.Connected},
            {CallState.Ringback, SimpleCallState.Connected},
            {CallState.Busy, SimpleCallState.Other},
            {CallState.Connected, SimpleCallState.Connected},
            {CallState.Conferenced, SimpleCallState.Connected},
            {CallState.Held, SimpleCallState.Held},
            {CallState.HeldXfer, SimpleCallState.Held},
            {CallState.Park, SimpleCallState.Held},
            {CallState.Ringing, SimpleCallState.Ringing},
            {CallState.Disconnected, SimpleCallState.Other},
            {CallState.Transfering, SimpleCallState.Other},
            {CallState.None, SimpleCallState.None},
        };
        /// <summary>
        /// Base action flags per state; Actions then adjusts them using the states of the parent's
        /// calls.
        /// </summary>
        private static readonly Dictionary<IXRIRIX.Common.CallState, IXRIRIX.Common.CallAction> CallState2CallActionMap = new Dictionary<CallState, CallAction>
        {
            {CallState.Dialtone, CallAction.Hangup},
            {CallState.Dialing, CallAction.Hangup},
            {CallState.Dialback, CallAction.Hangup|CallAction.Answer},
            {CallState.Network, CallAction.Hangup},
            {CallState.Ringback, CallAction.Hangup},
            {CallState.Busy, CallAction.Hangup},
            {CallState.Connected, CallAction.Hangup|CallAction.Hold|CallAction.TransferBlind|CallAction.TransferConsult|CallAction.SendDigits},
            {CallState.Conferenced, CallAction.Hangup|CallAction.Hold|CallAction.TransferBlind|CallAction.TransferConsult|CallAction.SendDigits},
            {CallState.Held, CallAction.Unhold},
            {CallState.HeldXfer, CallAction.Unhold|CallAction.TransferCancel},
            {CallState.Park, CallAction.Deflect},
            {CallState.Ringing, CallAction.Answer| CallAction.Deflect},
            {CallState.Disconnected, CallAction.Hangup},
            {CallState.Transfering, CallAction.TransferCancel},
            {CallState.None, CallAction.None},
        };

        public object SyncRoot { get; } = new object();
        /// <summary>
        /// Set at construction and replaced only when an update carries a different StartTimeUtc.
        /// </summary>
        public DateTime StartTimeUtc { get; private set; } = DateTime.UtcNow;

        /// <summary>
        /// HostId and Direction are copied before Update runs. A known direction is therefore kept,
        /// and only a None direction is inferred from the first state.
        /// </summary>
        protected internal Call(Features.ITelephonyFeature parent, CallUpdateInfo info)
        {
            Parent = parent;
            HostId = info.HostId;
            Direction = info.Direction;
            Update(info);
        }

        public Task Answer(DialingEndpoint dialingEndpoint = null) => Parent.Answer(this, dialingEndpoint);
        public virtual Dictionary<IXRIRIX.Common.CallAction, string> GetCustomCallActionsNames() => null;
        public Task Hangup() => Parent.Hangup(this);
        public Task Hold() => Parent.Hold(this);
        public Task Mute() => Parent.Mute(this);
        public Task Unmute() => Parent.Unmute(this);
        public Task RecordResume() => Parent.RecordResume(this);
        public Task RecordSuspend() => Parent.RecordSuspend(this);
        public Task Unhold() => Parent.Unhold(this);
        public Task Deflect(Core.PreparedNumber destination) => Parent.Deflect(this, destination);
        public Task SendDigits(string digits) => Parent.SendDigits(this, digits);
        public Task TransferBlind(Core.PreparedNumber destination, DialingEndpoint dialingEndpoint = null) => Parent.TransferBlind(this, destination, dialingEndpoint);
        public Task<Call> TransferConsult(Core.PreparedNumber destination, DialingEndpoint dialingEndpoint = null) => Parent.TransferConsult(this, destination, dialingEndpoint);
        public Task<Call> ConferenceStart(Core.PreparedNumber destination, DialingEndpoint dialingEndpoint = null) => Parent.ConferenceStart(this, destination, dialingEndpoint);
        public Task TransferCancel(Call consultcall) => Parent.TransferCancel(this, consultcall);
        public Task TransferComplete(Call consultcall) => Parent.TransferComplete(this, consultcall);
        /// <summary>
        /// The parameters are swapped here: the held call goes first and this call second.
        /// </summary>
        public Task Conference(Call heldcall) => Parent.Conference(heldcall, this);
        public Task SetOutcome(string outcome) => Parent.SetOutcome(outcome, this);

        public Sounds Sound { get; private set; }
        public Features.ITelephonyFeature Parent { get; private set; }
        public bool IsDirectionKnown => Direction != CallDirection.Unknown && Direction != CallDirection.None;
        public CallDirection Direction { get; private set; }
        public bool IsMuted { get; private set; }
        public Contacts.Contact[] Participants { get; private set; }
        public string HostId { get; private set; }
        public Contacts.Contact CallerContact { get; private set; }
        public Contacts.Contact CalledContact { get; private set; }
        /// <summary>
        /// Any direction other than Outgoing, including Unknown, treats the called contact as
        /// local.
        /// </summary>
        public Contacts.Contact LocalParty => CallDirection.Outgoing == Direction ? CallerContact : CalledContact;
        public Contacts.Contact RemoteParty => CallDirection.Outgoing == Direction ? CalledContact : CallerContact;
        public event System.EventHandler<UpdatedEventArgs> Updated;

        public CallStateHistoryItem[] CallStateHistory
        {
            get
            {
                // Returns a copy, so callers can enumerate it while new transitions are added.
                lock (_callStateHistory) return _callStateHistory.ToArray();
            }
        }
        public CallState CallState
        {
            get
            {
                return _callState;
            }
            // A history item is added only when the value actually differs, so repeated updates
            // with the same state leave no duplicates.
            private set
            {
                if (value != _callState)
                {
                    _callState = value;
                    lock (_callStateHistory) _callStateHistory.Add(new CallStateHistoryItem(value));
                }
            }
        }
        /// <summary>
        /// Null until the first update that carries CustomDataAddOrUpdate.
        /// </summary>
        public IReadOnlyDictionary<string, string> CustomData => _customData;
        public TimeSpan Duration => DateTime.UtcNow - StartTimeUtc;
        public SimpleCallState SimpleCallState => CallState2SimpleCallStateMap.GetValueOrDefault(CallState, IXRIRIX.Common.SimpleCallState.None);
        /// <summary>
        /// Starts from the state's base flags, then adjusts them during a consultation transfer.
        /// For example, take a HeldXfer call and a Ringback call. The Ringback call gets
        /// Hangup|TransferCancel|TransferComplete, and Conference is added once it becomes
        /// Connected. The HeldXfer call keeps Unhold|TransferCancel, but loses TransferCancel while
        /// no call is Dialing, Ringback or Connected.
        /// </summary>
        public virtual CallAction Actions
        {
            get
            {
                var actions = CallState2CallActionMap.GetValueOrDefault(CallState, CallAction.None);
                var heldcall = Parent.Calls.Any(f => f.CallState == IXRIRIX.Common.CallState.Held);
                var heldXfer = Parent.Calls.Any(f => f.CallState == IXRIRIX.Common.CallState.HeldXfer);
                var xferStarted = Parent.Calls.Any(f => f.CallState == IXRIRIX.Common.CallState.Dialing || f.CallState == IXRIRIX.Common.CallState.Ringback || f.CallState == IXRIRIX.Common.CallState.Connected);
                if (CallState == IXRIRIX.Common.CallState.HeldXfer && !xferStarted) actions &= ~(CallAction.TransferComplete | CallAction.Conference | CallAction.SendDigits | CallAction.TransferConsult | CallAction.TransferBlind | CallAction.TransferCancel);
                if ((CallState == IXRIRIX.Common.CallState.Dialing || CallState == IXRIRIX.Common.CallState.Ringback || CallState == IXRIRIX.Common.CallState.Connected) && heldXfer)
                {
                    if (heldXfer) { actions |= CallAction.TransferCancel; actions &= ~CallAction.Unhold; }
                    actions |= CallAction.TransferComplete;
                    actions &= ~CallAction.Conference & ~CallAction.TransferConsult & ~CallAction.TransferBlind & ~CallAction.SendDigits;
                    if (CallState == IXRIRIX.Common.CallState.Connected) { actions |= CallAction.Conference; }
                }
                // A held call may also be hung up, so Held yields Unhold|Hangup.
                if (CallState == IXRIRIX.Common.CallState.Held) { actions |= CallAction.Hangup; }
                return actions;
            }
        }
        public string Outcome { get; private set; }
        public string AcdGroupId { get; private set; }
        public IEnumerable<string> Aors => _aors;
        /// <summary>
        /// Falls back to the parent's dialing endpoint Id only when there is exactly one dialing
        /// endpoint; otherwise the result is empty.
        /// </summary>
        public IEnumerable<string> AorsOrDefault
        {
            get
            {
                if (Aors.Any()) { return Aors; }
                if (Parent.DialingEndpoints != null && Parent.DialingEndpoints.Length == 1) { return new[] { Parent.DialingEndpoints[0].Id }; }
                return Enumerable.Empty<string>();
            }
        }
        public Contacts.Contact AcdGroup { get; private set; }
        public virtual bool AnswerRequiresPrimary { get { return false; } }

        public override string ToString()
        {
            return $"Direction: {Direction} CallState: {CallState} " +
                $"HostId: {HostId} StartTime: {StartTimeUtc} Caller: [{CallerContact}] Called: [{CalledContact}]";
        }

        /// <summary>
        /// Merges one update record and lists each changed property name in the result. Direction
        /// is settled before the contacts because substituting the owner contact depends on it.
        /// </summary>
        public virtual UpdateResult Update(CallUpdateInfo info)
        {
            UpdateResult result = new UpdateResult();
            // A null IsMuted means "no change", unlike Sound, HostId and Outcome, which are always
            // overwritten, even with null.
            if (info.IsMuted != null)
            {
                if (info.IsMuted != IsMuted)
                {
                    IsMuted = info.IsMuted.Value;
                    result.Add(nameof(IsMuted));
                }
            }
            if (info.Sound != Sound)
            {
                Sound = info.Sound;
                result.Add(nameof(Sound));
            }
            if (!string.Equals(HostId, info.HostId))
            {
                HostId = info.HostId;
                result.Add(nameof(HostId));
            }
            if (!string.Equals(Outcome, info.Outcome))
            {
                Outcome = info.Outcome;
                result.Add(nameof(Outcome));
            }
            // Direction is changed only while it is Unknown or None. Inference happens only when
            // the update's direction is None. Dialing-type states give Outgoing and Ringing gives
            // Incoming; any other state keeps None.
            if (!IsDirectionKnown)
            {
                var direction = info.Direction;
                if (direction == CallDirection.None)
                {
                    switch (info.State)
                    {
                        case CallState.Dialing:
                        case CallState.Dialback:
                        case CallState.Dialtone:
                        case CallState.Network:
                        case CallState.Ringback:
                            direction = CallDirection.Outgoing;
                            break;
                        case CallState.Ringing:
                            direction = CallDirection.Incoming;
                            break;
                    }
                }
                if (Direction != direction)
                {
                    Direction = direction;
                    result.Add(nameof(Direction));
                }
            }
            // On outgoing calls the owner contact fills the caller slot only once. A non-owner
            // caller replaces the current contact on every update that carries one. If the caller
            // is the owner but the call is not outgoing, the contact is left untouched.
            if (info.IsCallerOwner && Direction == CallDirection.Outgoing)
            {
                if (CallerContact == null)
                {
                    CallerContact = Parent.Device.OwnerContactInt;
                    result.Add(nameof(CallerContact));
                }
            }
            else if (info.Caller != null && !info.IsCallerOwner)
            {
                CallerContact = info.Caller;
                result.Add(nameof(CallerContact));
            }
            // Mirror of the caller logic: the owner fills the called slot only on incoming calls,
            // and only while it is empty.
            if (info.IsCalledOwner && Direction == CallDirection.Incoming)
            {
                if (CalledContact == null)
                {
                    CalledContact = Parent.Device.OwnerContactInt;
                    result.Add(nameof(CalledContact));
                }
            }
            else if (info.Called != null && !info.IsCalledOwner)
            {
                CalledContact = info.Called;
                result.Add(nameof(CalledContact));
            }
            if (info.Participants != null)
            {
                Participants = info.Participants;
                result.Add(nameof(Participants));
            }
            // Update is a marker state that never replaces the current one. HeldXfer to Held and
            // Conferenced to Connected are ignored, so the more specific state is kept.
            if (info.State != CallState.Update && CallState != info.State)
            {
                if (!((CallState == CallState.HeldXfer && info.State == CallState.Held) ||
                     (CallState == CallState.Conferenced && info.State == CallState.Connected)))
                {
                    CallState = info.State;
                    result.Add(nameof(CallState));
                }
            }
            if (info.StartTimeUtc != null)
            {
                if (info.StartTimeUtc.Value != StartTimeUtc)
                {
                    StartTimeUtc = info.StartTimeUtc.Value;
                    result.Add(nameof(StartTimeUtc));
                }
            }
            // Null AcdGroup or AcdGroupId means "keep current"; differing values replace the
            // stored ones.
            if (info.AcdGroup != null && info.AcdGroup != AcdGroup)
            {
                AcdGroup = info.AcdGroup;
                result.Add(nameof(AcdGroup));
            }
            if (info.AcdGroupId != null && info.AcdGroupId != AcdGroupId)
            {
                AcdGroupId = info.AcdGroupId;
                result.Add(nameof(AcdGroupId));
            }
            // A new replacement endpoint resets the set to just that endpoint, and EndpointAdd and
            // EndpointRemove are ignored for that update. If the replacement is already present,
            // for example "a" in {a, b}, the set is kept and only the add and remove are applied.
            if (info.EndpointReplace != null && !_aors.Contains(info.EndpointReplace))
            {
                _aors.Clear();
                _aors.Add(info.EndpointReplace);
                result.Add(nameof(Aors));
            }
            else
            {
                if (info.EndpointAdd != null && _aors.Add(info.EndpointAdd))
                {
                    result.Add(nameof(Aors));
                }
                if (info.EndpointRemove != null && _aors.Remove(info.EndpointRemove))
                {
                    result.Add(nameof(Aors));
                }
            }
            // Entries are added or overwritten, never removed. CustomData is reported as changed
            // whenever entries arrive, even if the values are the same.
            if (info.CustomDataAddOrUpdate != null)
            {
                if (_customData == null) _customData = new Dictionary<string, string>();
                foreach (var t in info.CustomDataAddOrUpdate)
                {
                    _customData[t.Key] = t.Value;
                }
                result.Add(nameof(CustomData));
            }
            return result;
        }
        /// <summary>
        /// Separate from Update, so the caller decides when to raise the event; nothing is raised
        /// unless the result reports HasUpdated.
        /// </summary>
        public void RaiseUpdated(UpdateResult result)
        {
            if (result.HasUpdated) Updated?.Invoke(this, new UpdatedEventArgs(result));
        }
    }
}
