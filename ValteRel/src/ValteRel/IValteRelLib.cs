namespace ValteRel
{
    // One SIP engine instance (the SIP device's client drives it).
    public interface IValteRelLib
    {
        long initialize(TRANSPORT_TYPE transport, string localIP, int localSIPPort, VALTEREL_LOG_LEVEL logLevel, string logFilePath, int maxCallLines, string sipAgent, int audioDeviceLayer, int videoDeviceLayer, string tlsCertificatesRootPath, string tlsCipherList, bool verifyTLSCertificate, string dnsServers);
        void unInitialize();
        int setUser(string userName, string displayName, string authName, string password, string userDomain, string sipServer, int sipServerPort, string stunServer, int stunServerPort, string outboundServer, int outboundServerPort);
        int registerServer(int expires, int retryTimes);
        int unRegisterServer(int waitMS);
        int setLicenseKey(string key);
        int addAudioCodec(AUDIOCODEC_TYPE codecType);
        int addVideoCodec(VIDEOCODEC_TYPE codecType);
        void clearAudioCodec();
        void clearVideoCodec();
        int enableRport(bool enable);
        int enableEarlyMedia(bool enable);
        int setReliableProvisional(int mode);
        int enable3GppTags(bool enable);
        void releaseCallbackHandlers();
        void enableCallbackSignaling(bool enableSending, bool enableReceived);
        int setSrtpPolicy(SRTP_POLICY srtpPolicy);
        int setRtpPortRange(int minimumRtpPort, int maximumRtpPort);
        long addSipMessageHeader(long sessionId, string methodName, int msgType, string headerName, string headerValue);
        int setAudioDeviceId(int input, int output);
        int getNumOfVideoCaptureDevices();
        int getVideoCaptureDeviceName(int i, ref string deviceName, ref string uniqueName);
        int getNumOfPlayoutDevices();
        void getPlayoutDeviceName(int i, ref string name);
        int getNumOfRecordingDevices();
        void getRecordingDeviceName(int i, ref string name);
        int setMicVolume(int levelPercent);
        int getMicVolume();
        int getSpeakerVolume();
        int setSpeakerVolume(int value);
        void muteMicrophone(bool value);
        void muteSpeaker(bool value);
        int setVideoDeviceId(int deviceId);
        int setVideoResolution(int width, int height);
        long call(string callee, bool sendSdp, bool videoCall);
        long rejectCall(long sessionId, int code);
        long hangUp(long sessionId);
        long answerCall(long sessionId, bool videoCall);
        long hold(long sessionId);
        long unHold(long sessionId);
        long forwardCall(long sessionId, string forwardTo);
        long sendDtmf(long sessionId, DTMF_METHOD dtmfMethod, int code, int dtmfDuration, bool playDtmfTone);
        long refer(long sessionId, string referTo);
        long attendedRefer(long sessionId, long replaceSessionId, string referTo);
        void enableAEC(bool state);
        void enableAGC(bool state);
        void enableANS(bool state);
        int sendOptions(string to, string sdp);
        long sendSubscription(string to, string eventName);
    }
}
