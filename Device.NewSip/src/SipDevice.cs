/*
 * Connects one SIP client object to the device framework and exposes telephony, audio,
 * peer-presence, video and network features on top of it. InnerLoad resolves the proxy list
 * through a DNS SRV query into a SipStartupInfo. Each KeepAliveProc pass then creates the client,
 * or rebuilds it after a network change, wires its events and sends keep-alives, and on any
 * failure it marks the device offline and unloads. Client events are turned into CallHub call
 * states and peer presence bundles. Feature methods reach the current client through the SipObject
 * holder and mirror each action into CallHub. Network and audio settings pushed in at runtime
 * override the startup configuration on the next rebuild.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Device.NewSip.Client;
using Device.NewSip.Client.EventArgs;
using Device.NewSip.Client.Extras;
using Device.NewSip.Extensions;
using Heijden.DNS;
using Heijden.Dns.Portable;
using ValteRel;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.EventArgs;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Platform;
using Logger = IXRIRIX.Common.Logging.Logger;


namespace Device.NewSip
{
	[DeviceDescription("SIP (new)", DeviceType = Type, Author = "Jane Doe")]
	public class SipDevice : DeviceBase, IDisposable
	{
		/// <summary>
		/// Type of SIP-device
		/// </summary>
		public const DeviceType Type = DeviceType.Sip;

		/// <summary>
		/// Passed as SourceIp when there is no network info or it is set to auto-detect, so the
		/// client gets the wildcard address instead of a specific interface IP.
		/// </summary>
		private const string AutoDetectIp = "0.0.0.0";
		/// <summary>
		/// Compared with the upper-cased start of an incoming caller display name in
		/// OnInviteIncoming.
		/// </summary>
		private const string ClickToDial = "CLICKTODIAL";
		/// <summary>
		/// Searched case-insensitively inside the Call-Info header of an incoming INVITE, and only
		/// when ObeyAnswerAfter is on.
		/// </summary>
		private const string AnswerAfter = "answer-after=0";

		/// <summary>
		/// Milliseconds a failed call stays in Disconnected with the busy sound before
		/// OnInviteFailure removes it.
		/// </summary>
		public const int BusyWaitTimeout = 4000;

		/// <summary>
		/// Maps configured transports to the client library enum; LoadEverythingIfNeeded falls back
		/// to TRANSPORT_UDP for any value missing here.
		/// </summary>
		private static readonly Dictionary<SipTransportType, TRANSPORT_TYPE> TransportMap =
			new Dictionary<SipTransportType, TRANSPORT_TYPE>
			{
				{SipTransportType.Udp, TRANSPORT_TYPE.TRANSPORT_UDP},
				{SipTransportType.Tls, TRANSPORT_TYPE.TRANSPORT_TLS},
				{SipTransportType.Tcp, TRANSPORT_TYPE.TRANSPORT_TCP}
			};

		// Features
		private readonly SipTelephonyFeature _telephonyFeature;
		private readonly SipAudioFeature _audioFeature;
		private readonly SipVideoControlFeature _videoFeature;
		private readonly SipPeerFeature _peerFeature;
		private readonly SipNetworkFeature _networkFeature;

		/// <summary>
		/// Written by HandleRegisterMessage from register events; volatile so that reads on other
		/// threads see the latest write.
		/// </summary>
		private volatile string _userAgent;

		/// <summary>
		/// Set by SipNetworkFeature.Setup. When non-null it takes precedence over the startup
		/// NetworkInfo, and LoadEverythingIfNeeded rebuilds the client once its interface IP
		/// differs from the client's SourceIp.
		/// </summary>
		private volatile NetworkInfo _dynamicNetworkInfo;
		/// <summary>
		/// Set by SipAudioFeature.Setup after the audio has been applied. It takes precedence over
		/// the startup AudioInfo when a rebuilt client needs audio and when UpdateSounds picks an
		/// output device.
		/// </summary>
		private volatile AudioInfo _dynamicAudioInfo;

		/// <summary>
		/// Branding switches are read lazily, once per device, on their first use.
		/// </summary>
		private Lazy<bool> SendHoldBeforeRefer { get; } = new Lazy<bool>(() =>
			Branding.Current.GetString("SipSendHoldBeforeReferBoolean").ToSafe(true));

		private Lazy<bool> PassNames { get; } = new Lazy<bool>(() =>
			Branding.Current.GetString("SipPassNamesBoolean").ToSafe(true));

		/// <summary>
		/// Zero or less turns keep-alive off, and KeepAliveProc then ends its loop. A positive
		/// value is the loop delay, and twice that value is the allowed silence. For example, 30000
		/// gives a pass every 30 s and declares the link dead after more than 60 s without a
		/// packet.
		/// </summary>
		private Lazy<int> KeepAliveInterval { get; } = new Lazy<int>(() =>
			Branding.Current.GetString("SipKeepAliveIntervalMsInteger").ToSafe(0));

		private Lazy<bool> UseManagedBlindTransferBoolean { get; } = new Lazy<bool>(() =>
			Branding.Current.GetString("SipUseManagedBlindTransferBoolean").ToSafe(false));

		private Lazy<bool> ObeyAnswerAfter { get; } = new Lazy<bool>(() =>
			Branding.Current.GetString("SipObeyAnswerAfterBoolean").ToSafe(false));

		private Lazy<bool> PlayRingbackBoolean { get; } = new Lazy<bool>(() =>
			Branding.Current.GetString("SipPlayRingbackBoolean").ToSafe(true));

		private Lazy<bool> PlayRingingBoolean { get; } = new Lazy<bool>(() =>
			Branding.Current.GetString("SipPlayRingingBoolean").ToSafe(true));

		private Lazy<bool> PreferAssertedIdentityBoolean { get; } = new Lazy<bool>(() =>
			Branding.Current.GetString("SipPreferAssertedIdentityBoolean").ToSafe(true));

		/// <summary>
		/// Every use of the client goes through this holder. UpdateObject and UpdateObjectForResult
		/// swap the stored client, while ReaderLock and ReaderLockForResult run code against the
		/// current one. Handlers check for null, which UnloadEverything stores.
		/// </summary>
		private AsyncLocked<SipClient> SipObject { get; } = new AsyncLocked<SipClient>();

		/// <summary>
		/// Each feature keeps a back-reference to this device and uses it to reach SipObject,
		/// StartupInfo and the dynamic settings.
		/// </summary>
		public SipDevice() : base(Type)
		{
			_telephonyFeature = new SipTelephonyFeature(this);
			_audioFeature = new SipAudioFeature(this);
			_peerFeature = new SipPeerFeature(this);
			_videoFeature = new SipVideoControlFeature(this);
			_networkFeature = new SipNetworkFeature(this);
        }

		/// <summary>
		/// Set by InnerLoad. GetTel, PickupCall, peer monitoring and audio setup read it.
		/// </summary>
		private SipStartupInfo StartupInfo { get; set; }

		/// <summary>
		/// Both a plain unload and a reset tear the client down the same way.
		/// </summary>
		protected override Task InnerUnload(bool reset)
		{
			return UnloadEverything();
		}

		/// <summary>
		/// Any feature type not listed returns null.
		/// </summary>
		public override IFeature GetFeature(FeatureType type)
		{
			switch (type)
			{
				case FeatureType.Telephony:
					return _telephonyFeature;

				case FeatureType.Audio:
					return _audioFeature;

				case FeatureType.Peer:
					return _peerFeature;

				case FeatureType.Video:
					return _videoFeature;

				case FeatureType.Network:
					return _networkFeature;
			}

			return null;
		}

		/// <summary>
		/// On the first pass this builds the owner contacts. Every pass makes sure a client exists,
		/// and when the device is ready and keep-alive is on, it checks link liveness and sends a
		/// keep-alive. Any exception marks the device offline, unloads the client and is rethrown.
		/// With keep-alive off, a successful pass ends the loop with TerminateKeepAliveException,
		/// so the client is loaded only once.
		/// </summary>
		protected override async Task KeepAliveProc(KeepAliveState arg)
		{
			// InnerLoad returns a SipStartupInfo, which is why this cast is expected to succeed.
			var cfg = (SipStartupInfo)InitialState;

			var isKeepAliveEnabled = KeepAliveInterval.Value > 0;
			if (isKeepAliveEnabled)
				arg.NextIterationDelay = KeepAliveInterval.Value;

			try
			{
				if (arg.IsFirstTime)
					UpdateOwnerContact(cfg);

				await LoadEverythingIfNeeded(cfg);

				// Liveness is checked only after a register success has set the device ready.
				if (IsReady && isKeepAliveEnabled)
				{
					await SipObject.ReaderLock(new Func<SipClient, Task>(client =>
					{
						if (client == null)
							return Task.CompletedTask;

						// MinValue means no packet has been seen yet, so the silence check is
						// skipped and a keep-alive is simply sent.
						if (client.LastPacketTime != DateTime.MinValue)
						{
							// With an interval of 20000, a last packet 45 s ago exceeds the 40 s
							// limit and the throw lands in the catch below.
							if ((DateTime.UtcNow -
							     client.LastPacketTime).TotalMilliseconds >
							    2 * KeepAliveInterval.Value)
								throw new Exception("SIP is not alive");
						}

						client.SendKeepAlive();
						return Task.CompletedTask;
					}), false);
				}
			}
			catch
			{
				// The device is marked offline before the unload, and the rethrow lets the caller
				// see that this pass failed.
				ReadyState(false, HookState.Offline);
				await UnloadEverything();
				throw;
			}

			// This is reached only when the try block finished without error.
			if (!isKeepAliveEnabled)
				throw new TerminateKeepAliveException("Keep alive is turned off for SIP device");
		}

		/// <summary>
		/// Resolving the proxies needs a DNS query, so the result is kept in StartupInfo and also
		/// returned to the caller.
		/// </summary>
		protected override async Task<object> InnerLoad(DeviceLoadInfo cfg)
		{
			Logger.Debug($"cfg: {cfg}");

			var info = await SipStartupInfo.Load(cfg);
			StartupInfo = info;
			return info;
		}

		/// <summary>
		/// Detaches every handler that LoadEverythingIfNeeded attached, so the old client no longer
		/// reaches this device, and then unloads it. Errors are swallowed, and null is stored in
		/// every case, so the holder is always empty afterwards.
		/// </summary>
		private Task UnloadEverything()
		{
			Logger.Trace();

			return SipObject.UpdateObject(client =>
			{
				try
				{
					if (client == null)
						return Task.FromResult<SipClient>(null);

					client.RegisterSuccess -= OnRegisterSuccess;
					client.RegisterFailure -= OnRegisterFailure;
					client.InviteIncoming -= OnInviteIncoming;
					client.InviteTrying -= OnInviteTrying;
					client.InviteSessionProgress -= OnInviteSessionProgress;
					client.InviteRinging -= OnInviteRinging;
					client.InviteAnswered -= OnInviteAnswered;
					client.InviteFailure -= OnInviteFailure;
					client.InviteUpdated -= OnInviteUpdated;
					client.InviteConnected -= OnInviteConnected;
					client.InviteClosed -= OnInviteClosed;
					client.ReceivedSignaling -= OnReceivedSignaling;
					client.SendingSignaling -= OnSendingSignaling;

					client.Unload();
				}
				catch
				{
					// ignored
				}

				return Task.FromResult<SipClient>(null);
			});
		}

		/// <summary>
		/// Builds two owner contacts: the internal one carries the internal number plus email and
		/// department, and the external one only the external number.
		/// </summary>
		private void UpdateOwnerContact(SipStartupInfo cfg)
		{
			OwnerContactInt = CreateContact(new ContactInfo
			{
				Tel = cfg.InternalTel,
				DisplayName = cfg.DisplayName,
				InternalInfo = new ContactInfo.InternalContactInfo
				{
					Email = cfg.Info.Email,
					Department = cfg.Info.Department
				}
			});

			OwnerContactExt = CreateContact(new ContactInfo(cfg.ExternalTel, cfg.DisplayName, null));
		}

		/// <summary>
		/// Runs on the UI context. It filters the requested codecs down to those the branding
		/// supports, applies the audio settings to the client, and logs the device names. When
		/// info.Codecs is null, the codec list comes from the rtpCodecs string instead. A null info
		/// skips the filtering, but SetupAudio is still called with it.
		/// </summary>
		protected static Task SetupAudioInUiThread(SipClient sipClient, AudioInfo info, string rtpCodecs)
        {
            return UiContext.ExecuteUiNonblockingAsync(() =>
            {
                if (info != null)
                {
                    //add requered audio codecs to audioinfo
                    var codecs = Branding.General.SupportedAudioCodecs.Value.ToAudioCodecs();
                    var infoCodecs = info.Codecs;

                    var finalCodecs = new List<AudioCodecs>();
                    if (infoCodecs != null)
                    {
                        // Keeps the caller's order but drops unsupported entries; for example,
                        // requested {A, B, C} with supported {A, C} yields {A, C}.
                        foreach (var infoCodec in infoCodecs)
                            if (codecs.Contains(infoCodec))
                                finalCodecs.Add(infoCodec);
                    }
                    else
                    {
                        // The list parsed from the configured string is filtered against the
                        // supported set as well.
                        foreach (var codec in rtpCodecs.ToStringArray().ToAudioCodecs(codecs))
                            if (codecs.Contains(codec))
                                finalCodecs.Add(codec);
                    }
			
                    // If nothing matches, Codecs becomes an empty array rather than null.
                    info.Codecs = finalCodecs.ToArray();
                }

                sipClient.SetupAudio(info, out var playoutDeviceId, out var recordingDeviceId);

                var playoutDevice = "Unknown";
                var recordingDevice = "Unknown";

                // SetupAudio reports an index into the enumeration, and Skip plus FirstOrDefault
                // picks that entry. For example, index 2 in [A, B, C] gives C, while index 5 gives
                // null, so "Unknown" is kept.
                if (playoutDeviceId >= 0)
                    playoutDevice = sipClient.EnumeratePlayoutDevices().Skip(playoutDeviceId).FirstOrDefault() ??
                                    playoutDevice;

                if (recordingDeviceId >= 0)
                    recordingDevice =
                        sipClient.EnumerateRecordingDevices().Skip(recordingDeviceId).FirstOrDefault() ??
                        recordingDevice;

                Logger.Info($"Playout device: {playoutDevice}, recording device: {recordingDevice}");
				
                return Task.FromResult(true);
            });
        }

		/// <summary>
		/// When a client exists and the network has not changed, this returns false together with
		/// the existing client. Otherwise it builds, wires and loads a new client and returns true
		/// with it. The tuple pairs that result with the client the holder should keep.
		/// </summary>
		private Task<bool> LoadEverythingIfNeeded(SipStartupInfo info)
		{
			return SipObject.UpdateObjectForResult(async client =>
			{
				var restoreAudio = false;

				if (client != null)
				{
					// A change can only be detected when dynamic network info exists; it compares
					// that info's interface IP against the address the client was loaded with.
					var isDynamicNetworkInfoChanged =
						_dynamicNetworkInfo != null &&
						_dynamicNetworkInfo.GetIpAddressFromInterface() !=
						client.SourceIp;

					if (isDynamicNetworkInfoChanged)
					{
						client.Unload();
						// The replacement should get the runtime audio settings back, and that is
						// what this flag arranges.
						restoreAudio = true;
					}
					else
					{
						return new Tuple<bool, SipClient>(false, client);
					}
				}

				// Dynamic network info wins over the startup info. With no info, or with
				// auto-detect on, AutoDetectIp is used.
				var net = _dynamicNetworkInfo ?? info.NetworkInfo;
				var sourceIp = AutoDetectIp;

				if (net != null && !net.IsAutoDetect)
				{
					sourceIp = net.GetIpAddressFromInterface();
				}

				client = new SipClient(Branding.Sip.LicenseKey19.Value);

				// The handlers are attached before Load so that events raised once loading begins
				// are already handled.
				client.RegisterSuccess += OnRegisterSuccess;
				client.RegisterFailure += OnRegisterFailure;
				client.InviteIncoming += OnInviteIncoming;
				client.InviteTrying += OnInviteTrying;
				client.InviteSessionProgress += OnInviteSessionProgress;
				client.InviteRinging += OnInviteRinging;
				client.InviteAnswered += OnInviteAnswered;
				client.InviteFailure += OnInviteFailure;
				client.InviteUpdated += OnInviteUpdated;
				client.InviteConnected += OnInviteConnected;
				client.InviteClosed += OnInviteClosed;
				client.ReceivedSignaling += OnReceivedSignaling;
				client.SendingSignaling += OnSendingSignaling;

				// Each new client takes the next proxy in round-robin order. With two SRV targets,
				// for example, the first load uses the first target and a rebuild after a register
				// failure uses the second.
				var proxy = info.GetNextProxy();

				await UiContext.ExecuteUiNonblockingAsync(() =>
				{
					client.Load(new SipClientLoadInfo
					{
						Password = info.Password,
						Domain = info.Domain,
						DisplayName = info.DisplayName,
						ProxyPort = proxy.Item2,
						Proxy = proxy.Item1,
						SourceIp = sourceIp,
						Username = info.Username,
						Ext = info.Extension,
						BlfUser = info.BlfUser,
						TransportType = TransportMap.GetValueOrDefault(info.TransportType, TRANSPORT_TYPE.TRANSPORT_UDP),
						AgentString = info.UserAgent ?? Branding.Sip.DefaultUserAgent.Value.OrDefaultIfNullOrEmpty("SIP Softphone"),
						RtpSecure = info.RtpSecure,
						RtpPortStart = info.RtpPortStart,
						RtpPortEnd = info.RtpPortEnd
					});

					return Task.FromResult(true);
				});

				// This reads as (restoreAudio and dynamic audio set) or startup audio set. The
				// dynamic audio info is passed when present, otherwise the startup info. On a
				// first load without startup AudioInfo, audio setup is skipped.
				if (restoreAudio && _dynamicAudioInfo != null || info.AudioInfo != null)
					await SetupAudioInUiThread(client, _dynamicAudioInfo ?? info.AudioInfo, info.RtpCodecs);

				// Subscribes to the device's own user only when no BlfUser is configured;
				// InnerMonitorPeer applies the same rule to monitored peers.
				if (info.BlfUser.IsNullOrEmpty())
					client.Subscribe(LoadInfo.UsernameWithDomain);

				return new Tuple<bool, SipClient>(true, client);
			});
		}

		/// <summary>
		/// Every outgoing message is logged. The Call-IDs of outgoing SUBSCRIBE requests are
		/// remembered so that ProcessNotify only accepts NOTIFY bodies for its own subscriptions.
		/// </summary>
		private void OnSendingSignaling(object o, SignalingEventArgs e)
		{
			DataLogger.Log(DeviceType.ToString(), DataDirection.Sent, e.Signaling);

			if (e.Signaling.StartsWith("SUBSCRIBE", StringComparison.OrdinalIgnoreCase))
				_peerFeature.ProcessSubscribe(new SipMessage(e.Signaling));
		}

		/// <summary>
		/// NOTIFY messages go to the peer feature. An INVITE for a session that already has a
		/// Connected call is a re-INVITE and is routed to OnInviteUpdated, while other INVITEs are
		/// left to the InviteIncoming event.
		/// </summary>
		private void OnReceivedSignaling(object o, SignalingEventArgs e)
		{
			DataLogger.Log(DeviceType.ToString(), DataDirection.Received, e.Signaling);

			if (e.Signaling.StartsWith("NOTIFY", StringComparison.OrdinalIgnoreCase))
			{
				_peerFeature.ProcessNotify(new SipMessage(e.Signaling));
			}
			else if (e.Signaling.StartsWith("INVITE", StringComparison.OrdinalIgnoreCase))
			{
				// Call HostIds are session ids in string form, so the comparison below uses
				// SessionId.ToString().
				var ea = new InviteEventArgs
				{
					SessionId = e.SessionId,
					SipMessage = new SipMessage(e.Signaling)
				};

				// Handle re-Invite for connected calls
				if (_telephonyFeature.Calls.Any(f => f.HostId == e.SessionId.ToString() && f.CallState == CallState.Connected))
					OnInviteUpdated(o, ea);
			}
		}

		// A re-INVITE names the party now at the far end (e.g. after a transfer there); the call shows that party.
		private void OnInviteUpdated(object o, InviteEventArgs e)
		{
			// The asserted identity is preferred over From here without consulting
			// PreferAssertedIdentityBoolean. An unknown call or a missing party leaves the call
			// untouched. For incoming calls Caller is replaced, and for outgoing calls Called is
			// replaced.
			var hostId = e.SessionId.ToString();
			var call = _telephonyFeature.CallHub.GetCallById(hostId);
			var party = e.SipMessage?.AssertedIdentityContact ?? e.SipMessage?.FromContact;
			if (call == null || party == null)
				return;

			var contact = CreateContact(new ContactInfo(GetTel(party.Address, StartupInfo), PassNames.Value ? party.Name : null));
			_telephonyFeature.CallHub.UpdateCall(call.Direction == CallDirection.Incoming
				? new CallUpdateInfo(hostId, CallState.Update) { Caller = contact }
				: new CallUpdateInfo(hostId, CallState.Update) { Called = contact });
		}

		private void OnInviteClosed(object o, InviteClosedEventArgs e)
		{
			// Removing the call raises CallRemoved, which recomputes the sounds and releases the
			// mute.
			_telephonyFeature.CallHub.RemoveCallByHostId(e.SessionId.ToString());
		}

		private void OnInviteConnected(object o, InviteConnectedEventArgs e)
		{
			_telephonyFeature.CallHub.UpdateCall(new CallUpdateInfo(e.SessionId.ToString(), CallState.Connected));
		}

		/// <summary>
		/// Marks the call Disconnected with the busy sound, then removes it on a background task
		/// after BusyWaitTimeout (4 s), so the busy tone is heard before the call disappears.
		/// </summary>
		private void OnInviteFailure(object o, InviteFailureEventArgs e)
		{
			var hostId = e.SessionId.ToString();
			_telephonyFeature.CallHub.UpdateCall(new CallUpdateInfo(hostId, CallState.Disconnected)
			{
				IsCallerOwner = true, Sound = Sounds.Busy
			});

			Task.Run(async () =>
			{
				await Task.Delay(BusyWaitTimeout);
				_telephonyFeature.CallHub.RemoveCallByHostId(e.SessionId.ToString());
			});
		}

		/// <summary>
		/// Sets the answered call to Connected with Called taken from the callee fields. When
		/// asserted identity is preferred and present, it replaces both number and name. That name
		/// is assigned after the PassNames check, so it is kept even when PassNames is off.
		/// </summary>
		private void OnInviteAnswered(object o, InviteEventArgs e)
		{
			var tel = e.Callee;
			string name = null;

			if (PassNames.Value)
				name = e.CalleeDisplayName;

			// Handle AssertedIdentity preference
			var assertedIdentity = e.SipMessage.AssertedIdentityContact;
			if (PreferAssertedIdentityBoolean.Value && assertedIdentity != null)
			{
				tel = assertedIdentity.Address;
				name = assertedIdentity.Name;
			}

			var called = CreateContact(new ContactInfo(GetTel(tel, StartupInfo), name));
			_telephonyFeature.CallHub.UpdateCall(new CallUpdateInfo(e.SessionId.ToString(), CallState.Connected)
				{IsCallerOwner = true, Called = called});
		}

		/// <summary>
		/// Reports ringback for an outgoing call. With To "100" and an asserted identity "200 Bob":
		/// with preference on, the number is 200 and the name is Bob. With preference off, the
		/// number is 100 and the name stays To's name, because the addresses differ.
		/// </summary>
		private void OnInviteRinging(object o, InviteRingingEventArgs e)
		{
			var to = e.SipMessage.ToContact;
			string name = to.Name;

			var assertedIdentity = e.SipMessage.AssertedIdentityContact;
			if (PreferAssertedIdentityBoolean.Value && assertedIdentity != null)
				to = assertedIdentity;

			if (assertedIdentity != null && assertedIdentity.Address == to.Address)
				name = assertedIdentity.Name;

			var callById = _telephonyFeature.CallHub.GetCallById(e.SessionId.ToString());
			// A call already in Ringback, for example after session progress, is not overwritten,
			// so its early-media flag and sound stay as set.
			if (callById != null && callById.CallState == CallState.Ringback)
				return;

			if (!PassNames.Value)
				name = null;

			var called = CreateContact(new ContactInfo(GetTel(to.Address, StartupInfo), name));
			_telephonyFeature.CallHub.UpdateCall(
				new CallUpdateInfo(e.SessionId.ToString(), CallState.Ringback)
				{
					IsCallerOwner = true,
					Called = called,
					Direction = CallDirection.Outgoing,
					Sound = Sounds.Ringback
				});
		}

		/// <summary>
		/// Also moves the call to Ringback, but attaches ExistsEarlyMedia in the call data.
		/// UpdateSounds reads that flag and plays no local ringback tone when the far end supplies
		/// early media. Unlike OnInviteRinging, this always updates the call and sets no sound or
		/// direction.
		/// </summary>
		private void OnInviteSessionProgress(object o, InviteEventArgs e)
		{
			var from = e.SipMessage.FromContact;
			var to = e.SipMessage.ToContact;

			var assertedIdentity = e.SipMessage.AssertedIdentityContact;
			if (PreferAssertedIdentityBoolean.Value && assertedIdentity != null)
				to = assertedIdentity;

			var callerName = from.Name;
			var calleeName = to.Name;

			if (assertedIdentity != null && assertedIdentity.Address == to.Address)
				calleeName = assertedIdentity.Name;

			if (!PassNames.Value)
				calleeName = null;

			var called = CreateContact(new ContactInfo(GetTel(to.Address, StartupInfo), calleeName));
			_telephonyFeature.CallHub.UpdateCall(
				new CallUpdateInfo(e.SessionId.ToString(), CallState.Ringback)
				{
					IsCallerOwner = true,
					Called = called,
					Data = new SipCall.StateObject {ExistsEarlyMedia = e.ExistsEarlyMedia}
				});
		}

		private void OnInviteTrying(object sender, InviteTryingEventArgs e)
		{
			// A trying event arriving after ringback must not move the call back to Dialing.
			var callById = _telephonyFeature.CallHub.GetCallById(e.SessionId.ToString());
			if (callById != null && callById.CallState == CallState.Ringback)
				return;

			_telephonyFeature.CallHub.UpdateCall(new CallUpdateInfo(e.SessionId.ToString(), CallState.Dialing)
				{IsCallerOwner = true, Direction = CallDirection.Outgoing});
		}

		private void OnInviteIncoming(object sender, InviteEventArgs e)
		{
			var telephone = GetTel(e.Caller, StartupInfo);
			var displayName = e.CallerDisplayName;

			var state = CallState.Ringing;

			// A caller display name beginning with CLICKTODIAL marks a call triggered by this
			// user. The other party is taken from the callee fields, and the call starts as
			// Dialback instead of ringing.
			if (e.CallerDisplayName.ToUpper().StartsWith(ClickToDial))
			{
				telephone = GetTel(e.Callee, StartupInfo);
				displayName = e.CalleeDisplayName;

				state = CallState.Dialback;
			}

			var sid = e.SessionId.ToString();
			// Only other sessions count. If another call is connected, the new call gets the
			// call-waiting sound instead of the ringing sound.
			var existsConnectedCall = _telephonyFeature.Calls.Any(f => f.HostId != sid && f.CallState == CallState.Connected);

			if (!PassNames.Value)
				displayName = null;

			// UpdateCall returns the call object, which the auto-answer below needs.
			var call = _telephonyFeature.CallHub.UpdateCall(
				new CallUpdateInfo(sid, state)
				{
					Caller = CreateContact(new ContactInfo(telephone, displayName)),
					IsCalledOwner = true,
					Direction = CallDirection.Incoming,
					Sound = existsConnectedCall ? Sounds.Waiting : Sounds.Ringing
				});

			// Obey AnswerAfter parameter and answer call after 0.25 seconds
			if (ObeyAnswerAfter.Value && e.SipMessage.CallInfo != null &&
			    e.SipMessage.CallInfo.IndexOf(AnswerAfter,
				    StringComparison.OrdinalIgnoreCase) >= 0)
			{
				// The delayed answer runs off the event thread and goes through the feature's
				// Answer, which ends in InnerAnswer.
				Task.Run(async () =>
				{
					await Task.Delay(250);
					await _telephonyFeature.Answer(call, null);
				});
			}
		}

		/// <summary>
		/// Records the server's user agent, then unloads the client before marking the device
		/// offline. A later KeepAliveProc pass, if the loop is still running, builds a new client
		/// with the next proxy.
		/// </summary>
		private void OnRegisterFailure(object sender, RegisterEventArgs e)
		{
			HandleRegisterMessage(e.SipMessage);
			Task.Run(async () =>
			{
				await UnloadEverything();
				ReadyState(false, HookState.Offline);
			});
		}

		/// <summary>
		/// A successful registration is what makes the device ready and on-hook.
		/// </summary>
		private void OnRegisterSuccess(object sender, RegisterEventArgs e)
		{
			HandleRegisterMessage(e.SipMessage);
			ReadyState(true, HookState.OnHook);
		}

		private void HandleRegisterMessage(SipMessage sm)
		{
			// The User-Agent header is taken when present, otherwise the Server header.
			_userAgent = sm.UserAgent ?? sm.Server;
        }

		/// <summary>
		/// Turns a SIP address into a phone number: the part before '@' with any "sip:" prefix
		/// removed. For example, "sip:1234@host" gives "1234". An exact lower-case "anonymous"
		/// becomes "". With RemoveTelSuffix the result goes through DigitsOnly. Finally a
		/// configured pickup code is stripped as a prefix; with code "*8" and RemoveTelSuffix off,
		/// "*81234" gives "1234".
		/// </summary>
		private static string GetTel(string tel, SipStartupInfo info)
		{
			var result = tel.Split('@')[0].StripPrefix("sip:", StringComparison.OrdinalIgnoreCase);
			if ("anonymous" == result)
				result = "";

			if (info.RemoveTelSuffix)
				result = result.DigitsOnly();

			if (!String.IsNullOrEmpty(result) && !String.IsNullOrEmpty(info.PickupCode))
				result = result.StripPrefix(info.PickupCode, StringComparison.OrdinalIgnoreCase);

			return result;
		}

		#region Implement IDisposable

		/// <summary>
		/// Only the telephony and peer features are disposed here.
		/// </summary>
		public void Dispose()
		{
			_telephonyFeature?.Dispose();
			_peerFeature?.Dispose();
		}

		#endregion Implement IDisposable

		/// <summary>
		/// Holds the device load info together with the proxy list resolved through DNS SRV and the
		/// transport derived from the SRV name. The remaining properties read device custom-data
		/// keys and fall back to null, false or 0 when custom data is missing.
		/// </summary>
		private class SipStartupInfo
		{
			private readonly SipTransportType _defaultTransportType;
			private readonly bool _forceTransportType;

			/// <summary>
			/// Round-robin cursor into Proxies. It survives client rebuilds, because StartupInfo is
			/// replaced only by InnerLoad.
			/// </summary>
			private int _proxyIndex;

			private SipStartupInfo(DeviceLoadInfo info, Tuple<string, int>[] proxies,
				SipTransportType defaultTransportType = SipTransportType.Udp, bool forceTransportType = false)
			{
				_defaultTransportType = defaultTransportType;
				_forceTransportType = forceTransportType;
				Info = info;
				Proxies = proxies;
			}

			public static async Task<SipStartupInfo> Load(DeviceLoadInfo info)
			{
				var dnsServer = Branding.Current.GetString("GeneralDnsServerString");
				var dns = !string.IsNullOrEmpty(dnsServer) ? new Resolver(dnsServer) : new Resolver();

				var largeUri = new Uri("http://" + info.Host);
				var host = largeUri.Host;
				var port = largeUri.IsDefaultPort ? info.Port ?? 5060 : largeUri.Port;

				// When the SipDnsSrv custom value is set, it is used verbatim as the SRV name, and
				// the transport derived from it is forced.
				var transport = info.CustomData.GetValueOrDefault("SipDnsSrv", null);
				var forceTransport = false;

				string dnsName;
				if (!transport.IsNullOrEmpty())
				{
					dnsName = transport;
					forceTransport = true;
				}
				else
				{
					// With no SipDnsSrv value, a host that already starts with "_sip." is queried
					// as is; otherwise "_sip._udp." is prefixed.
					dnsName = transport ?? (host.StartsWith("_sip.", StringComparison.OrdinalIgnoreCase)
						          ? host
						          : "_sip._udp." + host);
				}

				var response = await dns.Query(dnsName, QType.SRV);

				// The transport is read from the SRV name. "_tcp." gives Tcp, "_tls." or "_sips."
				// gives Tls, and anything else gives Udp. "_sips._tcp.host" gives Tcp, because
				// that test runs first.
				var transportParsed = SipTransportType.Udp;
				if (dnsName.Contains("_tcp.", StringComparison.OrdinalIgnoreCase))
				{
					transportParsed = SipTransportType.Tcp;
				}
				else if (dnsName.Contains("_tls.", StringComparison.OrdinalIgnoreCase) ||
				         dnsName.Contains("_sips.", StringComparison.OrdinalIgnoreCase))
				{
					transportParsed = SipTransportType.Tls;
				}

				var proxies = new List<Tuple<string, int>>();

				if (string.IsNullOrEmpty(response.Error) && response.RecordsSRV.Any())
				{
					// Priority 5 has higher priority then priority 10.
					// If same priority - records are ordered by weight
					var records = response.RecordsSRV;

					proxies.AddRange(records.OrderBy(it => it.PRIORITY).ThenBy(it => it.WEIGHT)
						.Select(s => new Tuple<string, int>(s.TARGET, s.PORT)));
				}
				else
				{
					// On a DNS error or an empty answer, the single host and port parsed above
					// become the only proxy, so Proxies is never empty.
					proxies.Add(new Tuple<string, int>(host, port));
				}

				// This writes back into the shared DeviceLoadInfo, so later readers of Info.Domain
				// also see the host.
				if (info.Domain == null)
					info.Domain = host;

				return new SipStartupInfo(info, proxies.ToArray(), transportParsed, forceTransport);
			}

			public string Username => Info.Username;
			public string InternalTel => Info.InternalTel;
			public string ExternalTel => Info.ExternalTel;
			public string DisplayName => Info.OwnerName;

			public string Extension => Info.Extension;
			public string Password => Info.Password;
			public string Domain => Info.Domain;
			public Tuple<string, int>[] Proxies { get; }

			/// <summary>
			/// Returns the proxies in rotation. With three entries, successive calls return indexes
			/// 0, 1, 2, then 0 again.
			/// </summary>
			public Tuple<string, int> GetNextProxy()
			{
				// Getting "round robin" proxy from DNS pool

				if (_proxyIndex >= Proxies.Length)
					_proxyIndex = 0;
				var result = Proxies[_proxyIndex];
				_proxyIndex++;

				return result;
			}

			public string UserAgent => Info.CustomData?.GetValueOrDefault("SipUserAgent", null);

			/// <summary>
			/// A forced SRV transport always wins. Otherwise the SipTransportType custom value is
			/// parsed with ToSafeEnum, and the SRV-derived transport is passed as its fallback.
			/// </summary>
			public SipTransportType TransportType
			{
				get
				{
					if (_forceTransportType)
						return _defaultTransportType;

					var customData = Info.CustomData;
					if (customData == null)
						return _defaultTransportType;

					var transportStr = customData.GetValueOrDefault("SipTransportType", null);
					var transport = transportStr.ToSafeEnum(_defaultTransportType);

					return transport;
				}
			}

			public string BlfUser => Info.CustomData?.GetValueOrDefault("BlfUser", null);

			public bool RtpSecure => Info.CustomData?.GetValueOrDefault("SipRtpSecure", null).ToSafe(false) ?? false;

			public string RtpCodecs => Info.CustomData?.GetValueOrDefault("SipRtpCodecs", null);

			public int RtpPortStart => Info.CustomData?.GetValueOrDefault("SipRtpPortStart", null).ToSafe(0) ?? 0;

			public int RtpPortEnd => Info.CustomData?.GetValueOrDefault("SipRtpPortEnd", null).ToSafe(0) ?? 0;

			public bool RemoveTelSuffix => Info.CustomData?.GetValueOrDefault("RemoveTelSuffix", null).ToSafe(false) ?? false;
			public AudioInfo AudioInfo => Info.AudioInfo;

			public NetworkInfo NetworkInfo => Info.NetworkInfo;

			/// <summary>
			/// Used in two places: GetTel strips it from reported numbers, and PickupCall prefixes
			/// it to the target.
			/// </summary>
			public string PickupCode => Info.CustomData?.GetValueOrDefault("PickupCode", null);

			public DeviceLoadInfo Info { get; }
		}

		private class SipNetworkFeature : Feature<SipDevice>, INetworkFeature
		{
			public SipNetworkFeature(SipDevice device) : base(device)
			{
			}

			/// <summary>
			/// Null or auto-detect info is ignored, so earlier dynamic info stays in place. A
			/// stored value takes effect on the next KeepAliveProc pass, when the client is rebuilt
			/// if the IP differs.
			/// </summary>
			public void Setup(NetworkInfo info)
			{
				if (info?.IsAutoDetect ?? true)
					return;

				Device._dynamicNetworkInfo = info;
			}
		}

		/// <summary>
		/// Tracks presence of other users from NOTIFY dialog info. _monitors maps an extension to
		/// the monitored peer id. _versions holds the last accepted dialog version per extension.
		/// _peers caches peers and state learned from the extras path. Subscribing is skipped when
		/// a BlfUser is configured.
		/// </summary>
		private class SipPeerFeature : PeerFeature<SipDevice>
		{
			private readonly ConcurrentDictionary<string, PeerState>
				_peers = new ConcurrentDictionary<string, PeerState>(StringComparer.OrdinalIgnoreCase);

			private readonly ConcurrentDictionary<string, string>
				_monitors = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

			private readonly ConcurrentDictionary<string, int>
				_versions = new ConcurrentDictionary<string, int>(StringComparer.OrdinalIgnoreCase);

			/// <summary>
			/// Holds the Call-IDs of sent SUBSCRIBE requests, which ProcessNotify uses to accept
			/// direct dialog-info bodies.
			/// </summary>
			private readonly List<string> SubscriptionIds = new List<string>();

			public SipPeerFeature(SipDevice parent) : base(parent)
			{
			}

			/// <summary>
			/// A newly monitored peer starts with any state already cached for its id.
			/// </summary>
			protected override MonitoredPeer CreateMonitoredPeer(Peer peer)
			{
				var result = base.CreateMonitoredPeer(peer);

				var peerState = _peers.GetValueOrDefault(peer.Id, null);

				if (peerState?.State != null)
					result.Info.UpdateFrom(peerState.State);

				return result;
			}

			/// <summary>
			/// Without a client the peer reports Detached. Without a BlfUser it subscribes and
			/// records the extension, resetting its version to 0 so the first NOTIFY is accepted.
			/// With a BlfUser nothing is subscribed, but the result is still Valid.
			/// </summary>
			protected override Task<MonitorResult> InnerMonitorPeer(Peer peer)
			{
				return Device.SipObject.ReaderLockForResult(client =>
				{
					if (client == null)
						return Task.FromResult(MonitorResult.Detached);
					
					if (Device.StartupInfo.BlfUser.IsNullOrEmpty())
					{
						client.Subscribe(peer.Id);
						var ext = peer.Id.SplitLeft("@");
						_versions[ext] = 0;
						_monitors[ext] = peer.Id;
					}
					return Task.FromResult(MonitorResult.Valid);
				}, false);
			}

			protected override Task InnerUnmonitorPeer(Peer peer)
			{
				// Both maps use the same extension key that InnerMonitorPeer stored.
				_monitors.TryRemove(peer.Id.SplitLeft("@"), out _);
				_versions.TryRemove(peer.Id.SplitLeft("@"), out _);
				return Task.CompletedTask;
			}

			public override Task<Peer[]> FetchPeers()
			{
				// Only peers seen through ProcessBroadsoftDialogInfo are listed, because nothing
				// else adds to _peers.
				return Task.FromResult(_peers.Values.Select(s => s.Peer).ToArray());
			}

			public override Task<Peer> FetchPeerById(string id)
			{
				return Task.FromResult(_peers.GetValueOrDefault(id, null)?.Peer);
			}

			private class PeerState
			{
				public Peer Peer { get; set; }
				public Bundle State { get; set; }
			}

			public void ProcessSubscribe(SipMessage sipMessage)
			{
				// Repeated SUBSCRIBEs on one dialog add the Call-ID only once.
				var id = sipMessage.Headers["Call-ID"];
				if (!SubscriptionIds.Contains(id))
					SubscriptionIds.Add(id);
			}

			/// <summary>
			/// Message-waiting bodies are ignored. A body that parses as dialoginfo is accepted
			/// only when its Call-ID belongs to one of our subscriptions. Otherwise dialoginfo
			/// items carried in the message extras go to ProcessBroadsoftDialogInfo without that
			/// check.
			/// </summary>
			public void ProcessNotify(SipMessage sipMessage)
			{
				var body = sipMessage.Body;
				if (!body.StartsWith("Messages-Waiting:"))
				{
					if (body.TryDeserialize(out dialoginfo info))
					{
						var id = sipMessage.Headers["Call-ID"];
						if (!SubscriptionIds.Contains(id))
							return;

						ProcessDialogInfo(info);
					}
					else
					{
						var broadsoftExtras = sipMessage.Extras.Select(s => s.Content).OfType<dialoginfo>();
						foreach (var extra in broadsoftExtras)
						{
							ProcessBroadsoftDialogInfo(extra);
						}
					}
				}
			}

			/// <summary>
			/// Maps a dialog state to a hook state. "trying" gives Ringing. "proceeding" or "early"
			/// give Ringing for inbound and Busy otherwise. "confirmed" gives Busy, "terminated"
			/// gives OnHook, and anything else, including a missing dialog, gives Unknown.
			/// </summary>
			private void ProcessDialogInfo(dialoginfo info)
			{
				//+Version control

				if (info == null)
					return;

				var ext = info.entity.StripPrefix("sip:");
				var e = ext.SplitLeft("@");

				bool inbound = info.dialog?.direction?.ToLower().Equals("recipient") ?? false;

				var hookState = info.dialog?.state?.ToLower() switch
				{
					"trying" => HookState.Ringing,
					"proceeding" or "early" => inbound ? HookState.Ringing : HookState.Busy,
					"confirmed" => HookState.Busy,
					"terminated" => HookState.OnHook,
					_ => HookState.Unknown
				};

				// Get People@glance info in contact form, if any
				Contact caller = null;
				if (info.dialog?.remote != null)
				{
					// A remote display name of exactly "Do Not Disturb" turns the state into
					// DoNotDisturb and creates no caller contact.
					var caller_number = info.dialog.remote.identity?.Value?.Split('@')[0].StripPrefix("sip:");
					var caller_name = info.dialog.remote.identity?.display;
					if (caller_name == "Do Not Disturb")
					{
						hookState = HookState.DoNotDisturb;
					}
					else
					{
						if (!Device.PassNames.Value) caller_name = null;
						caller = Device.CreateContact(new ContactInfo(caller_number, caller_name));
					}
				}

				// Save current monitoring user and ensure we have the last presence version
				if (ext.Equals(Device.LoadInfo.UsernameWithDomain, StringComparison.OrdinalIgnoreCase))
				{
					// A NOTIFY for the device's own user sets the CallHub DND flag, and clears it
					// for any other state. This happens before the monitor check, so it works
					// without monitoring oneself.
					var tlf = Device.TelephonyFeature().Cast<SipTelephonyFeature>();
					if (tlf != null)
					{
						tlf.CallHub.IsDnd = hookState == HookState.DoNotDisturb;
					}
				}

				// Extensions that are not monitored stop here.
				if (!_monitors.TryGetValue(e, out var sid))
					return;

				var lastVersion = _versions.GetValueOrDefault(e, 0);
				// Older versions are dropped, while equal ones are applied. With a last version of
				// 5, version 4 is ignored and 5 or 6 is applied.
				if (info.version < lastVersion)
					return;
                _versions[e] = info.version;
				//-Version control

				var peer = GetMonitoredPeerById(sid);
				if (peer == null)
					return;

				// With no dialog element, the peer is shown idle with no other party, in place of
				// the Unknown state computed above.
				if (info.dialog == null)
				{
					// Dialog unavailable, so we treat it as an idle status
					var offBundle = new Bundle(new Dictionary<string, object>
					{
						{ nameof(HookState), HookState.OnHook },
						{ nameof(MonitoredPeer.BundleValues.OtherParty), null }
					});

					peer.Info.UpdateFrom(offBundle);
					return;
				}

				var bundle = new Bundle(new Dictionary<string, object>
				{
					{ nameof(HookState), hookState },
					{ nameof(MonitoredPeer.BundleValues.OtherParty), caller }
				});

				peer.Info.UpdateFrom(bundle);

			}
			
			/// <summary>
			/// Reads the extras form. local[0] carries the SIP id and display name, and local[1]
			/// carries "tel:DDI;ext=EXT". For example, "tel:5550100;ext=201" gives DDI 5550100 and
			/// extension 201. The state mapping is narrower than in ProcessDialogInfo and has no
			/// "trying" or "early" cases.
			/// </summary>
			private void ProcessBroadsoftDialogInfo(dialoginfo info)
			{
				var id = info.dialog.local[0].Value.StripPrefix("sip:");
				var name = info.dialog.local[0].display;

				var values = info.dialog.local[1].Value.Split(';');
				var sDdi = values[0].StripPrefix("tel:");
				var sExt = values.Optional(1)?.StripPrefix("ext=");

				bool inbound = info.dialog.direction?.ToLower().Equals("recipient") ?? false;

				var hookState = info.dialog.state.ToLower() switch
				{
					"terminated" => HookState.OnHook,
					"proceeding" => inbound ? HookState.Ringing : HookState.Busy,
					"confirmed" => HookState.Busy,
					_ => HookState.Unknown
				};

				Contact caller = null;
				if (info.dialog.remote != null)
				{
					var caller_number = info.dialog.remote.identity?.Value?.Split('@')[0].StripPrefix("sip:");
					var caller_name = info.dialog.remote.identity?.display;
					if (!Device.PassNames.Value) caller_name = null;
					caller = Device.CreateContact(new ContactInfo(caller_number, caller_name));
				}

				var peer = GetMonitoredPeerById(id);
				var state = new Bundle(new Dictionary<string, object>
				{
						{ nameof(HookState), hookState },
						{ nameof(MonitoredPeer.BundleValues.OtherParty), caller }
				});

				// Updates the live peer when it is monitored, and caches the state either way.
				if (peer != null)
					peer.Info.UpdateFrom(state);

				if (!Device.PassNames.Value) name = null;
				// The Peer and its contact are built once per id, and later changes of name or DDI
				// are not applied to it. State is overwritten on every NOTIFY, and
				// CreateMonitoredPeer picks it up.
				_peers.GetOrAdd(id, s =>
				{
					var contact = Device.CreateContact(new ContactInfo(sExt, name)
					{ InternalInfo = new ContactInfo.InternalContactInfo { Ddi = sDdi } });
				
					return new PeerState {Peer = new Peer(this, s, contact)};
				}).State = state;

			}
		}

		private class SipTelephonyFeature : TelephonyFeature<SipDevice>, IDisposable
		{
			/// <summary>
			/// Holds the tone currently playing, or null when silent; UpdateSounds replaces it.
			/// </summary>
			private AsyncLocked<PlayingSound> _sound = new AsyncLocked<PlayingSound>();

			public SipTelephonyFeature(SipDevice device) : base(device)
			{
				// Sound selection reacts to every call creation, update and removal through these
				// handlers.
				CallHub.CallCreated += CallHubOnCallCreated;
				CallHub.CallRemoved += CallHubOnCallRemoved;
			}

			/// <summary>
			/// Recomputes the sounds. If the removed call was muted, it unmutes the microphone on
			/// the UI context, because MuteInput is not tied to a call. It also stops listening to
			/// the removed call.
			/// </summary>
			private void CallHubOnCallRemoved(object sender, CallEventArgs e)
			{
				Task.Run(UpdateSounds);

				Task.Run(() =>
				{
					return Device.SipObject.ReaderLock(async sip =>
					{
						if (sip == null)
							return;
						if (e.Call.IsMuted)
						{
							await UiContext.ExecuteUiNonblockingAsync(() =>
							{
								sip.MuteInput(false);
								return Task.FromResult(true);
							});
						}
					}, false);
				});

				e.Call.Updated -= CallOnUpdated;
			}

			private void CallHubOnCallCreated(object sender, CallEventArgs e)
			{
				Task.Run(UpdateSounds);
				// Listening to Updated lets every state change of this call recompute the tone.
				e.Call.Updated += CallOnUpdated;
			}

			private void CallOnUpdated(object sender, IXRIRIX.Common.EventArgs.UpdatedEventArgs e)
			{
				Task.Run(UpdateSounds);
			}

			/// <summary>
			/// Select sound for play.
			/// Play specific sound depending on call priority.
			/// </summary>
			private Task UpdateSounds()
			{
				Logger.Trace();
				return Device.SipObject.ReaderLock(async sip =>
				{
					if (sip == null)
						return;

					// Ringback for a call without early media outranks ringing. Ringing is
					// considered only when no such ringback exists and the environment has not
					// disabled ringing sounds. For example, one call in ringback with early media
					// plus one ringing call gives the ringing tone.
					var soundType = Sounds.None;
					var playSound = false;

					if (CallHub.Calls.OfType<SipCall>().Any(a => a.CallState == CallState.Ringback && !a.ExistsEarlyMedia))
					{
						soundType = Sounds.Ringback;
						playSound = Device.PlayRingbackBoolean.Value;
					}
					// If the SIP application can play telephony call signals itself, then
					// it has to signal this by calling the ValteRel ValteRel_SDK #:SetInstanceProperty(g_hSipLib, ini::PROP_DISABLE_RINGTONE, true) method.
					else if (!UcEnvironment.SipDisableRingingSound)
					{
						if (CallHub.Calls.Any(a => a.CallState == CallState.Ringing))
						{
							soundType = Sounds.Ringing;
							playSound = Device.PlayRingingBoolean.Value;
						}
					}

					Logger.Trace($"Updating sound for {soundType} (play: {playSound})");
					// A matching tone that is already playing is kept. When a tone is chosen but
					// its branding switch is off, the current sound is returned unchanged. Only
					// when no tone is wanted at all is the playing sound stopped.
					await _sound.UpdateObject(playingSound =>
					{
						if (playSound)
						{
							if (playingSound != null && playingSound.Type == soundType)
							{
								// We're already playing requested signal
								return Task.FromResult(playingSound);
							}
					
							var audioCapability = (IAudioCapability) Platform.Current.GetCapability(PlatformCapabilityKind.Audio);
							if (audioCapability == null)
							{
								Logger.Trace("No audio capability found");

								playingSound?.Dispose();
								return Task.FromResult<PlayingSound>(null);
							}

							// Ringback plays on the headset and ringing on the ringer, taken from
							// the dynamic audio info first and then the startup audio info.
							var selectedAudioInfo = Device._dynamicAudioInfo ?? Device.LoadInfo.AudioInfo;
							var deviceId =  soundType == Sounds.Ringback
								? selectedAudioInfo?.Headset?.Key
								: selectedAudioInfo?.Ringer?.Key;

							var audioDevices = audioCapability
								.EnumerateDevices(ActiveState.Active, AudioDeviceKind.Output)
								.ToArray();

							IAudioDevice audioDevice = null;
							string defaultDeviceId = null;
							// Without a configured device, the system default output is used, or
							// else the first active output. defaultDeviceId is used only for
							// logging.
							if (deviceId.IsNullOrEmpty())
							{
								defaultDeviceId = sip.EnumeratePlayoutDevices().FirstOrDefault();
								audioDevice = audioDevices.FirstOrDefault(f => f.IsDefault)
											  ?? audioDevices.FirstOrDefault();
							}
							else
							{
								// A configured device must match an active output's EquipmentId
								// exactly; otherwise the tone stops and nothing plays.
								audioDevice = audioDevices.FirstOrDefault(f => f.EquipmentId == deviceId);
							}

							Logger.Trace(
								"Selected device is " + deviceId + ".  Sip default device: " + defaultDeviceId + "." +
								string.Format(" Matching device: {0} ({1}, {2}) (default: {3})",
									audioDevice?.Name,
									audioDevice?.Id,
									audioDevice?.EquipmentId,
									audioDevice?.IsDefault));

							if (audioDevice == null)
							{
								var deviceList = string.Join(Environment.NewLine,
									audioDevices.ToEnumerableWithNullCheck().Select(s =>
										$"Id: {s.Id} ({s.EquipmentId}) (default: {s.IsDefault})"));

								Logger.Trace(
									"Device not found: " + deviceId + ". " + Environment.NewLine +
									"Available devices: " + deviceList);

								playingSound?.Dispose();
								return Task.FromResult<PlayingSound>(null);
							}


							// The old sound is released before the new one loads, so a failure
							// after this point leaves no tone playing.
							playingSound?.Dispose();

							RawSound sound = null;

							try
							{
								sound = audioCapability.GetStandardSound(soundType);

								if (sound == null)
								{
									Logger.Trace($"Sound {soundType} not found");
									return Task.FromResult<PlayingSound>(null);
								}

								var iSound = audioDevice.LoadSound(sound);
								if (iSound == null)
								{
									Logger.Trace($"Sound {soundType} didn't load");
									return Task.FromResult<PlayingSound>(null);
								}

								iSound.Play(true);
								// The stored wrapper records the tone type for the same-type check
								// on the next update.
								return Task.FromResult(new PlayingSound(iSound, soundType));
							}
							catch (Exception e)
							{
								Logger.Trace($"Failed to initialize/play {soundType}: {e.Message}");
								throw;
							}
						}
						else
						{
							if (soundType == Sounds.None && playingSound != null)
							{
								// Need to stop playing
								Logger.Trace("Stoping sound");
								playingSound.Dispose();
								return Task.FromResult<PlayingSound>(null);
							}

							// No sound is playing and none is required
							return Task.FromResult(playingSound);
						}
					});
				}, false);
			}

			/// <summary>
			/// Create a SIP call object
			/// </summary>
			public override Call CreateCall(CallUpdateInfo info)
			{
				// UpdateSounds finds calls through OfType<SipCall>, so calls must be created here
				// to take part in sound selection.
				return new SipCall(this, info);
			}

			protected override Task<Call> InnerMakeCallAsync(PreparedNumber destination,
				DialingEndpoint dialingEndpoint, string origin = null)
			{
				return Device.SipObject.ReaderLockForResult(client =>
				{
					// The host call id returned by the client becomes the call's HostId. Other
					// handlers convert that id back with Convert.ToInt64.
					var hostCallId = client.Call(destination.DialString, Branding.Sip.UseVideoCall.Value);
					return Task.FromResult(CallHub.UpdateCall(new CallUpdateInfo(hostCallId.ToString(),
						CallState.Dialing)
					{
						Direction = CallDirection.Outgoing,
						IsCallerOwner = true,
						Called = Device.CreateContact(new ContactInfo(destination.DialString, null))
					}));
				});
			}

			/// <summary>
			/// Start a feature call (i.e GPUP)
			/// </summary>
			public override Task<Call> FeatureCall(PreparedNumber destination, DialingEndpoint dialingEndpoint)
			{
				return Device.SipObject.ReaderLockForResult(client =>
				{
					// Works like InnerMakeCallAsync, but uses the client's feature-call entry and
					// never requests video.
					var hostCallId = client.FeatureCall(destination.DialString);
					return Task.FromResult(CallHub.UpdateCall(new CallUpdateInfo(hostCallId.ToString(),
						CallState.Dialing)
					{
						Direction = CallDirection.Outgoing,
						IsCallerOwner = true,
						Called = Device.CreateContact(new ContactInfo(destination.DialString, null))
					}));
				});
			}

			/// <summary>
			/// Pickup a call
			/// </summary>
			public override async Task<Call> PickupCall(PreparedNumber destination, DialingEndpoint dialingEndpoint)
			{
				// Throws when no pickup code is configured. Otherwise it dials the pickup code
				// followed by the destination as an ordinary call. GetTel strips the same code
				// from numbers reported later.
				var info = Device.StartupInfo;

				if (string.IsNullOrEmpty(info.PickupCode))
				{
					throw new UserFriendlyException("Pickup code is empty!");
				}
				return await InnerMakeCallAsync((PreparedNumber)(info.PickupCode + destination), null);
			}

			protected override Task InnerAnswer(Call call, DialingEndpoint dialingEndpoint)
			{
				return Device.SipObject.ReaderLock(client =>
				{
					// The call is marked Connected right away, without waiting for the connected
					// event.
					client.Answer(Convert.ToInt64(call.HostId));
					CallHub.UpdateCall(new CallUpdateInfo(call.HostId, CallState.Connected));
					return Task.CompletedTask;
				});
			}

			public override Task Hangup(Call call)
			{
				return Device.SipObject.ReaderLock(client =>
				{
					try
					{
						// Ringing calls follow the RejectMethod setting: "Decline" sends 603,
						// "Busy" sends 486, "Hangup" hangs up, and "Answer" answers then hangs up.
						// Any other value sends nothing. Client errors are swallowed, and the call
						// is removed in every case.
						if (call.CallState == CallState.Ringing)
						{
							switch (Branding.Sip.RejectMethod.Value)
							{
								case "Decline":
									client.Reject(Convert.ToInt64(call.HostId), 603);
									break;
								case "Busy":
									client.Reject(Convert.ToInt64(call.HostId), 486);
									break;
								case "Hangup":
									client.Hangup(Convert.ToInt64(call.HostId));
									break;
								case "Answer":
									client.Answer(Convert.ToInt64(call.HostId));
									client.Hangup(Convert.ToInt64(call.HostId));
									break;
							}
						}
						else
						{
							client.Hangup(Convert.ToInt64(call.HostId));
						}
					}
					catch (Exception)
					{
						// ignored
					}
					
					CallHub.RemoveCallByHostId(call.HostId);
					return Task.CompletedTask;
				});
			}

			public override Task Hold(Call call)
			{
				return Device.SipObject.ReaderLock(client =>
				{
					// The call is marked Held as soon as the client call returns.
					client.Hold(Convert.ToInt64(call.HostId));
					CallHub.UpdateCall(new CallUpdateInfo(call.HostId, CallState.Held));
					return Task.CompletedTask;
				});
			}

			protected override Task InnerUnhold(Call call)
			{
				return Device.SipObject.ReaderLock(client =>
				{
					// After resuming, input mute is re-applied when the call is flagged muted, and
					// the call goes back to Connected.
					client.Unhold(Convert.ToInt64(call.HostId));
					if(call.IsMuted)
						client.MuteInput(true);
					CallHub.UpdateCall(new CallUpdateInfo(call.HostId, CallState.Connected));
					return Task.CompletedTask;
				});
			}

			public override Task Unmute(Call call)
			{
				return Device.SipObject.ReaderLock(async client =>
				{
					// MuteInput runs on the UI context and takes no call id; the flag is then
					// recorded on this call only.
					await UiContext.ExecuteUiNonblockingAsync(() =>
					{
						client.MuteInput(false);
						return Task.FromResult(true);
					});
					// CallState.Update updates only the mute flag and leaves the call's state
					// unchanged.
					CallHub.UpdateCall(new CallUpdateInfo(call.HostId, CallState.Update) { IsMuted = false });
				});
			}

			public override Task Mute(Call call)
			{
				return Device.SipObject.ReaderLock(async client =>
				{
					await UiContext.ExecuteUiNonblockingAsync(() =>
					{
						client.MuteInput(true);
						return Task.FromResult(true);
					});
					CallHub.UpdateCall(new CallUpdateInfo(call.HostId, CallState.Update) { IsMuted = true });
				});
			}

			public override Task Deflect(Call call, PreparedNumber destination)
			{
				return Device.SipObject.ReaderLock(client =>
				{
					// After deflecting, the call is removed locally; no further events are
					// awaited.
					client.Deflect(Convert.ToInt64(call.HostId), destination.DialString);
					CallHub.RemoveCallByHostId(call.HostId);
					return Task.CompletedTask;
				});
			}

			public override Task SendDigits(Call call, string digits)
			{
				return Device.SipObject.ReaderLock(client =>
				{
					client.SendDtmf(Convert.ToInt64(call.HostId), digits);
					return Task.CompletedTask;
				});
			}
			
			/// <summary>
			/// Without managed transfer, the client performs the blind transfer, optionally sending
			/// hold first per branding, and the call is removed at once. With managed transfer, the
			/// base implementation handles it.
			/// </summary>
			public override async Task TransferBlind(Call call, PreparedNumber destination, DialingEndpoint dialingEndpoint)
			{
				if (!Device.UseManagedBlindTransferBoolean.Value)
				{
					await Device.SipObject.ReaderLock(client =>
					{
						client.TransferBlind(Convert.ToInt64(call.HostId), destination.DialString, Device.SendHoldBeforeRefer.Value);
						CallHub.RemoveCallByHostId(call.HostId);
						return Task.CompletedTask;
					});
				}
				else
				{
					await base.TransferBlind(call, destination, dialingEndpoint);
				}
			}

			public override Task<Call> TransferConsult(Call call, PreparedNumber destination, DialingEndpoint dialingEndpoint)
			{
				return Device.SipObject.ReaderLockForResult(client =>
				{
					// The original call goes to HeldXfer, and the consultation call is registered
					// as a new outgoing Dialing call, which is returned.
					var hostCallId = client.TransferConsult(Convert.ToInt64(call.HostId), destination.DialString);
					CallHub.UpdateCall(new CallUpdateInfo(call.HostId, CallState.HeldXfer));

					return
						Task.FromResult(CallHub.UpdateCall(new CallUpdateInfo(hostCallId.ToString(), CallState.Dialing)
							{ Direction = CallDirection.Outgoing }));
				});
			}

			public override Task TransferComplete(Call heldcall, Call call)
			{
				return Device.SipObject.ReaderLock(client =>
				{
					// The owner's internal number is passed along. Only the held call is removed
					// here.
					client.TransferComplete(Convert.ToInt64(heldcall.HostId), Convert.ToInt64(call.HostId),
						Device.OwnerContactInt.Tel);
					CallHub.RemoveCallByHostId(heldcall.HostId);
					return Task.CompletedTask;
				});
			}

			// A SIP call offers no merge (SipCall takes it away), so there is no conference to make.
			public override Task Conference(Call heldcall, Call call) => throw new NotSupportedException();

			/// <summary>
			/// Stopping comes before disposal; disposal happens only when the sound object supports
			/// it.
			/// </summary>
			private class PlayingSound : IDisposable
			{
				public ISound Sound { get; }

				public Sounds Type { get; }

				public PlayingSound(ISound sound, Sounds type)
				{
					Sound = sound;
					Type = type;
				}

				#region Implement IDisposable

				public void Dispose()
				{
					Sound.Stop();

					(Sound as IDisposable)?.Dispose();
				}				

				#endregion
			}

			#region Implement IDisposable

			public void Dispose()
			{
				// Clearing the tone is queued on a background task, so Dispose returns before the
				// sound has stopped.
				Task.Run(() => _sound.UpdateObject(o =>
				{
					o?.Dispose();
					return Task.FromResult<PlayingSound>(null);			}));
            }

			#endregion
		}

		private class SipVideoControlFeature : Feature<SipDevice>, IVideoFeature
		{
			public SipVideoControlFeature(SipDevice p) : base(p)
			{
			}

			public void Setup(string cameraId, VideoCodecs codecs, UcSizeF resolution)
			{
			}

			public void AcceptRemoteVideo(Call call, IntPtr hWnd)
			{
			}

			public void ChangeRemoteVideoBitrate(Call call, int bitrateKbps)
			{
			}

			public void StartLocalVideo(IntPtr local)
			{
			}

			public void StopLocalVideo()
			{
			}

			public void SendVideo(Call call)
			{
			}

			public void StopVideo(Call call)
			{
			}
		}

		private class SipAudioFeature : Feature<SipDevice>, IAudioFeature
		{
			public SipAudioFeature(SipDevice device) : base(device)
			{
			}

			public Task Setup(AudioInfo info)
			{
				// Applies the audio to the current client and then stores it as dynamic audio,
				// which is reused when a rebuilt client restores its audio and when UpdateSounds
				// picks devices. With no StartupInfo, the codec string passed on is null.
				return Device.SipObject.ReaderLock(async client =>
				{
					await SetupAudioInUiThread(client, info, Device.StartupInfo?.RtpCodecs);
					Device._dynamicAudioInfo = info;
				});
			}
		}
	}
}
