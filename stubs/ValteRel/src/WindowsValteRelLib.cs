// Stand-in for the native Windows SIP engine (the ValteRel SDK DLL): no SIP traffic. It registers an account with the
// registrar set in Registrar, plays the far end of calls (trying, ringing, answer) and lets a test ring a registered line.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ValteRel.Windows
{
    public class WindowsValteRelLib : IValteRelLib
    {
        // The engine's refusal (no such session, not registered, a licence key it cannot check).
        private const int Refused = -60001;

        // The registrar the engine reaches ("host:port") and the accounts it knows ("user@domain" -> password).
        public static string Registrar { get; set; }
        public static readonly ConcurrentDictionary<string, string> Accounts = new ConcurrentDictionary<string, string>();

        // The accounts registered now, with their engine.
        public static readonly ConcurrentDictionary<string, WindowsValteRelLib> Registered = new ConcurrentDictionary<string, WindowsValteRelLib>();

        private static readonly ConcurrentDictionary<long, (WindowsValteRelLib Engine, string Remote)> Sessions = new ConcurrentDictionary<long, (WindowsValteRelLib, string)>();
        private static long _lastId;

        private readonly IValteRelEvents _events;
        private string _user, _displayName, _authName, _password, _domain, _server;
        private int _port, _micVolume = 100, _speakerVolume = 100;

        public WindowsValteRelLib(IValteRelEvents events)
        {
            _events = events;
        }

        private string Account => _authName + "@" + _domain;

        private string Me => $"\"{_displayName}\" <sip:{_user ?? _authName}@{_domain}>";

        private static string Message(string startLine, string from, string to, long id) =>
            $"{startLine}\r\nFrom: {from};tag=a{id}\r\nTo: {to}\r\nCall-ID: {id}@stand-in\r\nCSeq: 1 INVITE\r\n\r\n";

        // The far end of an outgoing call answers it.
        public static void Answer(long sessionId)
        {
            var (engine, remote) = Sessions[sessionId];
            var ok = Message("SIP/2.0 200 OK", engine.Me, $"<{remote}>;tag=b{sessionId}", sessionId);
            engine._events.onInviteAnswered(sessionId, engine._displayName, "sip:" + engine.Account, "", remote, "PCMA", "", true, false, ok);
            engine._events.onInviteConnected(sessionId);
        }

        // A caller ("sip:..." address) rings a registered account; gives the new session.
        public static long Ring(string account, string caller, string callerName)
        {
            var engine = Registered[account];
            var id = Interlocked.Increment(ref _lastId);
            Sessions[id] = (engine, caller);
            var invite = Message($"INVITE sip:{account} SIP/2.0", $"\"{callerName}\" <{caller}>", engine.Me, id);
            engine._events.onInviteIncoming(id, callerName ?? "", caller, engine._displayName, "sip:" + account, "PCMA", "", true, false, invite);
            return id;
        }

        private long EndSession(long sessionId) => OfSession(sessionId) == 0 && Sessions.TryRemove(sessionId, out _) ? 0 : Refused;

        private long OfSession(long sessionId) => Sessions.TryGetValue(sessionId, out var s) && s.Engine == this ? 0 : Refused;

        public long initialize(TRANSPORT_TYPE transport, string localIP, int localSIPPort, VALTEREL_LOG_LEVEL logLevel, string logFilePath, int maxCallLines, string sipAgent, int audioDeviceLayer, int videoDeviceLayer, string tlsCertificatesRootPath, string tlsCipherList, bool verifyTLSCertificate, string dnsServers) => 0;

        public void unInitialize()
        {
            unRegisterServer(0);
            foreach (var id in Sessions.Where(w => w.Value.Engine == this).Select(s => s.Key).ToArray())
            {
                Sessions.TryRemove(id, out _);
            }
        }

        public int setUser(string userName, string displayName, string authName, string password, string userDomain, string sipServer, int sipServerPort, string stunServer, int stunServerPort, string outboundServer, int outboundServerPort)
        {
            _user = userName;
            _displayName = displayName;
            _authName = authName;
            _password = password;
            _domain = userDomain;
            _server = sipServer;
            _port = sipServerPort > 0 ? sipServerPort : 5060;
            return 0;
        }

        // Answers as the registrar would, a moment later: 200 for a known account, 403 for a wrong password, no answer elsewhere.
        public int registerServer(int expires, int retryTimes)
        {
            Task.Run(async () =>
            {
                await Task.Delay(100);
                if (_server + ":" + _port != Registrar)
                {
                    _events.onRegisterFailure("Request Timeout", 408, "");
                }
                else if (!Accounts.TryGetValue(Account, out var password) || password != _password)
                {
                    _events.onRegisterFailure("Forbidden", 403, "SIP/2.0 403 Forbidden\r\nServer: registrar stand-in\r\n\r\n");
                }
                else
                {
                    Registered[Account] = this;
                    _events.onRegisterSuccess("OK", 200, "SIP/2.0 200 OK\r\nServer: registrar stand-in\r\n\r\n");
                }
            });
            return 0;
        }

        public int unRegisterServer(int waitMS)
        {
            ((ICollection<KeyValuePair<string, WindowsValteRelLib>>)Registered).Remove(new KeyValuePair<string, WindowsValteRelLib>(Account, this));
            return 0;
        }

        public int setLicenseKey(string key) => Refused;

        public int addAudioCodec(AUDIOCODEC_TYPE codecType) => 0;

        public int addVideoCodec(VIDEOCODEC_TYPE codecType) => 0;

        public void clearAudioCodec()
        {
        }

        public void clearVideoCodec()
        {
        }

        public int enableRport(bool enable) => 0;

        public int enableEarlyMedia(bool enable) => 0;

        public int setReliableProvisional(int mode) => 0;

        public int enable3GppTags(bool enable) => 0;

        public void releaseCallbackHandlers()
        {
        }

        public void enableCallbackSignaling(bool enableSending, bool enableReceived)
        {
        }

        public int setSrtpPolicy(SRTP_POLICY srtpPolicy) => 0;

        public int setRtpPortRange(int minimumRtpPort, int maximumRtpPort) => 0;

        public long addSipMessageHeader(long sessionId, string methodName, int msgType, string headerName, string headerValue) => Interlocked.Increment(ref _lastId);

        // No sound cards: the engine lists no devices.
        public int setAudioDeviceId(int input, int output) => 0;

        public int getNumOfVideoCaptureDevices() => 0;

        public int getVideoCaptureDeviceName(int i, ref string deviceName, ref string uniqueName) => Refused;

        public int getNumOfPlayoutDevices() => 0;

        public void getPlayoutDeviceName(int i, ref string name)
        {
        }

        public int getNumOfRecordingDevices() => 0;

        public void getRecordingDeviceName(int i, ref string name)
        {
        }

        public int setMicVolume(int levelPercent)
        {
            _micVolume = levelPercent;
            return 0;
        }

        public int getMicVolume() => _micVolume;

        public int getSpeakerVolume() => _speakerVolume;

        public int setSpeakerVolume(int value)
        {
            _speakerVolume = value;
            return 0;
        }

        public void muteMicrophone(bool value)
        {
        }

        public void muteSpeaker(bool value)
        {
        }

        public int setVideoDeviceId(int deviceId) => 0;

        public int setVideoResolution(int width, int height) => 0;

        // The far end is reached (trying) and rings a moment later; Answer lets it pick up.
        public long call(string callee, bool sendSdp, bool videoCall)
        {
            if (!Registered.Values.Contains(this))
            {
                return Refused;
            }
            var id = Interlocked.Increment(ref _lastId);
            var remote = "sip:" + (callee.Contains("@") ? callee.Replace("sip:", "") : callee + "@" + _domain);
            Sessions[id] = (this, remote);
            Task.Run(async () =>
            {
                await Task.Delay(100);
                _events.onInviteTrying(id);
                await Task.Delay(100);
                _events.onInviteRinging(id, "Ringing", 180, Message("SIP/2.0 180 Ringing", Me, $"<{remote}>;tag=b{id}", id));
            });
            return id;
        }

        public long rejectCall(long sessionId, int code) => EndSession(sessionId);

        public long hangUp(long sessionId) => EndSession(sessionId);

        public long answerCall(long sessionId, bool videoCall)
        {
            var result = OfSession(sessionId);
            if (result == 0)
            {
                Task.Run(() => _events.onInviteConnected(sessionId));
            }
            return result;
        }

        public long hold(long sessionId) => OfSession(sessionId);

        public long unHold(long sessionId) => OfSession(sessionId);

        public long forwardCall(long sessionId, string forwardTo) => EndSession(sessionId);

        public long sendDtmf(long sessionId, DTMF_METHOD dtmfMethod, int code, int dtmfDuration, bool playDtmfTone) => OfSession(sessionId);

        public long refer(long sessionId, string referTo) => EndSession(sessionId);

        public long attendedRefer(long sessionId, long replaceSessionId, string referTo) => EndSession(sessionId);

        public void enableAEC(bool state)
        {
        }

        public void enableAGC(bool state)
        {
        }

        public void enableANS(bool state)
        {
        }

        public int sendOptions(string to, string sdp) => 0;

        public long sendSubscription(string to, string eventName) => Interlocked.Increment(ref _lastId);
    }
}
