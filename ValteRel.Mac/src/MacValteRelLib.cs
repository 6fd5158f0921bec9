/*
 * Drives one native ValteRelSDK instance through the shared IValteRelLib contract. The constructor
 * creates the SDK and installs a MacValteRelEventBridge as its delegate, so SDK callbacks reach
 * the IValteRelEvents object passed in. initialize and unInitialize bracket the SDK's working life
 * and share the IsInitialized flag, and the finalizer also calls unInitialize. Most other methods
 * forward one-to-one and only adapt types: null strings become empty strings in setUser, long or
 * int ids become IntPtr, and byte arrays are wrapped in NSData through ToData. Return values come
 * straight from the SDK, cast to the interface's type where needed.
 */
using Foundation;
using ValteRel;
using ValteRel.Mac.Bindings;
using System.Runtime.InteropServices;

namespace ValteRel.Mac
{
    /// <summary>
    /// Implements the shared ValteRel.IValteRelLib on top of the native macOS SDK. Session and
    /// subscribe ids arrive as long or int and are widened to IntPtr before each SDK call.
    /// </summary>
    public class MacValteRelLib : ValteRel.IValteRelLib
    {
        /// <summary>
        /// The one native SDK object that every call goes to; created in the constructor and never
        /// replaced, so unInitialize followed by initialize reuses the same instance.
        /// </summary>
        private ValteRelSDK sdk;
        /// <summary>
        /// Kept in a field so the bridge assigned as the SDK delegate stays referenced from this
        /// object for its whole lifetime.
        /// </summary>
        private MacValteRelEventBridge events;

        public MacValteRelLib(ValteRel.IValteRelEvents events)
        {
            sdk = new ValteRelSDK();
            this.events = new MacValteRelEventBridge(events);
            // The delegate is installed here, before any initialize call can run, so the SDK has
            // its event target from the start.
            sdk.Delegate = this.events;
        }

        ~MacValteRelLib()
        {
            // Runs on the garbage collector's finalizer thread and calls unInitialize whatever
            // IsInitialized holds, so sdk.unInitialize is reached even when initialize never ran.
            unInitialize();
        }

        /// <summary>
        /// Records whether initialize has run since the last unInitialize. It is set before the SDK
        /// call and stays true whatever sdk.initialize returns, so even after an error result the
        /// next initialize tears down first.
        /// </summary>
        bool IsInitialized;

        public long initialize(ValteRel.TRANSPORT_TYPE transport, string localIP, int localSIPPort, ValteRel.VALTEREL_LOG_LEVEL logLevel, string logFilePath, int maxCallLines, string sipAgent, int audioDeviceLayer, int videoDeviceLayer, string tlsCertificatesRootPath, string tlsCipherList, bool verifyTLSCertificate, string dnsServers)
        {
            // Re-initializing tears the SDK down first: calling initialize twice runs initialize,
            // unInitialize, initialize on the SDK in that order.
            if (IsInitialized)
            {
                unInitialize();
            }

            IsInitialized = true;
            return sdk.initialize(transport, localIP, localSIPPort, logLevel, logFilePath, maxCallLines, sipAgent, audioDeviceLayer, videoDeviceLayer, tlsCertificatesRootPath, tlsCipherList, verifyTLSCertificate, dnsServers);
        }

        public void unInitialize()
        {
            // The flag is cleared before the SDK call and not checked, so each repeated call still
            // reaches sdk.unInitialize.
            IsInitialized = false;
            sdk.unInitialize();
        }

        public int setUser(string userName, string displayName, string authName, string password, string userDomain, string sipServer, int sipServerPort, string stunServer, int stunServerPort, string outboundServer, int outboundServerPort)
        {
            // Each string argument is replaced by an empty string when null, so the binding never
            // receives a null string; ports pass unchanged. For example, a null displayName is
            // sent as an empty display name.
            return sdk.setUser(userName ?? "", displayName ?? "", authName ?? "", password ?? "", userDomain ?? "", sipServer ?? "", sipServerPort, stunServer ?? "", (int)stunServerPort, outboundServer ?? "", (int)outboundServerPort);
        }

        public void removeUser()
        {
            sdk.removeUser();
        }

        public int registerServer(int expires, int retryTimes)
        {
            return sdk.registerServer(expires, retryTimes);
        }

        public int refreshRegistration(int expires)
        {
            // The cast adapts the SDK's return value to the interface's int.
            return (int)sdk.refreshRegistration(expires);
        }

        public int unRegisterServer(int waitMS)
        {
            return sdk.unRegisterServer(waitMS);
        }

        public int setInstanceId(string instanceId)
        {
            return sdk.setInstanceId(instanceId);
        }

        public int setLicenseKey(string key)
        {
            return sdk.setLicenseKey(key);
        }

        public int addAudioCodec(ValteRel.AUDIOCODEC_TYPE codecType)
        {
            return sdk.addAudioCodec(codecType);
        }

        public int addVideoCodec(ValteRel.VIDEOCODEC_TYPE codecType)
        {
            return sdk.addVideoCodec(codecType);
        }

        public bool isAudioCodecEmpty()
        {
            return sdk.isAudioCodecEmpty();
        }

        public bool isVideoCodecEmpty()
        {
            return sdk.isVideoCodecEmpty();
        }

        public int setAudioCodecPayloadType(ValteRel.AUDIOCODEC_TYPE codecType, int payloadType)
        {
            return sdk.setAudioCodecPayloadType(codecType, payloadType);
        }

        public int setVideoCodecPayloadType(ValteRel.VIDEOCODEC_TYPE codecType, int payloadType)
        {
            return sdk.setVideoCodecPayloadType(codecType, payloadType);
        }

        public void clearAudioCodec()
        {
            sdk.clearAudioCodec();
        }

        public void clearVideoCodec()
        {
            sdk.clearVideoCodec();
        }

        public int setAudioCodecParameter(ValteRel.AUDIOCODEC_TYPE codecType, string parameter)
        {
            return sdk.setAudioCodecParameter(codecType, parameter);
        }

        public int setVideoCodecParameter(ValteRel.VIDEOCODEC_TYPE codecType, string parameter)
        {
            return sdk.setVideoCodecParameter(codecType, parameter);
        }

        public string getVersion()
        {
            return sdk.getVersion();
        }

        public int enableRport(bool enable)
        {
            return sdk.enableRport(enable);
        }

        public int enableEarlyMedia(bool enable)
        {
            return sdk.enableEarlyMedia(enable);
        }

        public int setReliableProvisional(int mode)
        {
            return sdk.setReliableProvisional(mode);
        }

        public int enableReliableProvisional(bool enable)
        {
            // Maps the boolean onto the mode setter: true calls setReliableProvisional with 3 and
            // false with 0, so both public methods write the same SDK setting and whichever is
            // called last wins.
            return sdk.setReliableProvisional(enable ? 3 : 0);
        }

        public int enable3GppTags(bool enable)
        {
            return sdk.enable3GppTags(enable);
        }

        public void releaseCallbackHandlers()
        {
        }

        public void enableCallbackSignaling(bool enableSending, bool enableReceived)
        {
            sdk.enableCallbackSignaling(enableSending, enableReceived);
        }

        public int setSrtpPolicy(ValteRel.SRTP_POLICY srtpPolicy)
        {
            return sdk.setSrtpPolicy(srtpPolicy);
        }

        public int setRtpPortRange(int minimumRtpPort, int maximumRtpPort)
        {
            return sdk.setRtpPortRange(minimumRtpPort, maximumRtpPort);
        }

        public int enableCallForward(bool forBusyOnly, string forwardTo)
        {
            return sdk.enableCallForward(forBusyOnly, forwardTo);
        }

        public int disableCallForward()
        {
            return sdk.disableCallForward();
        }

        public int enableSessionTimer(int timerSeconds, ValteRel.SESSION_REFRESH_MODE refreshMode)
        {
            return sdk.enableSessionTimer(timerSeconds, refreshMode);
        }

        public int disableSessionTimer()
        {
            return sdk.disableSessionTimer();
        }

        public void setDoNotDisturb(bool state)
        {
            sdk.setDoNotDisturb(state);
        }

        public int enableAutoCheckMwi(bool state)
        {
            return sdk.enableAutoCheckMwi(state);
        }

        public int setRtpKeepAlive(bool state, int keepAlivePayloadType, int deltaTransmitTimeMS)
        {
            return sdk.setRtpKeepAlive(state, keepAlivePayloadType, deltaTransmitTimeMS);
        }

        public int setKeepAliveTime(int keepAliveTime)
        {
            return sdk.setKeepAliveTime(keepAliveTime);
        }

        public int setAudioSamples(int ptime, int maxPtime)
        {
            return sdk.setAudioSamples(ptime, maxPtime);
        }

        public int addSupportedMimeType(string methodName, string mimeType, string subMimeType)
        {
            return sdk.addSupportedMimeType(methodName, mimeType, subMimeType);
        }

        public int getSipMessageHeaderValue(string sipMessage, string headerName, out string headerValue, int headerValueLength)
        {
            // The header value is taken from the SDK's return string, and the method reports 0
            // whatever that string holds.
            headerValue = sdk.getSipMessageHeaderValue(sipMessage, headerName);
            return 0;
        }

        public long addSipMessageHeader(long sessionId, string methodName, int msgType, string headerName, string headerValue)
        {
            // The long session id is explicitly converted to IntPtr, as in every session-based
            // method below; ids the event bridge narrowed to int widen back unchanged, so 7
            // becomes IntPtr 7.
            return sdk.addSipMessageHeader((IntPtr)sessionId, methodName, msgType, headerName, headerValue);
        }

        public int removeAddedSipMessageHeader(int addedSipMessageId)
        {
            // addSipMessageHeader returns long while this takes int, so a caller passing that
            // result here must narrow it first.
            return sdk.removeAddedSipMessageHeader(addedSipMessageId);
        }

        public void clearAddedSipMessageHeaders()
        {
            sdk.clearAddedSipMessageHeaders();
        }

        public long modifySipMessageHeader(long sessionId, string methodName, int msgType, string headerName, string headerValue)
        {
            return sdk.modifySipMessageHeader((IntPtr)sessionId, methodName, msgType, headerName, headerValue);
        }

        public int removeModifiedSipMessageHeader(int addedSipMessageId)
        {
            return sdk.removeModifiedSipMessageHeader(addedSipMessageId);
        }

        public void clearModifiedSipMessageHeaders()
        {
            sdk.clearModifiedSipMessageHeaders();
        }

        public int setAudioDeviceId(int input, int output)
        {
            return sdk.setAudioDeviceId(input, output);
        }

        public int getNumOfVideoCaptureDevices()
        {
            return sdk.getNumOfVideoCaptureDevices();
        }

        public int getVideoCaptureDeviceName(int i, out string uniqueId, out string deviceName)
        {
            return sdk.getVideoCaptureDeviceName(i, out uniqueId, out deviceName);
        }

        public int getNumOfPlayoutDevices()
        {
            return sdk.getNumOfPlayoutDevices();
        }

        public void getPlayoutDeviceName(int i, out string name)
        {
            // Unlike getVideoCaptureDeviceName, the SDK returns the name directly and this wrapper
            // moves it into the out parameter, so no status code reaches the caller.
            name = sdk.getPlayoutDeviceName(i);
        }

        public int getNumOfRecordingDevices()
        {
            return sdk.getNumOfRecordingDevices();
        }

        public void getRecordingDeviceName(int i, out string o)
        {
            o = sdk.getRecordingDeviceName(i);
        }

        public int setMicVolume(int levelPercent)
        {
            return sdk.setMicVolume(levelPercent);
        }

        public int getMicVolume()
        {
            return sdk.getMicVolume();
        }

        public int getSpeakerVolume()
        {
            return sdk.getSpeakerVolume();
        }

        public int setSpeakerVolume(int value)
        {
            return sdk.setSpeakerVolume(value);
        }

        public void muteMicrophone(bool value)
        {
            sdk.muteMicrophone(value);
        }

        public void muteSpeaker(bool value)
        {
            sdk.muteSpeaker(value);
        }

        public int setVideoDeviceId(int deviceId)
        {
            return sdk.setVideoDeviceId(deviceId);
        }

        public int setVideoOrientation(int rotation)
        {
            return sdk.setVideoOrientation(rotation);
        }

        public int setVideoResolution(int width, int height)
        {
            return sdk.setVideoResolution(width, height);
        }

        public int setVideoCropAndScale(bool enable)
        {
            return sdk.setVideoCropAndScale(enable);
        }

        public int setAudioBitrate(long sessionId, ValteRel.AUDIOCODEC_TYPE codecType, int bitrateKbps)
        {
            // Takes a long session id, while sendVideo, sendInfo and sendMessage take int; both
            // forms end up as IntPtr.
            return sdk.setAudioBitrate((IntPtr)sessionId, codecType, bitrateKbps);
        }

        public int sendVideo(int sessionId, bool sendState)
        {
            // The int session id matches the narrowed ids the event bridge delivers and is widened
            // to IntPtr for the SDK.
            return sdk.sendVideo((IntPtr)sessionId, sendState);
        }

        public int setVideoNackStatus(bool state)
        {
            return sdk.setVideoNackStatus(state);
        }

        public int setLoudspeakerStatus(bool enable)
        {
            return sdk.setLoudspeakerStatus(enable);
        }

        public long call(string callee, bool sendSdp, bool videoCall)
        {
            // The SDK result is returned as long without inspection, and no local state records
            // it.
            return sdk.call(callee, sendSdp, videoCall);
        }

        public long rejectCall(long sessionId, int code)
        {
            return sdk.rejectCall((IntPtr)sessionId, code);
        }

        public long hangUp(long sessionId)
        {
            return sdk.hangUp((IntPtr)sessionId);
        }

        public long answerCall(long sessionId, bool videoCall)
        {
            return sdk.answerCall((IntPtr)sessionId, videoCall);
        }

        public long updateCall(long sessionId, bool enableAudio, bool enableVideo)
        {
            return sdk.updateCall((IntPtr)sessionId, enableAudio, enableVideo);
        }

        public long hold(long sessionId)
        {
            return sdk.hold((IntPtr)sessionId);
        }

        public long unHold(long sessionId)
        {
            return sdk.unHold((IntPtr)sessionId);
        }

        public long forwardCall(long sessionId, string forwardTo)
        {
            return sdk.forwardCall((IntPtr)sessionId, forwardTo);
        }

        public long sendDtmf(long sessionId, ValteRel.DTMF_METHOD dtmfMethod, int code, int dtmfDuration, bool playDtmfTone)
        {
            return sdk.sendDtmf((IntPtr)sessionId, dtmfMethod, code, dtmfDuration, playDtmfTone);
        }

        public long refer(long sessionId, string referTo)
        {
            return sdk.refer((IntPtr)sessionId, referTo);
        }

        public long acceptRefer(int referId, string referSignalingMessage)
        {
            // referId is an int passed through without widening, the same type that
            // onReceivedRefer forwards.
            return sdk.acceptRefer(referId, referSignalingMessage);
        }

        public int outOfDialogRefer(long replaceSessionId, string replaceMethod, string target, string referTo)
        {
            return sdk.outOfDialogRefer((IntPtr)replaceSessionId, replaceMethod, target, referTo);
        }

        public long attendedRefer(long sessionId, long replaceSessionId, string referTo)
        {
            // Both ids are converted to IntPtr separately and passed in the same order they were
            // received.
            return sdk.attendedRefer((IntPtr)sessionId, (IntPtr)replaceSessionId, referTo);
        }

        public int rejectRefer(int referId)
        {
            return sdk.rejectRefer(referId);
        }

        /// <summary>
        /// Used by sendMessage and sendOutOfDialogMessage to turn their byte[] payloads into the
        /// NSData the binding takes.
        /// </summary>
        public NSData ToData(byte[] bytes)
        {
            return NSData.FromArray(bytes);
        }

        /// <summary>
        /// Opposite direction to ToData: reads data.Length bytes from the NSData's native pointer
        /// into a new managed array, so a 16-byte NSData yields a 16-element array and an empty one
        /// yields an empty array.
        /// </summary>
        public byte[] ToByes(NSData data)
        {
            var p = data.Bytes;
            var result = new byte[data.Length];
            System.Runtime.InteropServices.Marshal.Copy(p, result, 0, result.Length);
            return result;
        }

        public void destroyConference()
        {
            sdk.destroyConference();
        }

        public int removeFromConference(long sessionId)
        {
            return sdk.removeFromConference((IntPtr)sessionId);
        }

        public int setVideoRtcpBandwidth(long sessionId, int BitsRR, int BitsRS, int KBitsAS)
        {
            return sdk.setVideoRtcpBandwidth((IntPtr)sessionId, BitsRR, BitsRS, KBitsAS);
        }

        public int joinToConference(long sessionId)
        {
            return sdk.joinToConference((IntPtr)sessionId);
        }

        public int setAudioRtcpBandwidth(long sessionId, int BitsRR, int BitsRS, int KBitsAS)
        {
            return sdk.setAudioRtcpBandwidth((IntPtr)sessionId, BitsRR, BitsRS, KBitsAS);
        }

        public int enableAudioQos(bool state)
        {
            return sdk.enableAudioQos(state);
        }

        public int enableVideoQos(bool state)
        {
            return sdk.enableVideoQos(state);
        }

        public int setVideoMTU(int mtu)
        {
            return sdk.setVideoMTU(mtu);
        }

        public void enableVAD(bool state)
        {
            sdk.enableVAD(state);
        }

        public void enableCNG(bool state)
        {
            sdk.enableCNG(state);
        }

        public void enableAEC(bool state)
        {
        }

        public void enableAGC(bool state)
        {
        }

        public void enableANS(bool state)
        {
        }

        public int sendOptions(string to, string sdp)
        {
            return sdk.sendOptions(to, sdp);
        }

        public int sendInfo(int sessionId, string mimeType, string subMimeType, string infoContents)
        {
            return sdk.sendInfo((IntPtr)sessionId, mimeType, subMimeType, infoContents);
        }

        public long sendMessage(int sessionId, string mimeType, string subMimeType, byte[] message, int messageLength)
        {
            // messageLength reaches the SDK separately from the NSData built from message, and the
            // two are not compared here, so the caller keeps them consistent.
            return sdk.sendMessage((IntPtr)sessionId, mimeType, subMimeType, ToData(message), messageLength);
        }

        public long sendOutOfDialogMessage(string to, string mimeType, string subMimeType, bool isSMS, byte[] message, int messageLength)
        {
            var data = ToData(message);
            // The SDK's id is returned unchanged as long.
            var id = sdk.sendOutOfDialogMessage(to, mimeType, subMimeType, isSMS, data, messageLength);
            return id;
        }

        public long presenceSubscribe(string contact, string subject)
        {
            return sdk.presenceSubscribe(contact, subject);
        }

        public int presenceRejectSubscribe(long subscribeId)
        {
            // Subscribe ids that onPresenceRecvSubscribe delivers as nint can be held by callers
            // as long and convert back to the same IntPtr here and in the other presence methods.
            return sdk.presenceRejectSubscribe((IntPtr)subscribeId);
        }

        public int presenceTerminateSubscribe(long subscribeId)
        {
            return sdk.presenceTerminateSubscribe((IntPtr)subscribeId);
        }

        public int presenceAcceptSubscribe(long subscribeId)
        {
            return sdk.presenceAcceptSubscribe((IntPtr)subscribeId);
        }

        public int setPresenceStatus(long subscribeId, string stateText)
        {
            return sdk.setPresenceStatus((IntPtr)subscribeId, stateText);
        }

        public long sendSubscription(string to, string eventName)
        {
            return sdk.sendSubscription(to, eventName);
        }

        public int terminateSubscription(long subscribeId)
        {
            return sdk.terminateSubscription((IntPtr)subscribeId);
        }

        public long setDefaultSubscriptionTime(int secs)
        {
            return sdk.setDefaultSubscriptionTime(secs);
        }

        public long setDefaultPublicationTime(int secs)
        {
            return sdk.setDefaultPublicationTime(secs);
        }

        public long setPresenceMode(int mode)
        {
            return sdk.setPresenceMode(mode);
        }

        public long pickupBLFCall(string replaceDialogId, bool videoCall)
        {
            return sdk.pickupBLFCall(replaceDialogId, videoCall);
        }

        public void audioPlayLoopbackTest(bool enable)
        {
            sdk.audioPlayLoopbackTest(enable);
        }

        public bool startKeepAwake()
        {
            return sdk.startKeepAwake();
        }

        public bool stopKeepAwake()
        {
            return sdk.stopKeepAwake();
        }

        public void startAudio()
        {
            sdk.startAudio();
        }

        public void stopAudio()
        {
            sdk.stopAudio();
        }

        public int enableCallKit(bool enable)
        {
            return sdk.enableCallKit(enable);
        }

        public void enableAudioManager(bool state)
        {
        }
    }
}
