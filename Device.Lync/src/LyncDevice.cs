/*
 * Connects the device framework to a running Lync client. A keep-alive check attaches to the
 * signed-in client under a lock and subscribes to conversation add and remove events and to
 * audio-video state changes. Each event becomes a call update in the telephony feature's call hub.
 * Calls are found by matching their conversation, so repeated events reuse one host id rather than
 * creating new entries. Framework commands act on the conversation's audio-video modality, and
 * most first require a specific modality state. Unload detaches every handler and clears the
 * stored client.
 */
using Device.Lync.Extensions;
using Microsoft.Lync.Model;
using Microsoft.Lync.Model.Conversation;
using Microsoft.Lync.Model.Conversation.AudioVideo;
using Microsoft.Lync.Model.Extensibility;
using Nito.AsyncEx;
using DialingEndpoint = IXRIRIX.Common.Device.DialingEndpoint;
using Contact = Microsoft.Lync.Model.Contact;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace Device.Lync
{
    [DeviceDescription("Lync", DeviceType = LyncDevice.Type, Author = "John Smith")]
    public class LyncDevice : DeviceBase
    {
        public const DeviceType Type = DeviceType.Lync;

        private enum LyncState
        {
            Absent,
            SignedOut,
            SignedIn
        }

        /// <summary>
        /// Translates audio-video modality states into framework call states. Both local and remote
        /// hold states map to Held, and Connecting and Undefined both map to Dialing. A state
        /// missing from this map yields the default CallState value through GetValueOrDefault in
        /// OnUpdateCall.
        /// </summary>
        private static readonly Dictionary<ModalityState, CallState>
            ModalityState2CallStateMap = new Dictionary<ModalityState, CallState>
            {
                {ModalityState.Connected, CallState.Connected},
                {ModalityState.Disconnected, CallState.Disconnected},
                {ModalityState.Invalid, CallState.None},
                {ModalityState.Connecting, CallState.Dialing},
                {ModalityState.Notified, CallState.None},
                {ModalityState.Undefined, CallState.Dialing},
                {ModalityState.Initializing, CallState.None},
                {ModalityState.RemotelyHeld, CallState.Held},
                {ModalityState.LocallyHeld, CallState.Held},
                {ModalityState.LocallyBeingHeld, CallState.Held},
                {ModalityState.Resuming, CallState.None}
            };

        /// <summary>
        /// Guards _lync across CheckLync, InnerUnload, InnerMakeCallAsync and TransferBlind, so an
        /// attach or detach cannot interleave with a dial or transfer that reads the client. It is
        /// an async lock, so it can be held across awaits.
        /// </summary>
        private readonly AsyncLock _lyncLock = new AsyncLock();

        /// <summary>
        /// Pairs the client with the automation object that CheckLync obtains at the same moment. A
        /// non-null _lync means the device is attached.
        /// </summary>
        private class LyncObject
        {
            public LyncObject(LyncClient client, Automation automation)
            {
                Client = client;
                Automation = automation;
            }

            public LyncClient Client { get; }
            public Automation Automation { get; }
        }

        private class LyncTelephonyFeature : TelephonyFeature<LyncDevice>
        {
            public LyncTelephonyFeature(LyncDevice device) : base(device)
            {
            }

            public override Call CreateCall(CallUpdateInfo info)
            {
                return new LyncCall(this, info);
            }

            public LyncCall FindCallByConversation(Conversation c)
            {
                // Uses Conversation.Equals to find the hub entry whose stored conversation is the
                // given one. It returns null when no call has been registered for it yet.
                return CallHub.Calls.OfType<LyncCall>().FirstOrDefault(call => call.Conversation.Equals(c));
            }

            protected override async Task<Call> InnerMakeCallAsync(PreparedNumber destination, DialingEndpoint dialingEndpoint, string origin = null)
            {
                // The lock keeps _lync from being cleared by InnerUnload while the conversation is
                // started. A detached device yields a null call, not an exception.
                using (await Device._lyncLock.LockAsync())
                {
                    if (Device._lync == null)
                    {
                        return null;
                    }

                    // Throws when the client is absent or signed out, even though _lync is still
                    // set.
                    CheckLinkSignedInOrDie(Device._lync?.Client);
                    var cw = await Device._lync.Automation.StartConversation(AutomationModalities.Audio,
                        new[] {destination.DialString});
                    // The ConversationAdded handler may already have registered this conversation.
                    // Reusing its host id makes UpdateCall amend that entry instead of adding a
                    // second call.
                    var hostId = FindCallByConversation(cw.Conversation)?.HostId ?? NewId();
                    var call = CallHub.UpdateCall(new CallUpdateInfo(hostId, CallState.Dialing)
                    {
                        Direction = CallDirection.Outgoing,
                        Data = cw.Conversation
                    });
                    return call;
                }
            }

            public override Task<Call> FeatureCall(PreparedNumber destination, DialingEndpoint dialingEndpoint)
            {
                throw new NotSupportedException();
            }

            public override Task<Call> PickupCall(PreparedNumber destination, DialingEndpoint dialingEndpoint)
            {
                throw new NotSupportedException();
            }

            protected override Task InnerAnswer(Call call, DialingEndpoint dialingEndpoint)
            {
                // Only a ringing call, whose modality is Notified, can be accepted. Any other
                // state throws InvalidOperationException.
                var avModality = CheckModalityOrDie(call, ModalityState.Notified);
                avModality.Accept();
                return Task.CompletedTask;
            }

            public override Task Hangup(Call call)
            {
                ((LyncCall) call).Conversation.End();
                return Task.CompletedTask;
            }

            public override Task Hold(Call call)
            {
                return CheckModalityOrDie(call, ModalityState.Connected).Hold();
            }

            protected override Task InnerUnhold(Call call)
            {
                // Unhold is allowed only for a locally held call. A call held by the remote side
                // stays RemotelyHeld and is rejected.
                return CheckModalityOrDie(call, ModalityState.LocallyHeld).Retreive();
            }

            public override Task Deflect(Call call, PreparedNumber destination)
            {
                throw new NotSupportedException();
            }

            public override async Task SendDigits(Call call, string digits)
            {
                // Sends each character as its own DTMF tone and re-checks the state before each
                // one. For "12#", three tones are sent, and if the call leaves Connected midway,
                // the remaining digits throw. An empty string sends nothing.
                foreach (var c in digits)
                {
                    await CheckModalityOrDie(call, ModalityState.Connected).AudioChannel.SendDtmf(c.ToString());
                }
            }

            public override async Task TransferComplete(Call heldcall, Call call)
            {
                // The remote party of the consultation call is taken from the first participant
                // that is not self, checking only the first two. If participant 0 is self,
                // participant 1 must exist.
                var avmodality = ((LyncCall) call).Conversation.AVModality();
                Contact contact;
                if (!avmodality.Conversation.Participants[0].IsSelf)
                {
                    contact = avmodality.Conversation.Participants[0]?.Contact;
                }
                else
                {
                    contact = avmodality.Conversation.Participants[1]?.Contact;
                }

                // The consultation conversation is ended before the held call is transferred to
                // the contact taken from it. The held conversation is then ended too.
                avmodality.Conversation.End();

                var avmodality2 = ((LyncCall) heldcall).Conversation.AVModality();
                await avmodality2.Transfer(contact);
                avmodality2.Conversation.End();
            }

            public override async Task TransferBlind(Call call, PreparedNumber destination,
                DialingEndpoint dialingEndpoint)
            {
                // The Connected check runs before the lock is taken. A call in another state
                // throws even when the client is detached.
                var av = CheckModalityOrDie(call, ModalityState.Connected);

                Contact contact;
                using (await Device._lyncLock.LockAsync())
                {
                    if (Device._lync == null)
                    {
                        return;
                    }

                    // Treats the dial string as a contact URI. When the device is detached, the
                    // method returns without transferring or ending the call.
                    contact = Device._lync.Client.ContactManager.GetContactByUri(destination.DialString);
                }

                await av.Transfer(contact);
                av.Conversation.End();
            }


            private static void CheckLinkSignedInOrDie(LyncClient client)
            {
                // Absent and SignedOut both produce the same "absent" exception.
                if (GetLyncState(client) != LyncState.SignedIn)
                {
                    throw new Exception("Lync is absent!");
                }
            }

            public override Task Conference(Call heldcall, Call call)
            {
                throw new NotSupportedException();
            }
        }

        private void OnConversationRemoved(Conversation conv)
        {
            Logger.Trace($"conv: {conv}");

            // Only a conversation that was registered as a call is removed. Unknown conversations
            // are ignored.
            var hostId = _telephonyFeature.FindCallByConversation(conv)?.HostId;
            if (!string.IsNullOrEmpty(hostId))
            {
                _telephonyFeature.CallHub.RemoveCallByHostId(hostId);
            }
        }


        private void OnConversationAdded(Conversation conv)
        {
            Logger.Trace($"conv: {conv}");

            // Conversations without an audio-video modality never become calls and get no state
            // handler.
            if (!conv.Modalities.TryGetValue(ModalityTypes.AudioVideo, out var avModality))
            {
                return;
            }

            // This subscription is what drives later state updates. DetachLync removes it for
            // every conversation still listed by the manager.
            avModality.ModalityStateChanged += AvModality_ModalityStateChanged;
            // The lookup matters when CheckLync replays existing conversations, or after
            // InnerMakeCallAsync has already registered the conversation. Otherwise a new GUID is
            // issued.
            var hostId = _telephonyFeature.FindCallByConversation(conv)?.HostId ?? NewId();
            OnUpdateCall(hostId, avModality);
        }

        /// <summary>
        /// Builds caller and called from the first two participants, in list order. A self
        /// participant gets a null number but keeps its display name.
        /// </summary>
        private void OnUpdateCall(string id, Modality modality)
        {
            var conversation = modality.Conversation;

            var p0 = conversation.Participants.Count > 0 ? conversation.Participants[0] : null;

            string tel0 = null;
            string name0 = null;
            var isSelf = false;
            if (p0 != null)
            {
                isSelf = GetTel(p0, out tel0);
                name0 = p0.Contact.DisplayName();
            }

            var p1 = conversation.Participants.Count > 1 ? conversation.Participants[1] : null;

            string tel1 = null;
            string name1 = null;
            if (p1 != null)
            {
                GetTel(p1, out tel1);
                name1 = p1.Contact.DisplayName();
            }

            // When the first participant is self on an incoming call, the pair is swapped so that
            // Caller is the remote party. For example, a list of self then the remote party gives
            // Caller equal to the remote party and Called equal to self with a null number.
            // Outgoing calls keep list order.
            if (isSelf && conversation.IsIncoming())
            {
                //inc call. remember to switch
                var tmp = tel0;
                var name = name0;
                tel0 = tel1;
                name0 = name1;
                tel1 = tmp;
                name1 = name;
            }

            // Always attaches the conversation as Data. FindCallByConversation depends on this to
            // match later events to the same call.
            _telephonyFeature.CallHub.UpdateCall(new CallUpdateInfo(id, ModalityState2CallStateMap.GetValueOrDefault(modality.State))
                {
                    Caller = CreateContact(new ContactInfo(tel0, name0)),
                    Called = CreateContact(new ContactInfo(tel1, name1)),
                    Direction = conversation.IsIncoming() ? CallDirection.Incoming : CallDirection.Outgoing,
                    Data = conversation
                }
            );
        }

        private void AvModality_ModalityStateChanged(object sender, ModalityStateChangedEventArgs e)
        {
            var modality = (Modality) sender;

            // The sender is the modality whose handler was added in OnConversationAdded. Its
            // conversation locates the existing call, or a new id is issued.
            var hostId = _telephonyFeature.FindCallByConversation(modality.Conversation)?.HostId ?? NewId();

            OnUpdateCall(hostId, modality);
        }

        private void UpdateOwnerFromContact(LyncClient lync)
        {
            // Without a Self object the owner contact is left unchanged.
            if (lync?.Self == null)
            {
                return;
            }

            var self = lync.Self.Contact;
            var name = self.DisplayName();
            var pub = lync.GetDefaultContactEndpoint().Uri;
            // The owner is built from the self contact's URI and display name.
            OwnerContactExt = CreateContact(new ContactInfo(self.Uri, name));
        }


        private LyncObject _lync;

        private readonly LyncTelephonyFeature _telephonyFeature;

        public LyncDevice() : base(DeviceType.Lync)
        {
            _telephonyFeature = new LyncTelephonyFeature(this);
        }

        public override IFeature GetFeature(FeatureType type)
        {
            switch (type)
            {
                case FeatureType.Telephony:
                    return _telephonyFeature;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Any failure while checking marks the device offline before the exception is rethrown to
        /// the caller.
        /// </summary>
        protected override async Task KeepAliveProc(KeepAliveState arg)
        {
            try
            {
                await CheckLync();
            }
            catch
            {
                ReadyState(false, HookState.Offline);
                throw;
            }
        }

        protected override Task<object> InnerLoad(DeviceLoadInfo cfg)
        {
            // Completes immediately with a new object, and no configuration is read.
            return Task.FromResult<object>(new object());
        }

        protected override async Task InnerUnload(bool reset)
        {
            // Detaching under the lock means later dial and blind-transfer calls see a null _lync
            // and return early.
            using (await _lyncLock.LockAsync())
            {
                DetachLync(_lync);
                _lync = null;
            }
        }

        private void ConversationManager_ConversationAdded(object sender, ConversationManagerEventArgs e) =>
            OnConversationAdded(e.Conversation);

        private void ConversationManager_ConversationRemoved(object sender, ConversationManagerEventArgs e) =>
            OnConversationRemoved(e.Conversation);

        /// <summary>
        /// Undoes the subscriptions made by CheckLync and OnConversationAdded. A null argument does
        /// nothing.
        /// </summary>
        private void DetachLync(LyncObject lync)
        {
            if (lync == null)
            {
                return;
            }

            var cm = lync.Client.ConversationManager;
            cm.ConversationAdded -= ConversationManager_ConversationAdded;
            cm.ConversationRemoved -= ConversationManager_ConversationRemoved;
            foreach (var conversation in cm.Conversations)
            {
                if (conversation.Modalities.TryGetValue(ModalityTypes.AudioVideo, out var avModality))
                {
                    avModality.ModalityStateChanged -= AvModality_ModalityStateChanged;
                }
            }
        }

        private async Task CheckLync()
        {
            using (await _lyncLock.LockAsync())
            {
                // Fast path: a stored client that is still signed in needs no work. It also
                // prevents handlers being subscribed twice on each keep-alive.
                if (_lync?.Client.State == ClientState.SignedIn)
                {
                    return;
                }

                var client = LyncClient.GetClient(false);
                // A client that is not signed in leaves the device offline and not attached. The
                // next keep-alive retries.
                if (client.State != ClientState.SignedIn)
                {
                    ReadyState(false, HookState.Offline);
                    return;
                }

                UpdateOwnerFromContact(client);

                var cm = client.ConversationManager;
                cm.ConversationAdded += ConversationManager_ConversationAdded;
                cm.ConversationRemoved += ConversationManager_ConversationRemoved;

                // Conversations that already exist raise no ConversationAdded event, so they are
                // replayed here to register calls already in progress.
                foreach (var conversation in cm.Conversations)
                {
                    OnConversationAdded(conversation);
                }

                // _lync is stored only after the handlers are attached, and readiness is reported
                // last.
                _lync = new LyncObject(client, LyncClient.GetAutomation());
                ReadyState(true, HookState.OnHook);
            }
        }

        /// <summary>
        /// Checks for a running process named either "communicator" or "lync". Either one counts as
        /// running.
        /// </summary>
        private static bool IsLyncRunning()
        {
            return IsVersion2010Running() || IsVersion2013Running();
        }

        private static bool IsVersion2010Running()
        {
            var processes = Process.GetProcessesByName("communicator");
            return processes.Any();
        }

        private static bool IsVersion2013Running()
        {
            var processes = Process.GetProcessesByName("lync");
            return processes.Any();
        }

        private static string NewId() => Guid.NewGuid().ToString();

        private static AVModality CheckModalityOrDie(Call call, ModalityState s)
        {
            var m = ((LyncCall) call).Conversation.AVModality();
            if (m.State != s)
            {
                throw new InvalidOperationException(
                    $"Cannot do the operation because of modality state: {m.State}");
            }

            return m;
        }

        private static LyncState GetLyncState(LyncClient client)
        {
            // Absent when there is no client, no Self, or no matching process. SignedOut when the
            // self contact's URI is null or empty, because a null length counts as zero. SignedIn
            // otherwise.
            if (client?.Self == null || !IsLyncRunning())
            {
                return LyncState.Absent;
            }

            var uriLength = client.Self.Contact?.Uri?.Length;
            if (uriLength.GetValueOrDefault() <= 0)
            {
                return LyncState.SignedOut;
            }

            return LyncState.SignedIn;
        }

        private static string GetTel(string str)
        {
            return str;
        }

        /// <summary>
        /// Returns true for the self participant and leaves its number null. Other participants
        /// yield a URI and return false.
        /// </summary>
        private static bool GetTel(Participant p, out string tel)
        {
            tel = null;
            if (p.IsSelf)
            {
                return true;
            }


            var contact = p.Contact;
            // Prefers the URI of the contact's default endpoint and falls back to the contact URI
            // when that is empty.
            var uri = ((ContactEndpoint) p.Contact.Settings[ContactSetting.DefaultContactEndpoint]).Uri;
            if (string.IsNullOrEmpty(uri))
            {
                uri = contact.Uri;
            }

            // For a phone-type contact whose URI does not begin with "TEL", the default endpoint
            // URI is read again and used.
            if (!uri.StartsWith("TEL") && contact.UnifiedCommunicationType == UnifiedCommunicationType.Phone)
            {
                uri = ((ContactEndpoint) p.Contact.Settings[ContactSetting.DefaultContactEndpoint]).Uri;
            }

            tel = GetTel(uri);

            return false;
        }
    }
}
