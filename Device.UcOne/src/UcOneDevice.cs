/*
 * Connects the device framework to a UcOne endpoint and turns its notifications into call and
 * contact updates. Keep-alive runs CreateConnectionIfNeeded, which builds a channel inside the
 * AsyncLocked holder, waits for registration and subscribes to events; Die disconnects it.
 * OnChannelData receives each notification and either completes the pending interceptor for that
 * notification type or dispatches it through the ActionMapper to the On* handlers. The nested
 * telephony feature sends commands on the held channel under its reader lock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Device.UcOne.Client;
using Device.UcOne.Client.Dto;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Windows.Native;

namespace Device.UcOne
{
	[DeviceDescription("UcOne", DeviceType = Type, Author = "Sample Author")]
	public class UcOneDevice : DeviceBase, IDisposable
	{
		public const DeviceType Type = DeviceType.UcOne;
		private const int ConnectWaitTimeout = 10000;
		private const int MakeCallWaitTimeout = 10000;
		public const string DefaultCallId = "0";

		private readonly UcOneTelephonyFeature _telephonyFeature;
		private readonly ActionMapper _actionMapper = new ActionMapper();
		private AsyncLocked<UcOneChannel> Uc { get; } = new AsyncLocked<UcOneChannel>();
		/// <summary>
		/// There is at most one waiter per notification type. A waiting entry swallows the next
		/// notification of its type, so that notification's normal handler does not run.
		/// </summary>
		private readonly ConcurrentDictionary<Type,  TaskCompletionSource<object>>  _interceptors = new ConcurrentDictionary<Type, TaskCompletionSource<object>>();
		public UcOneDevice() : base(Type)
		{
			_telephonyFeature= new UcOneTelephonyFeature(this);
			_actionMapper
				.On<ContactPropertiesNotificationDto>(OnContactProperties)
				.On<NewCallNotificationDto>(OnNewCall)
				.On<CallStateNotificationDto>(OnCallState)
				.On<SignedOutNotificationDto>(OnSignedOut)
				.On<HeartbeatNotificationDto>(OnHearbeat);
		}

		private void OnHearbeat(HeartbeatNotificationDto obj)
		{
			Logger.Trace("");
		}

		/// <summary>
		/// Nothing awaits this async void handler, so failures from Die are caught and logged here.
		/// IsReady is cleared whether or not Die succeeds.
		/// </summary>
		private async void OnSignedOut(SignedOutNotificationDto obj)
		{
			Logger.Trace("");
			Logger.Debug("UcOne has signed out");
			try
			{
				await Die();
			}
			catch (Exception ex)
			{
				Logger.Debug("UcOne disconnect after sign-out failed: " + ex);
			}
			finally
			{
				IsReady = false;
			}
		}

		private const string FirstNameParameter = "FirstName";
		private const string LastNameParameter = "LastName";
		private const string ExtensionNumberParameter = "ExtensionNumber";
		private const string WorkPhoneParameter = "WorkPhone";

		/// <summary>
		/// Only the notification with Id 0 updates the owner contacts. A work phone without a
		/// leading plus gets the country code of the configured ExternalTel prepended: code 44 and
		/// "2071" give "+442071". Without an ExternalTel the number is left as it is.
		/// </summary>
		private void OnContactProperties(ContactPropertiesNotificationDto obj)
		{
			if (obj.Parameters.Id != 0)
			{
				return;
			}

			var firstName = obj.Parameters[FirstNameParameter];
			var lastName = obj.Parameters[LastNameParameter];
			var intNumber = obj.Parameters[ExtensionNumberParameter];
			var extNumber = obj.Parameters[WorkPhoneParameter];

			if (string.IsNullOrEmpty(extNumber) || !extNumber.StartsWith("+"))
			{
				if (!LoadInfo.ExternalTel.IsNullOrEmpty())
				{
					PhoneNumber parsed = AreaProvider.Default.CreateNumber(LoadInfo.ExternalTel, Area.UnknownArea);
					extNumber = "+" + parsed.Area.Country.PhoneCode + extNumber;
				}
			}

			OwnerContactInt = CreateContact(new ContactInfo(intNumber, $"{firstName} {lastName}", null));
			OwnerContactExt = CreateContact(new ContactInfo(extNumber, $"{firstName} {lastName}", null));
		}

		/// <summary>
		/// Writes each logged HTTP request to the data log as sent, with info and body on separate
		/// lines. OnResponse does the same for responses, as received.
		/// </summary>
		private void OnRequest(object sender, HttpClientLoggingHandler.DataEventArgs e)
		{
			DataLogger.Log(DeviceType.ToString(),DataDirection.Sent, string.Join(Environment.NewLine, e.Info, e.Content));
		}
		
		private void OnResponse(object sender, HttpClientLoggingHandler.DataEventArgs e)
		{
			DataLogger.Log(DeviceType.ToString(), DataDirection.Received, string.Join(Environment.NewLine, e.Info, e.Content));
		}

		/// <summary>
		/// Loading does no work; the connection is only ever created from KeepAliveProc.
		/// </summary>
		protected override Task<object> InnerLoad(DeviceLoadInfo cfg)
		{
			return Task.FromResult<object>(null);
		}

		/// <summary>
		/// Disconnects the held channel, if any, and disposes its Parent even when Disconnect
		/// throws. The lambda returns null, and on a null channel CreateConnectionIfNeeded builds a
		/// fresh one.
		/// </summary>
		private Task Die()
		{
			return Uc.UpdateObject(async uc =>
			{
				try
				{
					await (uc?.Disconnect() ?? Task.CompletedTask);
				}
				finally
				{
					uc?.Parent.Dispose();
				}

				return null;
			});
		}

		protected override Task InnerUnload(bool reset)
		{
			return Die();
		}

		public override IFeature GetFeature(FeatureType type)
		{
			switch (type)
			{
				case FeatureType.Telephony:
					return _telephonyFeature;
			}
			return null;

		}

		/// <summary>
		/// On any connection failure, the device is reported not ready with a Failed hook state
		/// before the exception is rethrown.
		/// </summary>
		protected override async Task KeepAliveProc(KeepAliveState arg)
		{
			try
			{
				await CreateConnectionIfNeeded();
			}
			catch
			{
				ReadyState(false, HookState.Failed);
				throw;
			}
		}
		private void RemoveInterceptor<T>()
		{
			_interceptors.TryRemove(typeof(T), out _);
		}
		/// <summary>
		/// A second waiter for the same type throws, so two overlapping outgoing calls cannot both
		/// wait for a new-call notification. Continuations run asynchronously, so SetResult in
		/// OnChannelData does not run the waiting code inline.
		/// </summary>
		private TaskCompletionSource<object> CreateInterceptor<T>()
		{
			var interceptor = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
			if (!_interceptors.TryAdd(typeof(T), interceptor))
			{
				throw new Exception("Already added");
			}


			return interceptor;

		}

		/// <summary>
		/// Reuses an existing channel. Otherwise it creates a client whose HTTP traffic goes to the
		/// data log, then opens the default channel. Data is subscribed and the registration
		/// interceptor is created before Connect, so an early registration notification is not
		/// missed.
		/// </summary>
		private Task CreateConnectionIfNeeded()
		{
			return Uc.UpdateObject(async uc2 =>
			{
				if (uc2 != null)
				{
					return uc2;
				}
				
				UcOneClient uc = new UcOneClient(HttpClientFactory.Default.CreateHttpClient(handler =>
				{
					var veh = new HttpClientLoggingHandler(handler);
					veh.Response+=OnResponse;
					veh.Request += OnRequest;
					return veh;
				}));

				UcOneChannel hub = null;
				try
				{
					hub = await uc.ConnectDefault();
					hub.Data += OnChannelData;
					var icp = CreateInterceptor<RegistrationNotificationDto>();
					try
					{
						await hub.Connect();
						// Waits, bounded by ConnectWaitTimeout, for the registration notification.
						// The interceptor is removed in the finally block so that a timed-out wait
						// does not make the next attempt's CreateInterceptor throw.
						var result_ = (RegistrationNotificationDto) await icp.Task.GetResultWithin(ConnectWaitTimeout, CancellationToken.None);
						if (result_.Parameters.Accepted == false)
						{
							throw new Exception("Not accepted");
						}
					}
					finally
					{
						RemoveInterceptor<RegistrationNotificationDto>();
					}

					// The three requests are sent concurrently, with events sent as
					// "ContactChanges,PresenceChanges,Calls". Ready is signalled only after all
					// three complete.
					await Task.WhenAll(
						hub.Api("SubscribeEvents", Parameters.BeginAdd("events",new[]{"ContactChanges","PresenceChanges","Calls"})),
						hub.Api("RequestContacts"),
						hub.Api("RequestGroups")
					);

					
					ReadyState(true, HookState.OnHook);
					return hub;
				}
				catch
				{
					hub?.Dispose();
					uc.Dispose();
					throw;
				}
			});

		}

		/// <summary>
		/// An intercepted notification goes to its waiter and is neither mapped nor logged. Unknown
		/// notifications skip mapping but are still logged raw.
		/// </summary>
		private void OnChannelData(object sender, UcOneChannel.ChannelDataEventArgs e)
		{
			var iintererceptKey = e.NotificationPacket.Notification.GetType();
			if (_interceptors.TryRemove(iintererceptKey, out var interceptor))
			{
				interceptor.SetResult(e.NotificationPacket.Notification);
				return;
			}

			if (!e.IsUnknown)
			{
				_actionMapper.MapObject(e.NotificationPacket.Notification);
			}
			DataLogger.Log(DeviceType.ToString(), DataDirection.Received,e.Raw);
		}
		private void OnCallState(CallStateNotificationDto obj)
		{
			UpdateCallFromParameters(obj.Parameters);
		}


		private void OnNewCall(NewCallNotificationDto obj)
		{
			UpdateCallFromParameters(obj.Parameters);
		}

		/// <summary>
		/// Turns call parameters into a CallHub update keyed by the full address; for
		/// "sip:100@host" the contact number is "100". A state of "closed" removes the call, and an
		/// empty state is ignored. "ringing" becomes Dialing when the call is outgoing and Ringing
		/// otherwise. Other states go through the case-insensitive StringToCallStateMap, and
		/// unknown states give None.
		/// </summary>
		private Call UpdateCallFromParameters(CallParametersDto callParams)
		{
			string otherId;
			var address = callParams.Address.Split('@')[0].StripPrefix("sip:", StringComparison.OrdinalIgnoreCase);
			var cId = callParams.Address;
			otherId = cId;
			if (callParams.State == "closed")
			{
				_telephonyFeature.CallHub.RemoveCallByHostId(otherId, true);
				return null;
			}

			if (string.IsNullOrEmpty(callParams.State))
			{
				return null;
			}

			bool isOut = callParams.Direction == "outgoing";


			var callState = callParams.State == "ringing" ? isOut ? CallState.Dialing : CallState.Ringing :
				StringToCallStateMap.GetValueOrDefault(callParams.State, CallState.None);
				
			if (callParams.State == "ringing")
			{
				if (SuppressWindow.Value)
				{
					DoSuppressWindow();
				}
			}


			Contact caller = null;
			Contact called = null;
				
			// The owner is the caller on outgoing calls and the called party on incoming ones. The
			// remote side is built from the stripped address.
			if (isOut)
			{
				caller = null;
				called = CreateContact(new ContactInfo(address));
			}
			else
			{
				caller = CreateContact(new ContactInfo(address));
				called = null;
			}

			return _telephonyFeature.CallHub.UpdateCall(new CallUpdateInfo(otherId, callState)
			{
				IsCallerOwner = isOut,
				Caller =caller,
				IsCalledOwner = !isOut,
				Called = called,
				Direction = isOut ? CallDirection.Outgoing : CallDirection.Incoming
				
			}, UpdateCallAction.AddIfNotExists);
		}

		/// <summary>
		/// Hides the first top-level window found by either class name, and does nothing if neither
		/// window exists.
		/// </summary>
		private static void DoSuppressWindow()
		{
			var hwnd = User32.FindWindow("Qt5QWindowToolSaveBits", null);
			if (hwnd == IntPtr.Zero)
			{
				hwnd = User32.FindWindow("Qt5QWindowOwnDCIcon", null);
			}

			if (hwnd == IntPtr.Zero)
			{
				return;
			}

			User32.ShowWindow(hwnd, (int)ShowWindowCmd.Hide);
		}

		private static readonly Dictionary<string, CallState> StringToCallStateMap = new Dictionary<string, CallState>(StringComparer.OrdinalIgnoreCase)
		{
			{ "closed", CallState.Disconnected },
			{ "open", CallState.Connected },
			{ "onhold", CallState.Held }
		};

		private class UcOneTelephonyFeature : TelephonyFeature<UcOneDevice>
		{
			public UcOneTelephonyFeature(UcOneDevice device) : base(device)
			{
			}

			public override Call CreateCall(CallUpdateInfo info)
			{
				return new UcOneCall(this, info);
			}
			
			/// <summary>
			/// The new-call interceptor is created before StartCommunication so the reply
			/// notification cannot arrive unseen. Because the interceptor consumes that
			/// notification, OnNewCall does not run for it, and the call is registered here
			/// instead. The destination is URL-encoded into addr.
			/// </summary>
			protected override async Task<Call> InnerMakeCallAsync(PreparedNumber destination, DialingEndpoint dialingEndpoint, string origin = null)
			{
				return await Device.Uc.ReaderLockForResult(async uc =>
				{
					var icp = Device.CreateInterceptor<NewCallNotificationDto>();
					try
					{
						await uc.Api("StartCommunication", Parameters.BeginAdd("addr", HttpUtility.UrlEncode(destination.DialString)).ThenAdd("type","VoIPCall"));
						var newCallResult = (NewCallNotificationDto) await icp.Task.GetResultWithin(MakeCallWaitTimeout, CancellationToken.None);
						return Device.UpdateCallFromParameters(newCallResult.Parameters);
					}
					finally
					{
						Device.RemoveInterceptor<NewCallNotificationDto>();
					}
				});
			}

			public override Task<Call> FeatureCall(PreparedNumber destination, DialingEndpoint dialingEndpoint)
			{
				return InnerMakeCallAsync(destination, null);
			}

			public override Task<Call> PickupCall(PreparedNumber destination, DialingEndpoint dialingEndpoint)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// The answer, hangup, hold and DTMF commands carry no call identifier, so the call
			/// argument is not used.
			/// </summary>
			protected override Task InnerAnswer(Call call, DialingEndpoint dialingEndpoint)
			{
				return Device.Uc.ReaderLock( uc => uc.Api("CallAnswer"));
			}

			public override Task Hangup(Call call)
			{
				return Device.Uc.ReaderLock(uc => uc.Api("CallHangup"));
			}
			/// <summary>
			/// Hold and unhold send the same command, with hold set to "1" or "0".
			/// </summary>
			public override Task Hold(Call call)
			{
				return Device.Uc.ReaderLock(uc => uc.Api("CallHold", Parameters.BeginAdd("hold","1")));

			}

			protected override Task InnerUnhold(Call call)
			{
				return Device.Uc.ReaderLock(uc => uc.Api("CallHold", Parameters.BeginAdd("hold","0")));

			}

			public override Task Deflect(Call call, PreparedNumber destination)
			{
				throw new NotImplementedException();
			}

			public override Task SendDigits(Call call, string digits)
			{
				return Device.Uc.ReaderLock(uc => uc.Api("CallSendDtmf", Parameters.BeginAdd("dtmf",digits)));
			}

			public override Task TransferComplete(Call heldcall, Call call)
			{
				throw new NotImplementedException();
			}

			public override Task Conference(Call heldcall, Call call)
			{
				throw new NotImplementedException();
			}

			public override Task TransferBlind(Call call, PreparedNumber destination, DialingEndpoint dialingEndpoint)
			{
				throw new NotSupportedException();

			}
		}
		
		
		/// <summary>
		/// Read once per process from branding. The string is converted by ToSafe, with true passed
		/// as the default.
		/// </summary>
		private static Lazy<bool> SuppressWindow { get; } = new Lazy<bool>(() =>
		{
			var bws = Branding.Current.TryGetStringOrDefault("UcOneSuppressWindowBoolean", null);
			return bws.ToSafe(true);
		});

		public void Dispose()
		{
		}
	}
}
