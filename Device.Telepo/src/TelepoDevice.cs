/*
 * Connects a Telepo account as a phone device. InnerLoad turns the load configuration into startup
 * info. Each keep-alive pass creates a REST client and a websocket client under one async lock if
 * none exist, then polls contact info over REST. Any failure in that pass drops and disposes the
 * connection and marks the device failed, while unload drops it as offline. Websocket messages
 * answer pings and feed call events to the telephony feature, which maps them onto the call hub.
 * The peer, call-history and telephony features run their REST requests on the current connection
 * under its reader lock.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Device.Telepo.Client;
using Device.Telepo.Client.RestDTO;
using Device.Telepo.Client.WsDTO;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;

namespace Device.Telepo
{
	[DeviceDescription("Telepo", DeviceType = DeviceType.Telepo)]
	public class TelepoDevice : DeviceBase, IDisposable
	{
		/// <summary>
		/// Values copied from DeviceLoadInfo in InnerLoad; BaseRestUrl is also parsed with new Uri
		/// for the websocket host, so it must be an absolute URL.
		/// </summary>
		class TelepoStartupInfo
		{
			public string BaseRestUrl { get; set; } = "";
			public string Password { get; set; }
			public string Login { get; set; }
			public string Domain { get; set; }
		}

		/// <summary>
		/// Owns both clients of one live session: Dispose releases both, while Die only disconnects
		/// the websocket and swallows any error from that.
		/// </summary>
		class TelepoConnectionObject : IDisposable
		{
			public TelepoConnectionObject(TelepoStartupInfo startupInfo, TelepoRestClient restClient, TelepoWsClient wsClient)
			{
				StartupInfo = startupInfo;
				RestClient = restClient;
				WsClient = wsClient;
			}

			public TelepoStartupInfo StartupInfo { get; }
			public TelepoRestClient RestClient { get; }
			public TelepoWsClient WsClient { get; }

			public async Task Die()
			{
				try
				{
					await WsClient.Disconnect();
				}
				catch { }
			}

			public void Dispose()
			{
				WsClient?.Dispose();
				RestClient?.Dispose();
			}
		}

		/// <summary>
		/// The single shared session: it is replaced only through UpdateObject, in
		/// CreateConnectionIfNeeded and DropConnection, and read through ReaderLock by the
		/// keep-alive and the features.
		/// </summary>
		AsyncLocked<TelepoConnectionObject> Connection { get; } = new AsyncLocked<TelepoConnectionObject>();

		readonly TelepoTelephonyFeature _telephonyFeature;
		readonly TelepoPeerFeature _peerFeature;
		readonly TelepoCallHistoryFeature _callHistoryFeature;

		public TelepoDevice() : base(DeviceType.Telepo)
		{
			_telephonyFeature = new TelepoTelephonyFeature(this);
			_peerFeature = new TelepoPeerFeature(this);
			_callHistoryFeature = new TelepoCallHistoryFeature(this);
		}

		/// <summary>
		/// Any feature type other than peer, call history and telephony yields null.
		/// </summary>
		public override IFeature GetFeature(FeatureType type)
		{
			switch (type)
			{
				case FeatureType.Peer:
					return _peerFeature;

				case FeatureType.CallHistory:
					return _callHistoryFeature;

				case FeatureType.Telephony:
					return _telephonyFeature;

				default:
					return null;
			}
		}

		/// <summary>
		/// Creation must come before the keep-alive request; on any exception the connection is
		/// dropped with HookState.Failed and the exception rethrown, so the next pass starts from a
		/// fresh connection.
		/// </summary>
		protected override async Task KeepAliveProc(KeepAliveState arg)
		{
			try
			{
				await CreateConnectionIfNeeded(InitialState.Cast<TelepoStartupInfo>());
				await SendKeepAlive();
			}
			catch
			{
				await DropConnection(HookState.Failed);
				throw;
			}
		}

		/// <summary>
		/// Returning null from the update replaces the stored session with none, so
		/// CreateConnectionIfNeeded builds a new one next time; the finally block disposes and
		/// reports not-ready even when the disconnect throws.
		/// </summary>
		Task DropConnection(HookState hookState)
		{
			return Connection.UpdateObject(async o =>
			{
				try
				{
					await (o?.Die() ?? Task.CompletedTask);
				}
				catch (Exception e)
				{
					Logger.Exception(e);
				}
				finally
				{
					o?.Dispose();
					ReadyState(false, hookState);
				}
				return null;
			});
		}

		/// <summary>
		/// KeepAliveProc casts InitialState to TelepoStartupInfo; Username maps to Login and Host
		/// to BaseRestUrl.
		/// </summary>
		protected override Task<object> InnerLoad(DeviceLoadInfo cfg)
		{
			return Task.FromResult<object>(new TelepoStartupInfo
			{
				Domain = cfg.Domain,
				Password = cfg.Password,
				Login = cfg.Username,
				BaseRestUrl = cfg.Host
			});
		}

		protected override Task InnerUnload(bool reset)
		{
			return DropConnection(HookState.Offline);
		}

		/// <summary>
		/// A contact-info request doubles as the keep-alive; if it throws, KeepAliveProc drops the
		/// connection.
		/// </summary>
		Task SendKeepAlive()
		{
			return Connection.ReaderLock(async r =>
			{
				await r.RestClient.GetContactInfo();
			});
		}

		/// <summary>
		/// The branding string is read once, on first use, and shared by all instances.
		/// </summary>
		static readonly Lazy<string> WebsocketUrl = new Lazy<string>(() => Branding.Current.GetString("WebsocketServerString"));

		/// <summary>
		/// An existing session is returned unchanged, so only the first call after a drop does
		/// network work.
		/// </summary>
		Task CreateConnectionIfNeeded(TelepoStartupInfo i)
		{
			return Connection.UpdateObject(async old =>
			{
				if (old != null)
					return old;

				ContactInfoDto contactInfo = null;
				TelepoRestClient restClient = null;

				try
				{
					// With a stored token the client tries contact info directly; if that throws,
					// the stored token is cleared and the loop builds another client, which then
					// receives an empty token; the loop ends once contact info is obtained.
					do
					{
						restClient = new TelepoRestClient(TelepoProvider.AccessToken, i.BaseRestUrl)
						{
							User = i.Login,
							Password = i.Password,
							Domain = i.Domain
						};

						if (restClient.Token.IsNullOrEmpty())
						{
							await restClient.Authenticate();
							contactInfo = await restClient.GetContactInfo();
						}
						else
						{
							try
							{
								contactInfo = await restClient.GetContactInfo();
							}
							catch
							{
								TelepoProvider.AccessToken = string.Empty;
							}
						}
					}
					while (contactInfo == null);
				}
				catch (Exception e)
				{
					Logger.Exception(e);
					// Exceptions from Authenticate or the first-branch request leave the loop; the
					// client is disposed and the exception rethrown to KeepAliveProc.
					restClient?.Dispose();
					throw;
				}

				TelepoWsClient wsClient = new TelepoWsClient(WebsocketUrl.Value) { MessageHandler = MessageHandler };
				try
				{
					// Only the host part of BaseRestUrl is passed, without scheme, port or path.
					await wsClient.Connect(new Uri(i.BaseRestUrl).Host, i.Login, i.Password, i.Domain);
				}
				catch (Exception e)
				{
					Logger.Exception(e);
					wsClient.Dispose();
					restClient.Dispose();
					throw;
				}

				// Trim removes the joining space when a name part is empty: an empty first name
				// gives " Lastname", trimmed to "Lastname".
				OwnerContactInt = CreateContact(new ContactInfo
				{
					Tel = contactInfo.PreferredNumber,
					DisplayName = $"{contactInfo.Firstname} {contactInfo.Lastname}".Trim(),

					InternalInfo = new ContactInfo.InternalContactInfo
					{
						Department = contactInfo.Company
					},
				});

				OwnerContactExt = CreateContact(new ContactInfo(contactInfo.PreferredNumber, $"{contactInfo.Firstname} {contactInfo.Lastname}".Trim()));
				// The device is reported ready and on hook only after both clients are connected
				// and the owner contacts exist.
				ReadyState(true, HookState.OnHook);
				return new TelepoConnectionObject(i, restClient, wsClient);
			});
		}

		/// <summary>
		/// Message types other than ping and call event are ignored.
		/// </summary>
		void MessageHandler(object obj)
		{
			switch (obj)
			{
				case PingResponseDto dto:
				{
					// The pong is sent from a thread-pool task, so the websocket handler returns
					// without waiting for the reader lock.
					Task.Run(() => Connection.ReaderLock(o =>
					{
						return o.WsClient.Pong();
					}));
					break;
				}

				case CallEventDto dto:
				{
					_telephonyFeature.ProcessCall(dto);
					break;
				}
			}
		}

		/// <summary>
		/// Only the peer feature is disposed here; the connection is released by InnerUnload
		/// through DropConnection.
		/// </summary>
		public void Dispose()
		{
			_peerFeature?.Dispose();
		}

		class TelepoPeerFeature : PeerFeature<TelepoDevice>
		{
			public TelepoPeerFeature(TelepoDevice parent) : base(parent) { }

			protected override Task<MonitorResult> InnerMonitorPeer(Peer peer)
			{
				throw new NotImplementedException();
			}

			protected override Task InnerUnmonitorPeer(Peer peer)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// The contact list is requested under the reader lock, but the result is discarded and
			/// an empty array is returned.
			/// </summary>
			public override Task<Peer[]> FetchPeers()
			{
				return Device.Connection.ReaderLockForResult(async r => {
					await r.RestClient.GetContactList();

					return (new Peer[0]);

				});
			}

			public override Task<Peer> FetchPeerById(string id)
			{
				throw new NotImplementedException();
			}
		}

		class TelepoCallHistoryFeature : CallHistoryFeature<TelepoDevice>
		{
			const string TelepoItemOutgoing = "OUTGOING_CALL";
			const string TelepoItemMissed = "MISSED_CALL";

			public TelepoCallHistoryFeature(TelepoDevice device) : base(device) { }

			/// <summary>
			/// Item types are compared case-insensitively: "OUTGOING_CALL" yields Dialed and
			/// Outgoing, and everything else yields Received and Incoming. A received "missed_call"
			/// item gets IsAnswered false. The internal owner contact is the caller of dialed items
			/// and the called party otherwise; Duration is read as seconds and StartTime converted
			/// to UTC.
			/// </summary>
			public override Task<CallHistoryItem[]> FetchCallHistory()
			{
				return Device.Connection.ReaderLockForResult(async r =>
				{
					var result = await r.RestClient.GetCommunicationLog();
					return result.CommunicationLog.HistoryItems.HistoryItem.Select(s =>
					{
						bool isOut = s.ItemType.Equals(TelepoItemOutgoing, StringComparison.OrdinalIgnoreCase);
						ItemType type = isOut ? ItemType.Dialed : ItemType.Received;

						bool missed = type == ItemType.Received && s.ItemType.Equals(TelepoItemMissed, StringComparison.OrdinalIgnoreCase);

						Contact ptr = Device.CreateContact(new ContactInfo(s.RemoteParty.Number, s.RemoteParty.DisplayName));

						Contact caller = type == ItemType.Dialed ? Device.OwnerContactInt : ptr;
						Contact called = type == ItemType.Dialed ? ptr : Device.OwnerContactInt;

						return new CallHistoryItem(this, s.ItemId)
						{
							Direction = isOut ? CallDirection.Outgoing : CallDirection.Incoming,

							IsAnswered = !missed,
							Duration = TimeSpan.FromSeconds(s.Duration),

							StartTimeUtc = s.StartTime.ToUniversalTime(),

							CalledContact = called,
							CallerContact = caller
						};
					}).ToArray();
				});
			}
		}

		class TelepoTelephonyFeature : TelephonyFeature<TelepoDevice>
		{
			const string TelepoDesktopDeviceType = "desktop";

			public TelepoTelephonyFeature(TelepoDevice device) : base(device) { }

			public override Call CreateCall(CallUpdateInfo info)
			{
				return new TelepoCall(this, info);
			}

			/// <summary>
			/// The call is placed on the "desktop" device if the server lists one; otherwise it
			/// goes to the first listed device type, and it stays "desktop" if the list is empty or
			/// its first type is empty. For example, devices "mobile" and "sip" give "mobile". No
			/// Call is returned here: the hub is updated from call events in ProcessCall.
			/// </summary>
			protected override Task<Call> InnerMakeCallAsync(PreparedNumber destination, DialingEndpoint dialingEndpoint, string origin = null)
			{
				return Device.Connection.ReaderLockForResult<Call>(async o =>
				{
					string device = TelepoDesktopDeviceType;
					CallRemoteListDto remoteList = await o.RestClient.GetCallRemoteList();

					bool HasDesktopDevice = remoteList.Devices.Device.ToEnumerableWithNullCheck().Any(d => d.DeviceType.Equals(TelepoDesktopDeviceType, StringComparison.OrdinalIgnoreCase));

					if (!HasDesktopDevice)
					{
						string firstDevice = remoteList.Devices.Device.ToEnumerableWithNullCheck().Select(d => d.DeviceType).FirstOrDefault();
						if (!firstDevice.IsNullOrEmpty())
							device = firstDevice;
					}

					await o.RestClient.MakeCall(destination.DialString, device);
					return null;
				});
			}

			public override Task<Call> FeatureCall(PreparedNumber destination, DialingEndpoint dialingEndpoint)
			{
				throw new NotImplementedException();
			}

			public override Task<Call> PickupCall(PreparedNumber destination, DialingEndpoint dialingEndpoint)
			{
				throw new NotImplementedException();
			}

			protected override Task InnerAnswer(Call call, DialingEndpoint dialingEndpoint)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// HostId is the event CallId that ProcessCall passes to the hub.
			/// </summary>
			public override Task Hangup(Call call)
			{
				return Device.Connection.ReaderLock(o =>
				{
					return o.RestClient.Hangup(call.HostId);
				});
			}

			public override Task Hold(Call call)
			{
				throw new NotImplementedException();
			}

			protected override Task InnerUnhold(Call call)
			{
				throw new NotImplementedException();
			}

			public override Task Deflect(Call call, PreparedNumber destination)
			{
				throw new NotImplementedException();
			}

			public override Task TransferComplete(Call heldcall, Call call)
			{
				throw new NotImplementedException();
			}

			public override Task Conference(Call heldcall, Call call)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// States are compared case-sensitively. "TERMINATED" removes the call before anything
			/// else is read. "EARLY" becomes Ringback for outgoing calls and Ringing otherwise.
			/// "CONFIRMED" becomes Connected, except that an event with SeqNum 1 is ignored. Every
			/// other state is ignored.
			/// </summary>
			internal void ProcessCall(CallEventDto callEventDto)
			{
				const string CallEventTerminated = "TERMINATED";
				const string CallEventEarly = "EARLY";
				const string CallEventConfirmed = "CONFIRMED";
				const string CallDirectionOutgoing = "OUTGOING";

				string hostId = callEventDto.CallId;

				if (callEventDto.State == CallEventTerminated)
				{
					CallHub.RemoveCallByHostId(hostId);
					return;
				}

				bool isOutgoing = callEventDto.Direction == CallDirectionOutgoing;

				CallState callState = CallState.None;

				switch (callEventDto.State)
				{
					case CallEventEarly:
					{
						callState = isOutgoing ? CallState.Ringback : CallState.Ringing;
						break;
					}

					case CallEventConfirmed:
					{
						if (callEventDto.SeqNum == 1)
							return;

						callState = CallState.Connected;
						break;
					}

					default:
						return;
				}

				// After StripPrefix with "sip:" and SplitLeft with "@", the encoded "%2b" becomes
				// "+"; Replace is case-sensitive, so "%2B" stays as it is.
				string TelepoC2Tel(string str) => str.StripPrefix("sip:")
				                                     .SplitLeft("@")
				                                     .Replace("%2b", "+");


				string tel1 = TelepoC2Tel(callEventDto.LocalNumber);
				string tel2 = TelepoC2Tel(callEventDto.RemoteNumber);

				// On outgoing calls the local number is the caller; on incoming calls the remote
				// number is the caller.
				string callerStr = isOutgoing ? tel1 : tel2;
				string calledStr = isOutgoing ? tel2 : tel1;

				Contact caller = Device.CreateContact(new ContactInfo(callerStr));
				Contact called = Device.CreateContact(new ContactInfo(calledStr));

				CallHub.UpdateCall(new CallUpdateInfo(hostId, callState)
				{
					Caller = caller,
					Called = called
				});
			}
		}
	}
}
