/*
 * Wraps a ValteRel SIP library instance so the rest of the program can register with a server,
 * place and manage calls, choose audio and video devices and receive call and registration
 * notifications as .NET events. Load creates the library with this object as its callback sink,
 * initializes it on a randomly picked local port, applies user, RTP, SRTP and license settings,
 * registers and sets up PCMA audio, and sets IsLoaded only at the end. The call, device, volume
 * and DTMF methods all use the shared _sip field, so they need a prior Load and fail once Unload
 * clears it. The library's on… callbacks are turned into the public events; register success and
 * received signaling also stamp LastPacketTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ValteRel;
using IXRIRIX.Common.Misc;
using Device.NewSip.Client.Exceptions;
using System.Net;
using System.Threading;
using IXRIRIX.Common.Extensions;

namespace Device.NewSip.Client
{
    /// <summary>
    /// Acts as both the facade over the SIP library and, through IValteRelEvents, the receiver of
    /// that library's callbacks, so a single instance owns one library instance at a time.
    /// </summary>
    public class SipClient : IValteRelEvents
    {
        /// <summary>
        /// Maps each DTMF key character to the event number passed to sendDtmf: digits 0–9 map to
        /// themselves, '*' to 10, '#' to 11 and uppercase 'A'–'D' to 12–15. Lowercase letters and
        /// any other character are absent, so SendDtmf throws KeyNotFoundException for them.
        /// </summary>
        private static readonly Dictionary<char, int> DtmfCodes;
        /// <summary>
        /// Passed as the length argument of every sendDtmf call in SendDtmf, which then pauses 240
        /// ms so each tone has time to finish before the next.
        /// </summary>
        private const int DtmfLength = 200;
        /// <summary>
        /// Passed to initialize as the line count, setting the limit the library is created with.
        /// </summary>
        private const int MaxLines = 5;
        private const int NameLength = 512;

        private readonly string _licenseKey;

        /// <summary>
        /// Set by Load and reset to null by Unload; every method except the Index…/Load/CheckLoaded
        /// members dereferences it without a check, so calling them while not loaded throws
        /// NullReferenceException.
        /// </summary>
        private IValteRelLib _sip;

        static SipClient()
        {
            DtmfCodes = new Dictionary<char, int>
            {
                {'0', 0},
                {'1', 1},
                {'2', 2},
                {'3', 3},
                {'4', 4},
                {'5', 5},
                {'6', 6},
                {'7', 7},
                {'8', 8},
                {'9', 9},
                {'*', 10},
                {'#', 11},
                {'A', 12},
                {'B', 13},
                {'C', 14},
                {'D', 15}
            };
        }


        /// <summary>
        /// Default of 10000; this class only stores the value, so its meaning is set by whoever
        /// reads it.
        /// </summary>
        public int ExperimentalKeepAliveInterval { get; set; } = 10000;

        /// <summary>
        /// Holds DateTime.MinValue until the first register success or received signaling callback,
        /// then the UTC time of the latest one.
        /// </summary>
        public DateTime LastPacketTime { get; private set; } = DateTime.MinValue;

        public SipClient(string licenseKey)
        {
            _licenseKey = licenseKey;
        }

        #region SIP Event Handlers

        public event EventHandler<EventArgs.RegisterEventArgs> RegisterSuccess;
        public event EventHandler<EventArgs.RegisterEventArgs> RegisterFailure;
        public event EventHandler<EventArgs.InviteEventArgs> InviteIncoming;
        public event EventHandler<EventArgs.InviteTryingEventArgs> InviteTrying;
        public event EventHandler<EventArgs.InviteEventArgs> InviteSessionProgress;
        public event EventHandler<EventArgs.InviteRingingEventArgs> InviteRinging;
        public event EventHandler<EventArgs.InviteEventArgs> InviteAnswered;
        public event EventHandler<EventArgs.InviteFailureEventArgs> InviteFailure;
        public event EventHandler<EventArgs.InviteConnectedEventArgs> InviteConnected;
        public event EventHandler<EventArgs.InviteEventArgs> InviteUpdated;
        public event EventHandler<EventArgs.InviteBeginningForwardEventArgs> InviteBeginningForward;
        public event EventHandler<EventArgs.InviteClosedEventArgs> InviteClosed;
        public event EventHandler<EventArgs.SignalingEventArgs> ReceivedSignaling;
        public event EventHandler<EventArgs.SignalingEventArgs> SendingSignaling;
        public event EventHandler<EventArgs.ReferReceivedEventArgs> ReferReceived;
        public event EventHandler<EventArgs.ReferRejectedEventArgs> ReferRejected;
        public event EventHandler<EventArgs.SessionEventArgs> ReferAccepted;
        public event EventHandler<EventArgs.SessionEventArgs> TransferTrying;
        public event EventHandler<EventArgs.SessionEventArgs> TransferRinging;
        #endregion

        public bool IsLoaded { get; private set; }

        /// <summary>
        /// Gives callers an explicit guard, since the methods of this class do not call it
        /// themselves before using _sip.
        /// </summary>
        public void CheckLoadedOrThrow()
        {
            if (!IsLoaded)
            {
                throw new InvalidOperationException("Sip is not loaded");
            }
        }

        /// <summary>
        /// Matches against the second tuple item, the unique name, ignoring case. The index counts
        /// only the devices EnumerateCameraDevices actually yielded, so if a device name lookup
        /// fails the returned index can be lower than the library's own device index. A null or
        /// empty name returns -1 without touching the library.
        /// </summary>
        public int IndexOfCameraDevice(string device)
        {
            if (string.IsNullOrEmpty(device))
            {
                return -1;
            }
            var i = 0;
            foreach (var dev in EnumerateCameraDevices())
            {
                if (dev.Item2.Equals(device, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
                i++;
            }
            return -1;
        }

        /// <summary>
        /// Compares names case-insensitively and returns the position within
        /// EnumeratePlayoutDevices, which yields one entry per library index, so the result lines
        /// up with the index setAudioDeviceId expects.
        /// </summary>
        public int IndexOfPlayoutDevice(string device)
        {
            if (string.IsNullOrEmpty(device))
            {
                return -1;
            }
            var i = 0;
            foreach (var dev in EnumeratePlayoutDevices())
            {
                if (dev.Equals(device, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
                i++;
            }
            return -1;
        }

        /// <summary>
        /// Same lookup as IndexOfPlayoutDevice but over recording devices; for example, with
        /// devices "Mic A" and "Headset", passing "headset" returns 1.
        /// </summary>
        public int IndexOfRecordingDevice(string device)
        {
            if (string.IsNullOrEmpty(device))
            {
                return -1;
            }
            var i = 0;
            foreach (var dev in EnumerateRecordingDevices())
            {
                if (dev.Equals(device, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
                i++;
            }
            return -1;
        }

        
        /// <summary>
        /// Lazy iterator: the library count is re-read on every loop pass and nothing runs until
        /// the sequence is enumerated. Devices whose name lookup does not return 0 are skipped, so
        /// positions in this sequence can differ from library indexes. Each tuple is (display name,
        /// unique name).
        /// </summary>
        public IEnumerable<Tuple<string, string>> EnumerateCameraDevices()
        {
            for (var i = 0; i < _sip.getNumOfVideoCaptureDevices(); i++)
            {
                var deviceName = string.Empty;
                var uniqueName = string.Empty;
                if (_sip.getVideoCaptureDeviceName(i, ref deviceName, ref uniqueName) == 0)
                {
                    yield return new Tuple<string, string>(deviceName.ToString(), uniqueName.ToString());
                }
            }
        }
        /// <summary>
        /// Yields one name per library index, including when the name lookup fails, so a position
        /// here equals the library device index.
        /// </summary>
        public IEnumerable<string> EnumeratePlayoutDevices()
        {
            for (var i = 0; i < _sip.getNumOfPlayoutDevices(); i++)
            {
                var msg = string.Empty;
                _sip.getPlayoutDeviceName(i, ref msg);
                // Takes the bytes of the name in the system default encoding and decodes them as
                // UTF-8.
                yield return Encoding.UTF8.GetString(Encoding.Default.GetBytes(msg));
            }
        }

        /// <summary>
        /// Sends a "dialog" event subscription to sip:{id}; a result in the library error range
        /// becomes a SipException.
        /// </summary>
        public void Subscribe(string id)
        {
            CheckResOrThrow(_sip.sendSubscription($"sip:{id}", "dialog"));
        }
        /// <summary>
        /// Built the same way as EnumeratePlayoutDevices, one entry per index with the same
        /// default-to-UTF-8 re-decoding, so positions match what setAudioDeviceId expects for
        /// recording.
        /// </summary>
        public IEnumerable<string> EnumerateRecordingDevices()
        {
            for (var i = 0; i < _sip.getNumOfRecordingDevices(); i++)
            {
                var msg = string.Empty;
                _sip.getRecordingDeviceName(i, ref msg);
                yield return Encoding.UTF8.GetString(Encoding.Default.GetBytes(msg));
            }
        }
        
        /// <summary>
        /// Tears down in the reverse order of Load: unregister, uninitialize, then release the
        /// library callbacks. The finally block clears IsLoaded and _sip even if one of those calls
        /// throws, so the client ends in the not-loaded state either way and Load must be called
        /// again before other use.
        /// </summary>
        public void Unload()
        {
            try
            {
                _sip.unRegisterServer(0);
                _sip.unInitialize();
                _sip.releaseCallbackHandlers();
            }
            finally
            {
                IsLoaded = false;
                _sip = null;
            }
        }

        /// <summary>
        /// A negative captureDevice keeps the library's current device. The video codec list is
        /// always cleared first, so passing null leaves no video codecs configured. Because
        /// SetupAudio also clears video codecs, calling it after this removes them.
        /// </summary>
        public void SetupVideo(int captureDevice, int w, int h, VIDEOCODEC_TYPE[] codecs = null)
        {
            if (captureDevice >= 0)
            {
                _sip.setVideoDeviceId(captureDevice);
            }
            _sip.setVideoResolution(w, h);
            _sip.clearVideoCodec();
            if (codecs == null)
            {
                return;
            }
            foreach (var codec in codecs)
            {
                _sip.addVideoCodec(codec);
            }
        }

        /// <summary>
        /// Replaces the audio codec list with the given codecs, in order, and always appends the
        /// DTMF codec at the end so SendDtmf keeps working. Null or empty codecs leaves DTMF as the
        /// only audio codec. The final clearVideoCodec call means any earlier SetupVideo codecs are
        /// removed.
        /// </summary>
        public void SetupAudio(int playDevice, int recDevice, AUDIOCODEC_TYPE[] codecs = null, bool noiseCancel = false, bool echoCancel = false, bool autoGain = false)
        {
            _sip.setAudioDeviceId(recDevice, playDevice);
            _sip.clearAudioCodec();
            if (codecs != null && codecs.Any())
            {
                foreach (var codec in codecs)
                {
                    _sip.addAudioCodec(codec);
                }
            }
            _sip.addAudioCodec(AUDIOCODEC_TYPE.AUDIOCODEC_DTMF);   // dtmf
            _sip.enableANS(noiseCancel);
            _sip.enableAEC(echoCancel);
            _sip.enableAGC(autoGain);
            _sip.clearVideoCodec();
        }

        public void Load(SipClientLoadInfo info)
        {
            // Passing this makes the instance the target of every on… callback below.
            _sip = ValteRelLibFactory.Default.CreateValteRelLib(this);

            // Local SIP port from GetFreePort, a value between 5000 and 8999 when the random value
            // stays within its 1000–4999 range.
            var port = GetFreePort();
            var rt = _sip.initialize(
                info.TransportType,
                info.SourceIp,
                port,
                VALTEREL_LOG_LEVEL.VALTEREL_LOG_NONE,
                string.Empty,
                MaxLines,
                info.AgentString,
                0, // call track: disabled
                0,
                string.Empty, //filepath
                string.Empty, //filepath
                false, // log auto flush: disabled
                string.Empty); // patch: unused

            // When the first initialize returns -60081 it is called once more with the same
            // settings, changing only the call track argument from 0 to 1; the result of that
            // second attempt is what gets checked.
            if (rt == -60081L)
            {
                rt = _sip.initialize(
                    info.TransportType,
                    info.SourceIp,
                    port,
                    VALTEREL_LOG_LEVEL.VALTEREL_LOG_NONE,
                    string.Empty,
                    MaxLines,
                    info.AgentString,
                    1, // call track: enabled
                    0,
                    string.Empty,
                    string.Empty,
                    false, // log auto flush: disabled
                    string.Empty); // patch: unused
            }
            // On failure only the library callbacks are released, since initialization did not
            // succeed and there is nothing to uninitialize; CheckResult then throws SipException.
            CheckResult(_sip, rt, exception: true, unitialize: false, unregisterServer: false, releaseCallbackHandlers: true);
            //Set the SIP Proxy Server, and user's extension and password.
            rt = _sip.setUser(
                info.Ext,
                info.DisplayName,
                info.Username,
                info.Password,
                info.Domain,
                info.Proxy,
                info.ProxyPort,
                info.StunServer,
                info.StunServerPort,
                string.Empty,
                0);
            // From here on initialization has succeeded, so a failed step uninitializes the
            // library and releases callbacks before throwing.
            CheckResult(_sip, rt, exception: true, unitialize: true, releaseCallbackHandlers: true);
            // The RTP range is applied only when both ends are positive; otherwise the library
            // keeps its own range.
            if (info.RtpPortStart > 0 && info.RtpPortEnd > 0)
            {
                rt = _sip.setRtpPortRange(info.RtpPortStart, info.RtpPortEnd);
                CheckResult(_sip, rt, exception: true, unitialize: true, releaseCallbackHandlers: true);
            }
            // RtpSecure forces SRTP; otherwise SRTP is turned off.
            var rtpPolicy = info.RtpSecure ? SRTP_POLICY.SRTP_POLICY_FORCE : SRTP_POLICY.SRTP_POLICY_NONE;
            _sip.setSrtpPolicy(rtpPolicy);
            // No license key means the license step is skipped entirely.
            if (!_licenseKey.IsNullOrEmpty())
            {
                rt = _sip.setLicenseKey(_licenseKey);
                // A -60087 result from setLicenseKey is treated as success, so Load continues.
                if (rt == -60087L)
                {
                    rt = 0;
                }
                CheckResult(_sip, rt, exception: true, unitialize: true, releaseCallbackHandlers: true);
            }
            // EnablePrack maps to 2; otherwise 0 is passed.
            _sip.setReliableProvisional(info.EnablePrack ? 2 : 0);
            _sip.enableRport(info.EnableRport);
            // Needed for onReceivedSignaling and onSendingSignaling to fire, which raise the
            // signaling events and update LastPacketTime.
            _sip.enableCallbackSignaling(true, true);
            _sip.enableEarlyMedia(info.EnableEarlyMedia);
            _sip.enable3GppTags(info.Enable3GppTags);
            // Adds an Accept: application/dialog-info+xml header to every outgoing SUBSCRIBE,
            // matching the "dialog" subscriptions sent here and in Subscribe.
            _sip.addSipMessageHeader(-1, "SUBSCRIBE", 1, "Accept", @"application/dialog-info+xml");
            // Registration failure uninitializes and releases callbacks but does not call
            // unRegisterServer, because CheckResult is only asked to do so when unregisterServer
            // is true.
            rt = _sip.registerServer(info.RegisterTimer, 0);
            CheckResult(_sip, rt, exception: true, unitialize: true, releaseCallbackHandlers: true);
            // Uses device 0 for playout and recording with PCMA plus the DTMF codec that
            // SetupAudio always adds; this also clears any video codecs.
            SetupAudio(0, 0, new[] { AUDIOCODEC_TYPE.AUDIOCODEC_PCMA }); // sets audio to use PCMA codec
            if (info.BlfUser?.Length > 0)
            {
                rt = _sip.sendSubscription($"sip:{info.BlfUser}", @"dialog");
            }

            // These properties and IsLoaded are set last, so an exception in any earlier step
            // leaves IsLoaded false.
            SourceIp = info.SourceIp;
            Me = $"sip:{info.Username}@{info.Domain}";
            IsLoaded = true;

        }

        /// <summary>
        /// Sends an OPTIONS request to the client's own address, Me, which is only set by a
        /// completed Load.
        /// </summary>
        public void SendKeepAlive()
        {
            _sip.sendOptions(Me, string.Empty);
        }

        public string Me { get; private set; }
        public string SourceIp { get; private set; }


        /// <summary>
        /// Records the UTC time before raising RegisterSuccess so handlers already see the updated
        /// LastPacketTime.
        /// </summary>
        public void onRegisterSuccess(string statusText, int statusCode, string sipMessage)
        {
            LastPacketTime = DateTime.UtcNow;
            RegisterSuccess?.Invoke(this, new EventArgs.RegisterEventArgs(statusText, statusCode, sipMessage));
        }

        /// <summary>
        /// Unlike success, a failure does not touch LastPacketTime.
        /// </summary>
        public void onRegisterFailure(string statusText, int statusCode, string sipMessage)
        {
            RegisterFailure?.Invoke(this, new EventArgs.RegisterEventArgs(statusText, statusCode, sipMessage));
        }

        /// <summary>
        /// Passes every incoming-call detail into InviteEventArgs; handlers use SessionId with
        /// Answer, Reject or Deflect.
        /// </summary>
        public void onInviteIncoming(long sessionId, string callerDisplayName, string caller, string calleeDisplayName, string callee, string audioCodecNames, string videoCodecNames, bool existsAudio, bool existsVideo, string sipMessage)
        {
            InviteIncoming?.Invoke(this, new EventArgs.InviteEventArgs
            {
                SessionId = sessionId,
                CallerDisplayName = callerDisplayName,
                Caller = caller,
                CalleeDisplayName = calleeDisplayName,
                Callee = callee,
                AudioCodecNames = audioCodecNames,
                VideoCodecNames = videoCodecNames,
                ExistsAudio = existsAudio,
                ExistsVideo = existsVideo,
                SipMessage = sipMessage,
            });
        }

        public void onInviteTrying(long sessionId)
        {
            InviteTrying?.Invoke(this, new EventArgs.InviteTryingEventArgs
            {
                SessionId = sessionId
            });
        }

        /// <summary>
        /// Reuses InviteEventArgs but fills only the session, codec, media-presence and message
        /// fields; caller and callee fields stay unset.
        /// </summary>
        public void onInviteSessionProgress(long sessionId, string audioCodecNames, string videoCodecNames, bool existsEarlyMedia, bool existsAudio, bool existsVideo, string sipMessage)
        {
            InviteSessionProgress?.Invoke(this, new EventArgs.InviteEventArgs
            {
                SessionId = sessionId,
                AudioCodecNames = audioCodecNames,
                VideoCodecNames = videoCodecNames,
                ExistsEarlyMedia = existsEarlyMedia,
                ExistsAudio = existsAudio,
                ExistsVideo = existsVideo,
                SipMessage = sipMessage
            });
        }

        public void onInviteRinging(long sessionId, string statusText, int statusCode, string sipMessage)
        {
            InviteRinging?.Invoke(this, new EventArgs.InviteRingingEventArgs
            {
                SessionId = sessionId,
                StatusText = statusText,
                StatusCode = statusCode,
                SipMessage = sipMessage
            });
        }

        public void onInviteAnswered(long sessionId, string callerDisplayName, string caller, string calleeDisplayName, string callee, string audioCodecNames, string videoCodecNames, bool existsAudio, bool existsVideo, string sipMessage)
        {
            InviteAnswered?.Invoke(this, new EventArgs.InviteEventArgs
            {
                SessionId = sessionId,
                CallerDisplayName = callerDisplayName,
                Caller = caller,
                CalleeDisplayName = calleeDisplayName,
                Callee = callee,
                AudioCodecNames = audioCodecNames,
                VideoCodecNames = videoCodecNames,
                ExistsAudio = existsAudio,
                ExistsVideo = existsVideo,
                SipMessage = sipMessage,
            });
        }

        /// <summary>
        /// Only session id, reason, status code and message reach the event; the caller and callee
        /// arguments are dropped.
        /// </summary>
        public void onInviteFailure(long sessionId, string callerDisplayName, string caller, string calleeDisplayName, string callee, string reason, int code, string sipMessage)
        {
            InviteFailure?.Invoke(this, new EventArgs.InviteFailureEventArgs
            {
                SessionId = sessionId,
                Reason = reason,
                StatusCode = code,
                SipMessage = sipMessage
            });
        }

        /// <summary>
        /// Screen codec names and the screen-present flag are dropped; the rest is carried in the
        /// same InviteEventArgs type used for incoming and answered calls.
        /// </summary>
        public void onInviteUpdated(long sessionId, string audioCodecNames, string videoCodecNames, string screenCodecNames, bool existsAudio, bool existsVideo, bool existsScreen, string sipMessage)
        {
            InviteUpdated?.Invoke(this, new EventArgs.InviteEventArgs
            {
                SessionId = sessionId,
                AudioCodecNames = audioCodecNames,
                VideoCodecNames = videoCodecNames,
                ExistsAudio = existsAudio,
                ExistsVideo = existsVideo,
                SipMessage = sipMessage,
            });
        }

        public void onInviteConnected(long sessionId)
        {
            InviteConnected?.Invoke(this, new EventArgs.InviteConnectedEventArgs
            {
                SessionId = sessionId,
            });
        }

        /// <summary>
        /// Has no session id, so handlers get only the forward target.
        /// </summary>
        public void onInviteBeginingForward(string forwardTo)
        {
            InviteBeginningForward?.Invoke(this, new EventArgs.InviteBeginningForwardEventArgs
            {
                ForwardTo = forwardTo
            });
        }

        /// <summary>
        /// The SIP message argument is not passed on; handlers get only the session id.
        /// </summary>
        public void onInviteClosed(long sessionId, string sipMessage)
        {
            InviteClosed?.Invoke(this, new EventArgs.InviteClosedEventArgs
            {
                SessionId = sessionId,
            });
        }

        /// <summary>
        /// Dialog state updates for subscriptions sent by Load or Subscribe are received here but
        /// raise no event.
        /// </summary>
        public void onDialogStateUpdated(string BLFMonitoredUri, string BLFDialogState, string BLFDialogId, string BLFDialogDirection)
        {
        }

        /// <summary>
        /// Carries referId so a handler can identify which REFER on the session it is dealing with.
        /// </summary>
        public void onReceivedRefer(long sessionId, long referId, string to, string referFrom, string referSipMessage)
        {
            ReferReceived?.Invoke(this, new EventArgs.ReferReceivedEventArgs
            {
                SessionId = sessionId,
                ReferId = referId,
                To = to,
                From = referFrom,
                SipMessage = referSipMessage
            });
        }

        public void onReferAccepted(long sessionId)
        {
            ReferAccepted?.Invoke(this, new EventArgs.SessionEventArgs
            {
                SessionId = sessionId,
            });
        }

        public void onReferRejected(long sessionId, string reason, int code)
        {
            ReferRejected?.Invoke(this, new EventArgs.ReferRejectedEventArgs
            {
                SessionId = sessionId,
                Reason = reason,
                Code = code,
            });
        }

        public void onTransferTrying(long sessionId)
        {
            TransferTrying?.Invoke(this, new EventArgs.SessionEventArgs
            {
                SessionId = sessionId,
            });
        }
        public void onTransferRinging(long sessionId)
        {
            TransferRinging?.Invoke(this, new EventArgs.SessionEventArgs
            {
                SessionId = sessionId,
            });
        }

        /// <summary>
        /// Incoming signaling refreshes LastPacketTime before ReceivedSignaling is raised; outgoing
        /// signaling below does not.
        /// </summary>
        public void onReceivedSignaling(long sessionId, string signaling)
        {
            LastPacketTime = DateTime.UtcNow;
            ReceivedSignaling?.Invoke(this, new EventArgs.SignalingEventArgs
            {
                SessionId = sessionId,
                Signaling = signaling,
            });
        }

        public void onSendingSignaling(long sessionId, string signaling)
        {
            SendingSignaling?.Invoke(this, new EventArgs.SignalingEventArgs
            {
                SessionId = sessionId,
                Signaling = signaling,
            });
        }

        /// <summary>
        /// The callbacks from here to OnAudioDeviceChanged are required by IValteRelEvents and are
        /// ignored by this client.
        /// </summary>
        public void onWaitingVoiceMessage(string messageAccount, int urgentNewMessageCount, int urgentOldMessageCount, int newMessageCount, int oldMessageCount)
        {
        }

        public void onWaitingFaxMessage(string messageAccount, int urgentNewMessageCount, int urgentOldMessageCount, int newMessageCount, int oldMessageCount)
        {
        }

        public void onRecvOptions(string optionsMessage)
        {
        }

        public void onRecvInfo(string infoMessage)
        {
        }

        public void onPresenceRecvSubscribe(long subscribeId, string fromDisplayName, string @from, string subject)
        {
        }

        public void onPresenceOnline(string fromDisplayName, string @from, string stateText)
        {
        }

        public void onPresenceOffline(string fromDisplayName, string @from)
        {
        }

        public void onRecvMessage(long sessionId, string mimeType, string subMimeType, byte[] messageData, int messageDataLength)
        {
        }

        public void onRecvOutOfDialogMessage(string fromDisplayName, string @from, string toDisplayName, string to, string mimeType, string subMimeType, byte[] messageData, int messageDataLength, string sipMessage)
        {
        }

        public void onSendOutOfDialogMessageSuccess(long messageId, string fromDisplayName, string @from, string toDisplayName, string to, string sipMessage)
        {
        }

        public void onSendOutOfDialogMessageFailure(long messageId, string fromDisplayName, string @from, string toDisplayName, string to, string reason, int code, string sipMessage)
        {
        }

        public void onSubscriptionFailure(long subscribeId, int statusCode)
        {
        }

        public void onSubscriptionTerminated(long subscribeId)
        {
        }

        public void onPlayAudioFileFinished(int sessionId, string fileName)
        {
        }

        public void onPlayVideoFileFinished(int sessionId)
        {
        }

        public void onRTPPacketCallback(int sessionId, int mediaType, DIRECTION_MODE direction, byte[] RTPPacket, int packetSize)
        {
        }

        public void onAudioRawCallback(int sessionId, int callbackType, byte[] data, int dataLength, int samplingFreqHz)
        {
        }

        /// <summary>
        /// Returns 0 for every raw video frame and does nothing else with the data.
        /// </summary>
        public int onVideoRawCallback(int sessionId, int callbackType, int width, int height, byte[] data, int dataLength)
        {
            return 0;
        }

        public void OnAudioDeviceChanged(AUDIO_DEVICE currentAudioDevice, System.Collections.ICollection availableAudioDevices)
        {
        }

        /// <summary>
        /// This empty method is the callback interface's member and is separate from
        /// _sip.releaseCallbackHandlers, which Unload and CheckResult call on the library.
        /// </summary>
        public void releaseCallbackHandlers()
        {
        }

        /// <summary>
        /// Returns true when rt equals checkValue (default 0). Otherwise it runs the requested
        /// cleanup in a fixed order, unregister, uninitialize, release callbacks, then throws
        /// SipException with rt cast to ERROR_CODES if exception is set, or returns false. For
        /// example, in Load a non-zero setUser result calls unInitialize and
        /// releaseCallbackHandlers and then throws.
        /// </summary>
        private static bool CheckResult(IValteRelLib obj, long rt, int checkValue = 0, bool unitialize = false, bool unregisterServer = false, bool releaseCallbackHandlers = false, bool exception = false)
        {
            if (rt == checkValue)
            {
                return true;
            }
            if (unregisterServer)
            {
                obj.unRegisterServer(0);
            }
            if (unitialize)
            {
                obj.unInitialize();
            }
            if (releaseCallbackHandlers)
            {
                obj.releaseCallbackHandlers();
            }

            if (exception)
            {
                throw new SipException((ERROR_CODES)rt);
            }

            return false;
        }

        /// <summary>
        /// Adds 4000 to a random value between 1000 and 5000; for example 1234 gives port 5234. The
        /// port is not probed before use.
        /// </summary>
        private static int GetFreePort()
        {
            var rnd = AlwaysRandom.Next(1000, 5000);
            return rnd + 4000;
        }

        #region Call Api
        /// <summary>
        /// A successful call returns the new session id, which CheckResOrThrow lets through because
        /// it lies outside the error range; that id is what Hangup, Hold and the transfer methods
        /// expect.
        /// </summary>
        public long Call(string ds, bool isVideoCall = false)
        {
            var rt = _sip.call(ds, true, isVideoCall);
            CheckResOrThrow(rt);
            return rt;
        }
        public void Answer(long callId, bool isVideoCall = false)
        {
            CheckResOrThrow(_sip.answerCall(callId, isVideoCall));
        }
        /// <summary>
        /// Differs from Call only in passing false for the second argument and never requesting
        /// video; the session id is returned the same way.
        /// </summary>
        public long FeatureCall(string ds)
        {
            var rt = _sip.call(ds, false, false);
            CheckResOrThrow(rt);
            return rt;
        }
        /// <summary>
        /// A CANNOTHOLD result is treated like success, so holding a call that cannot be held
        /// returns quietly; any other non-zero result throws, including values outside the range
        /// CheckResOrThrow checks.
        /// </summary>
        public void Hold(long callId)
        {
            var rt = _sip.hold(callId);
            if (rt == 0 || (int)ERROR_CODES.ValteRel_ESESSION_CANNOTHOLD == rt)
            {
                return;
            }
            throw new SipException((ERROR_CODES)rt);
        }
        /// <summary>
        /// Mirrors Hold: CANNOTUNHOLD is accepted as success and any other non-zero result throws.
        /// </summary>
        public void Unhold(long callId)
        {
            var rt = _sip.unHold(callId);
            if (rt == 0 || (int)ERROR_CODES.ValteRel_ESESSION_CANNOTUNHOLD == rt)
            {
                return;
            }
            throw new SipException((ERROR_CODES)rt);
        }
        public void Hangup(long callId)
        {
            CheckResOrThrow(_sip.hangUp(callId));
        }
        public void Reject(long callId, int code)
        {
            CheckResOrThrow(_sip.rejectCall(callId, code));
        }
        public void Deflect(long callId, string ds)
        {
            CheckResOrThrow(_sip.forwardCall(callId, ds));
        }
        /// <summary>
        /// Sends each character as its own RFC 2833 event and waits 240 ms before checking that
        /// digit's result, so a failure is thrown only after the pause and digits already sent stay
        /// sent. For "12#", codes 1, 2 and 11 go out over roughly 720 ms.
        /// </summary>
        public void SendDtmf(long callId, string digits)
        {
            foreach (var digit in digits)
            {
                var rt = _sip.sendDtmf(callId, DTMF_METHOD.DTMF_RFC2833, DtmfCodes[digit], DtmfLength, true);
                Thread.Sleep(240);
                CheckResOrThrow(rt);
            }
        }

        /// <summary>
        /// With sendHoldBeforeRefer the call is held first and, unlike Hold, a CANNOTHOLD result in
        /// the error range throws here before any REFER is sent.
        /// </summary>
        public void TransferBlind(long callId, string ds, bool sendHoldBeforeRefer)
        {
            if (sendHoldBeforeRefer)
            {
                CheckResOrThrow(_sip.hold(callId));
            }
            CheckResOrThrow(_sip.refer(callId, ds));
        }

        /// <summary>
        /// Holds the current call, tolerating CANNOTHOLD as Hold does, then dials the consult
        /// target and returns its session id. That id and the held call's id are the two arguments
        /// TransferComplete needs.
        /// </summary>
        public long TransferConsult(long callId, string ds)
        {
            var rt = _sip.hold(callId);
            if (rt != 0 && (long) ERROR_CODES.ValteRel_ESESSION_CANNOTHOLD != rt)
            {
                throw new SipException((ERROR_CODES) rt);
            }
            rt = _sip.call(ds, true, false);
            CheckResOrThrow(rt);
            return rt;
        }

        /// <summary>
        /// Sends the attended REFER that joins the held call's party to the consult call, using the
        /// ids from TransferConsult.
        /// </summary>
        public void TransferComplete(long heldCall, long consultCall, string dest)
        {
            CheckResOrThrow(_sip.attendedRefer(heldCall, consultCall, dest));
        }
        public void DisplayLocalVideo(bool value)
        {
        }

        #endregion
        /// <summary>
        /// Only results from -90001 to -60000 inclusive throw; 0, a positive session id such as 12,
        /// and values like -1 pass. For example -60010 throws SipException with that value as its
        /// code.
        /// </summary>
        private static void CheckResOrThrow(long res)
        {
            if (res >= -90001 && res <= -60000)
            {
                throw new SipException((ERROR_CODES)res);
            }
        }

        public void SetLocalVideoOutput(IntPtr local)
        {
        }

        /// <summary>
        /// Takes a fraction and scales it to 0–100, truncating: 0.5 becomes 50 and 0.257 becomes
        /// 25.
        /// </summary>
        public void SetInputVolume(float levelPercent)
        {
            _sip.setMicVolume((int)(levelPercent * 100F));
        }

        /// <summary>
        /// Reverses SetInputVolume's scaling, so a library value of 50 returns 0.5.
        /// </summary>
        public float GetInputVolume()
        {
            return _sip.getMicVolume() / 100F;
        }

        public float GetOutputVolume()
        {
            return _sip.getSpeakerVolume() / 100F;
        }

        public void SetOutputVolume(float value)
        {
            _sip.setSpeakerVolume((int)(value * 100F));
        }

        /// <summary>
        /// Reads "muted" as a microphone volume of zero; it queries the volume, not the state set
        /// by MuteInput.
        /// </summary>
        public bool IsInputMuted()
        {
            return _sip.getMicVolume() == 0;
        }

        /// <summary>
        /// When muting, the microphone is first unmuted and then muted; when unmuting, only the
        /// single call with false is made.
        /// </summary>
        public void MuteInput(bool value)
        {
            if (value)
            {
                _sip.muteMicrophone(false);
            }
            _sip.muteMicrophone(value);
        }

        /// <summary>
        /// Like IsInputMuted, this reports a speaker volume of zero rather than the state set by
        /// MuteOutput.
        /// </summary>
        public bool IsOutputMuted()
        {
            return _sip.getSpeakerVolume() == 0;
        }

        public void MuteOutput(bool value)
        {
            _sip.muteSpeaker(value);
        }

    }
}
