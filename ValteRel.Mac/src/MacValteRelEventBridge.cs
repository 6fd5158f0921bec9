/*
 * Receives callbacks from the native SDK through overrides of the binding's delegate class and
 * relays them to the IValteRelEvents object given to the constructor. Each forwarding override
 * makes one call on that object with the same arguments, converted only where the shared signature
 * needs it: most session ids are cast from nint to int, and the two incoming-message callbacks
 * turn a native pointer plus length into a managed byte array through PtrToByte. The bridge holds
 * no state besides that one reference and does no locking or queuing, so each override runs to
 * completion on whatever thread invoked it.
 */
using ValteRel.Mac.Bindings;
using System.Runtime.InteropServices;

namespace ValteRel.Mac
{
    /// <summary>
    /// Adapts the native SDK delegate to the shared ValteRel.IValteRelEvents interface, so the shared
    /// app code never sees binding types. Most callbacks forward unchanged apart from narrowing
    /// nint session ids to int.
    /// </summary>
    public class MacValteRelEventBridge : ValteRelEventDelegate
    {
        /// <summary>
        /// Target of every forwarded event, set once in the constructor and never replaced. The
        /// constructor does not check it, so a null here shows up as a NullReferenceException on
        /// the first forwarded callback rather than at construction.
        /// </summary>
        private readonly ValteRel.IValteRelEvents events;

        public MacValteRelEventBridge(ValteRel.IValteRelEvents events)
        {
            this.events = events;
        }

        private string PtrToString(nint charPtr)
        {
            return CoreFoundation.CFString.FromHandle(charPtr);
        }

        /// <summary>
        /// Copies size bytes starting at the native address into a new managed array, so the result
        /// shares no memory with the SDK's buffer. For size 4 it returns a 4-element array holding
        /// the first four bytes at charPtr; size 0 gives an empty array and reads nothing; a
        /// negative size throws OverflowException at allocation, before any read.
        /// </summary>
        private byte[] PtrToByte(nint charPtr, int size)
        {
            var buffer = new byte[size];
            Marshal.Copy(charPtr, buffer, 0, buffer.Length);
            return buffer;
        }

        /// <summary>
        /// Registration results carry no session id, so they pass straight through with no
        /// conversion.
        /// </summary>
        public override void onRegisterSuccess(string statusText, int statusCode, string sipMessage)
        {
            events.onRegisterSuccess(statusText, statusCode, sipMessage);
        }

        public override void onRegisterFailure(string statusText, int statusCode, string sipMessage)
        {
            events.onRegisterFailure(statusText, statusCode, sipMessage);
        }

        public override void onInviteIncoming(nint sessionId, string callerDisplayName, string caller, string calleeDisplayName,string callee, string audioCodecNames, string videoCodecNames, bool existsAudio, bool existsVideo, string sipMessage)
        {
            // The nint-to-int cast keeps the low 32 bits: an id of 5 arrives as 5, while a value
            // above int.MaxValue would wrap without error because the cast is unchecked by
            // default.
            events.onInviteIncoming((int)sessionId, callerDisplayName, caller, calleeDisplayName, callee, audioCodecNames, videoCodecNames, existsAudio, existsVideo, sipMessage);
        }

        public override void onInviteTrying(nint sessionId)
        {
            events.onInviteTrying((int)sessionId);
        }

        public override void onInviteSessionProgress(nint sessionId, string audioCodecNames, string videoCodecNames, bool existsEarlyMedia, bool existsAudio, bool existsVideo, string sipMessage)
        {
            events.onInviteSessionProgress((int)sessionId, audioCodecNames, videoCodecNames, existsEarlyMedia, existsAudio, existsVideo, sipMessage);
        }

        public override void onInviteRinging(nint sessionId, string statusText, int statusCode, string sipMessage)
        {
            events.onInviteRinging((int)sessionId, statusText, statusCode, sipMessage);
        }

        public override void onInviteAnswered(nint sessionId, string callerDisplayName, string caller, string calleeDisplayName, string callee, string audioCodecNames, string videoCodecNames, bool existsAudio, bool existsVideo, string sipMessage)
        {
            events.onInviteAnswered((int)sessionId, callerDisplayName, caller, calleeDisplayName, callee, audioCodecNames, videoCodecNames, existsAudio, existsVideo, sipMessage);
        }

        public override void onInviteFailure(nint sessionId, string callerDisplayName, string caller, string calleeDisplayName, string callee, string reason, int code, string sipMessage)
        {
            // Here sessionId goes on as the native nint without the int cast used by the other
            // invite callbacks, so no narrowing happens on this path.
            events.onInviteFailure(sessionId, callerDisplayName, caller, calleeDisplayName, callee, reason, code, sipMessage);
        }

        public override void onInviteUpdated(nint sessionId, string audioCodecNames, string videoCodecNames, string screenCodecNames, bool existsAudio, bool existsVideo, bool existsScreen, string sipMessage)
        {
            events.onInviteUpdated((int)sessionId, audioCodecNames, videoCodecNames, screenCodecNames, existsAudio, existsVideo, existsScreen, sipMessage);
        }

        public override void onInviteConnected(nint sessionId)
        {
            events.onInviteConnected((int)sessionId);
        }

        /// <summary>
        /// Forward notifications carry only the target address and no session id.
        /// </summary>
        public override void onInviteBeginingForward(string forwardTo)
        {
            events.onInviteBeginingForward(forwardTo);
        }

        public override void onInviteClosed(nint sessionId, string sipMessage)
        {
            events.onInviteClosed((int)sessionId, sipMessage);
        }

        public override void onDialogStateUpdated(string BLFMonitoredUri, string BLFDialogState, string BLFDialogId, string BLFDialogDirection)
        {
            // The four dialog-state strings are forwarded in the same order as received, with no
            // session id involved.
            events.onDialogStateUpdated(BLFMonitoredUri, BLFDialogState, BLFDialogId, BLFDialogDirection);
        }

        public override void onRemoteHold(nint sessionId)
        {
        }

        public override void onRemoteUnHold(nint sessionId, string audioCodecNames, string videoCodecNames, bool existsAudio, bool existsVideo)
        {
        }

        public override void onReceivedRefer(nint sessionId, int referId, string to, string referFrom, string referSipMessage)
        {
            // referId is already int and passes through; only sessionId is narrowed.
            // MacValteRelLib.acceptRefer and rejectRefer take an int referId of the same type
            // back.
            events.onReceivedRefer((int)sessionId, referId, to, referFrom, referSipMessage);
        }

        public override void onReferAccepted(nint sessionId)
        {
            events.onReferAccepted((int)sessionId);
        }

        public override void onReferRejected(nint sessionId, string reason, int code)
        {
            events.onReferRejected((int)sessionId, reason, code);
        }

        public override void onTransferTrying(nint sessionId)
        {
            events.onTransferTrying((int)sessionId);
        }

        public override void onTransferRinging(nint sessionId)
        {
            events.onTransferRinging((int)sessionId);
        }

        public override void onACTVTransferSuccess(nint sessionId)
        {
        }

        public override void onACTVTransferFailure(nint sessionId, string reason, int code)
        {
        }

        public override void onReceivedSignaling(nint sessionId, string signaling)
        {
            events.onReceivedSignaling((int)sessionId, signaling);
        }

        public override void onSendingSignaling(nint sessionId, string signaling)
        {
            events.onSendingSignaling((int)sessionId, signaling);
        }

        public override void onWaitingVoiceMessage(string messageAccount, int urgentNewMessageCount, int urgentOldMessageCount, int newMessageCount, int oldMessageCount)
        {
            events.onWaitingVoiceMessage(messageAccount, urgentNewMessageCount, urgentOldMessageCount, newMessageCount, oldMessageCount);
        }

        public override void onWaitingFaxMessage(string messageAccount, int urgentNewMessageCount, int urgentOldMessageCount, int newMessageCount, int oldMessageCount)
        {
            events.onWaitingFaxMessage(messageAccount, urgentNewMessageCount, urgentOldMessageCount, newMessageCount, oldMessageCount);
        }

        public override void onRecvDtmfTone(nint sessionId, int tone)
        {
        }

        public override void onRecvOptions(string optionsMessage)
        {
            events.onRecvOptions(optionsMessage);
        }

        public override void onRecvInfo(string infoMessage)
        {
            events.onRecvInfo(infoMessage);
        }

        public override void onRecvNotifyOfSubscription(nint sessionId, string notifyMessage, nint messageData, int messageDataLength)
        {
        }

        public override void onPresenceRecvSubscribe(nint subscribeId, string fromDisplayName, string from, string subject)
        {
            // subscribeId stays nint here; MacValteRelLib's presence methods take a long id and
            // convert it to IntPtr, so no narrowing occurs on this path.
            events.onPresenceRecvSubscribe(subscribeId, fromDisplayName, from, subject);
        }

        public override void onPresenceOnline(string fromDisplayName, string from, string stateText)
        {
            events.onPresenceOnline(fromDisplayName, from, stateText);
        }

        public override void onPresenceOffline(string fromDisplayName, string from)
        {
            events.onPresenceOffline(fromDisplayName, from);
        }

        public override void onRecvMessage(nint sessionId, string mimeType, string subMimeType, nint messageData, int messageDataLength)
        {
            // The native message body is copied into a managed array of messageDataLength bytes
            // before forwarding, and the same length is passed beside it, so a 12-byte payload
            // arrives as a 12-element array plus 12. sessionId is passed without the int cast.
            events.onRecvMessage(sessionId, mimeType, subMimeType, PtrToByte(messageData, messageDataLength), messageDataLength);
        }
        
        public override void onRecvOutOfDialogMessage(string fromDisplayName, string from, string toDisplayName, string to, string mimeType, string subMimeType, nint messageData, int messageDataLength, string sipMessage)
        {
            // Same copy as onRecvMessage, so the shared code receives a managed array instead of
            // the native pointer; a zero length gives an empty array.
            events.onRecvOutOfDialogMessage(fromDisplayName, from, toDisplayName, to, mimeType, subMimeType, PtrToByte(messageData, messageDataLength), messageDataLength, sipMessage);
        }

        public override void onSendMessageSuccess(nint sessionId, nint messageId, string sipMessage)
        {
        }

        public override void onSendMessageFailure(nint sessionId, nint messageId, string reason, int code, string sipMessage)
        {
        }

        public override void onSendOutOfDialogMessageSuccess(nint messageId, string fromDisplayName, string from, string toDisplayName, string to, string sipMessage)
        {
            // messageId stays nint and is not narrowed, unlike the session ids in the invite
            // callbacks.
            events.onSendOutOfDialogMessageSuccess(messageId, fromDisplayName, from, toDisplayName, to, sipMessage);
        }

        public override void onSubscriptionFailure(nint subscribeId, int statusCode)
        {
            // Subscription callbacks likewise keep subscribeId at native width.
            events.onSubscriptionFailure(subscribeId, statusCode);
        }

        public override void onSubscriptionTerminated(nint subscribeId)
        {
            events.onSubscriptionTerminated(subscribeId);
        }

        public override void onSendOutOfDialogMessageFailure(nint messageId, string fromDisplayName, string from, string toDisplayName, string to, string reason, int code, string sipMessage)
        {
            events.onSendOutOfDialogMessageFailure(messageId, fromDisplayName, from, toDisplayName, to, reason, code, sipMessage);
        }

        public override void onRTPPacketCallback(nint sessionId, int mediaType, ValteRel.DIRECTION_MODE direction, nint RTPPacket, int packetSize)
        {
        }

        public override void onAudioRawCallback(nint sessionId, int callbackType, nint data, int dataLength, int samplingFreqHz)
        {
        }

        public override int onVideoRawCallback(nint sessionId, int callbackType, int width, int height, nint data, int dataLength)
        {
            return 0;
        }
    }
}
