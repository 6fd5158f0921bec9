/*
 * Runs a device over an XSI CTI connection. A keep-alive loop creates the client and event channel
 * when none exists, checks the client's heartbeat and refreshes subscriptions. The telephony,
 * peer, call history and agent features send their requests through the same connection object.
 * That object is held in an AsyncLocked holder, and most requests pass XsiExceptionHandler with
 * them. On an unauthorized failure the handler erases the password, disconnects the client and
 * clears the holder. Connection setup replaces the subscription manager, loads the user profile
 * and, when call center is enabled, initializes the agent feature before the device is marked
 * ready.
 */
using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Device.Xsi.Client;
using Device.Xsi.Client.Cti;
using Device.Xsi.Client.Cti.Exceptions;
using Device.Xsi.Client.EventArgs;
using Device.Xsi.Extensions;
using IXRIRIX.Common;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Utils;
using Call = IXRIRIX.Common.Device.Call;
using CallCenter = Device.Xsi.Client.CallCenter;

namespace Device.Xsi
{
    [DeviceDescription("XSI-CTI", DeviceType = CtiXsiDevice.Type, Author = "Ivan Petrov")]
    public class CtiXsiDevice : XsiDevice, IDisposable
    {
	    /// <summary>
	    /// Bundles everything tied to one live connection: the client, its event channel, the
	    /// startup info that built it, and the profile loaded after connecting. The holder keeps
	    /// one of these at a time, so dropping it discards all four together.
	    /// </summary>
	    private class CtiXsiObject
	    {
		    public XsiCtiClient Client { get; }
		    public XsiCtiChannel Channel { get; }
		    public СtiXsiStartupInfo StartupInfo { get; }
		    /// <summary>
		    /// Set right after construction in CreateConnectionIfNeeded and read by the agent
		    /// feature's GetUser to choose enterprise or group directories.
		    /// </summary>
		    public Profile Profile { get; set; }
		    
		    public CtiXsiObject(XsiCtiClient client, XsiCtiChannel channel, СtiXsiStartupInfo info)
		    {
			    Client = client;
			    Channel = channel;
			    StartupInfo = info;
		    }
	    }

	    public new const DeviceType Type = DeviceType.XsiCti;

		public const int KeepAliveCheckTimeout = 60000;
		/// <summary>
		/// Added to the on-exception delay after each failed keep-alive iteration. It is declared
		/// before KeepAliveInterval, which is allowed for constants.
		/// </summary>
		private const int KeepAliveIntervalOnExceptionIncrement = KeepAliveInterval;
		private const int KeepAliveIntervalOnExceptionMaxValue = 300000;
		private const int KeepAliveInterval = 30000;
		
		private readonly CtiTelephonyFeature _telephonyFeatures;
		private readonly CtiPeerFeature _peerFeature;
		private readonly CtiCallHistoryFeature _callHistoryFeature;
		private readonly CtiAgentFeature _agentFeature;
		/// <summary>
		/// Becomes true after the first successful connection, so only later connections are
		/// tracked as reconnects.
		/// </summary>
		private bool _wasConnected = false;
		
		/// <summary>
		/// Holds the current connection object, or null while disconnected. It is shared by the
		/// device and all four nested features.
		/// </summary>
		private AsyncLocked<CtiXsiObject> Cti { get; } = new AsyncLocked<CtiXsiObject>();
	    /// <summary>
	    /// Set by XsiExceptionHandler and never cleared here, so every keep-alive iteration after
	    /// an unauthorized failure throws at once.
	    /// </summary>
	    private bool _passwordHasBeenChanged;

	    public CtiXsiDevice() : base(Type)
	    {
		    _telephonyFeatures = new CtiTelephonyFeature(this);
		    _peerFeature = new CtiPeerFeature(this);
		    _callHistoryFeature = new CtiCallHistoryFeature(this);
		    _agentFeature = new CtiAgentFeature(this);
		}
		
	    /// <summary>
	    /// Serves the four CTI-specific features from fields created in the constructor. Any other
	    /// feature type falls through to the base device.
	    /// </summary>
	    public override IFeature GetFeature(FeatureType type)
	    {
		    switch (type)
		    {
			    case FeatureType.Telephony:
				    return _telephonyFeatures;
			    case FeatureType.Peer:
				    return _peerFeature;
			    case FeatureType.CallHistory:
				    return _callHistoryFeature;
			    case FeatureType.Agent:
					return _agentFeature;
			}

		    return base.GetFeature(type);
	    }

		/// <summary>
		/// Passed alongside nearly every request. Returning null after dropping the client clears
		/// the held connection object; returning the old object leaves it in place for any other
		/// failure. Both an HTTP 401 response and an authoritative Unauthorized failure count as a
		/// password problem.
		/// </summary>
		private async Task<CtiXsiObject> XsiExceptionHandler(CtiXsiObject old, Exception arg)
		{
			var unathorized = arg.FindException<HttpResponseException>();
			var authoritative = arg.FindException<AuthoritiveFailureException>();
			if ((unathorized != null && unathorized.StatusCode == System.Net.HttpStatusCode.Unauthorized)
				|| (authoritative != null && authoritative.Failure == AuthoritiveFailureException.FailureType.Unauthorized))
			{
				//terminate and reconnect
				_passwordHasBeenChanged = true;
				ErasePassword();
				await DropClient(old);
				// Runs the keep-alive procedure early so it sees the flag and terminates without
				// waiting a full interval.
				ForceKeepAlive();
				return null;
			}

			return old;
		}

		/// <summary>
		/// FixUserId adapts the caller's id to the form this connection's startup info expects
		/// before asking the client for the call list.
		/// </summary>
		protected override Task<Calls> GetCalls(string userId)
		{
			return Cti.UpdateObjectForResultOnException(o =>
			{
				var id = o.StartupInfo.FixUserId(userId);
				return o.Client.GetCalls(id);
			}, XsiExceptionHandler);
		}
		
		/// <summary>
		/// Returns false instead of failing when there is no live client.
		/// </summary>
		protected override Task<bool> CallCenterRequest(CallCenter cc)
		{
			return Cti.UpdateObjectForResultOnException(async o =>
			{
				if (o?.Client == null)
					return false;

				await o.Client.CallCenterRequest(cc);
				return true;
			}, XsiExceptionHandler, false);
		}

		/// <summary>
		/// One keep-alive iteration: connect if needed, verify the heartbeat, then refresh
		/// subscriptions. Any failure drops the connection and raises the retry delay. The
		/// TerminateKeepAliveException thrown at the start is also caught below, so the connection
		/// is dropped before it is rethrown.
		/// </summary>
		protected override async Task KeepAliveProc(KeepAliveState arg)
	    {
		    СtiXsiStartupInfo info = (СtiXsiStartupInfo) InitialState;
			arg.NextIterationDelay = KeepAliveInterval;
			try
		    {
			    if (_passwordHasBeenChanged)
				    throw new TerminateKeepAliveException("Unauthorized, because the password has been changed");
			    
			    // On a fresh connection the retry delay is reset and the user's own peer
			    // subscription is made, before the heartbeat check runs.
			    if (await CreateConnectionIfNeeded(info, arg.CancellationToken))
			    {
					arg.NextIterationDelayOnException = KeepAliveInterval;
					await _peerFeature.InitialSubscription(info.Username);
			    }
				
			    await Cti.UpdateObjectOnException(o =>
			    {
				    if (o != null)
				    {
					    // For example, with a last keep-alive 61 seconds ago, 61000 > 60000
					    // throws. If that exception comes out of the holder call, the catch below
					    // marks the device offline.
					    if ((DateTime.Now - o.Client.LastKeepAlive).TotalMilliseconds > KeepAliveCheckTimeout)
						    throw new Exception("Heartbeat exceeded!");
				    }

				    return Task.CompletedTask;
			    }, XsiExceptionHandler, false);

				await UpdateSubscriptions();
		    }
			catch (Exception ex)
		    {
				await DropConnection(HookState.Offline);

				// This check looks for BadStatusCodeException with 401, while XsiExceptionHandler
				// looks for HttpResponseException. Unauthorized errors of either kind end the
				// loop, one way or the other.
				var unathorized = ex.FindException<BadStatusCodeException>();
				var authoritative = ex.FindException<AuthoritiveFailureException>();
				
			    if ((unathorized != null && unathorized.StatusCode == 401) 
				    || (authoritative != null && authoritative.Failure == AuthoritiveFailureException.FailureType.Unauthorized))
			    {
					ErasePassword();
				    throw new TerminateKeepAliveException("Unauthorized", unathorized);
			    }

				// Grows the delay in 30000 ms steps. Starting from the reset value of 30000, nine
				// straight failures give 300000, after which the condition is false and the delay
				// stays there. The unauthorized path above leaves before this point.
				if (arg.NextIterationDelayOnException < KeepAliveIntervalOnExceptionMaxValue)
					arg.NextIterationDelayOnException += KeepAliveIntervalOnExceptionIncrement;

				throw;
		    }
	    }
		
		/// <summary>
		/// Returns (false, null) when disconnected. A BadStatusCodeException from the server is
		/// reported as success with no Subscription object.
		/// </summary>
		protected override Task<Tuple<bool, Subscription>> SubscribeUser(string hostId, EventPackage ep, bool isSelf)
		{
			return Cti.UpdateObjectForResultOnException(async o =>
			{
				try
				{
					if (o == null)
						return Tuple.Create(false, (Subscription)null);

					var sub = await o.Channel.AddSubscription(o.StartupInfo.FixUserId(hostId), ep, CancellationToken.None, SubscriptionExpiresIn, isSelf);
					return Tuple.Create(true, sub);
				}
				catch (BadStatusCodeException)
				{
					//возможно это дубликат - тогда ошибки нету
					return Tuple.Create(true, (Subscription)null);
				}
			}, XsiExceptionHandler, false);
		}

		protected override Task UnsubscribeUser(XsiSubscriptionManager.SubscriptionItem item)
		{
			return Cti.UpdateObjectOnException(o => o.Channel.DeleteSubscription(o.StartupInfo.FixUserId(item.HostId), item.EventPackage, item.SubscriptionId, CancellationToken.None, item.IsSelf), XsiExceptionHandler);
		}

		protected override Task<object> FetchService(string name, Type responseType)
		{
			return Cti.UpdateObjectForResultOnException(o => o.Client.FetchService(name, responseType), XsiExceptionHandler);
		}

		protected override Task UpdateService(string name, object payload)
		{
			return Cti.UpdateObjectOnException(o => o.Client.UpdateService(name, payload), XsiExceptionHandler);
		}

		protected override Task AddService(string name, object payload)
		{
			return Cti.UpdateObjectOnException(o => o.Client.AddService(name, payload), XsiExceptionHandler);
		}

		protected override Task DeleteService(string name)
		{
			return Cti.UpdateObjectOnException(o => o.Client.DeleteService(name), XsiExceptionHandler);
		}

		protected override Task<Subscription> UpdateSubscription(XsiSubscriptionManager.SubscriptionItem item)
		{
			// Unlike the other requests, this one runs under the reader lock with no exception
			// handler, so an unauthorized failure here does not drop the client.
			return Cti.ReaderLockForResult(o => o.Channel.UpdateSubscription(o.StartupInfo.FixUserId(item.HostId), item.EventPackage, item.SubscriptionId, CancellationToken.None, 660, item.IsSelf));
		}

		/// <summary>
		/// The subscription manager is emptied under its writer lock first, and only the items it
		/// held are deleted on the server. With no connection, neither happens. All failures are
		/// swallowed.
		/// </summary>
		protected override async Task ClearAllSubscriptions()
		{
			try
			{
				await Cti.UpdateObjectOnException(async o =>
					{
						if (o == null)
							return;
						
						foreach (var s in await SubscriptionManager.WriterLockForResult(w => Task.FromResult(w.Clear()), true))
						{
							await o.Channel.DeleteSubscription(o.StartupInfo.FixUserId(s.HostId), s.EventPackage, s.SubscriptionId, CancellationToken.None, s.IsSelf);
						}
					}, XsiExceptionHandler, false);
			}
			catch
			{
				/*ignore*/
			}
		}

		/// <summary>
		/// Detaches callbacks and logging handlers before disconnecting, so a client that is
		/// shutting down cannot enqueue subscriptions or log traffic. Disconnect errors are ignored
		/// because the client is being discarded anyway.
		/// </summary>
		private async Task DropClient(CtiXsiObject o)
		{
			if (o?.Client == null)
				return;
			
			o.Client.OnSubscription = null;
			o.Client.OnChannelTerminated = null;
			o.Client.Received -= OnReceived;
			o.Client.Sent -= OnSent;
			try
			{
				await o.Client.Disconnect();
			}
			catch
			{
				/*ignore*/
			}
		}
		
		/// <summary>
		/// Returning null from the update clears the holder before the base class applies the new
		/// hook state.
		/// </summary>
		protected override async Task DropConnection(HookState hs)
		{
			await Cti.UpdateObject(async o =>
			{
				await DropClient(o);
				return null;
			});

			await base.DropConnection(hs);
		}

		protected override async Task<object> InnerLoad(DeviceLoadInfo cfg)
		{
			return await СtiXsiStartupInfo.Create(cfg);
		}

		/// <summary>
		/// The result is true only when a new connection was built. An existing one is kept as is,
		/// and false is returned. On failure the client is disconnected and the original exception
		/// is rethrown with its stack trace preserved. The holder object is set only on success.
		/// </summary>
		private Task<bool> CreateConnectionIfNeeded(СtiXsiStartupInfo info, CancellationToken ct)
		{
			return Cti.UpdateObjectForResult(async oldCti =>
			{
				if (oldCti != null)
					return Tuple.Create(false, oldCti);

				// The host is chosen afresh on every attempt, so repeated failures move through
				// the hosts the startup info offers.
				var host = info.GetNextHost();
				Logger.Debug($"Trying to create connection to {host}:{info.Port} for username: {info.Username}");
				
				XsiCtiClient cti = null;
				CtiXsiObject newCti = null;
				
				try
				{
					if (_wasConnected)
						Analyst.Current.TrackEvent("Device.Reconnected");
					
					// The CTI client is configured here: its server, credentials and application
					// ids, its subscription callback, and a channel-terminated callback.
					cti = new XsiCtiClient
					{
						Host = host,
						Port = info.Port,
						Username = info.Username,
						Password = info.Password,
						Actions = info.Actions,
						Events = info.Events,
						Secure = info.Secure,
						PrimaryApplicationId = GetApplicationId(true),
						SecondaryApplicationId = GetApplicationId(false),
						OnSubscription = (subscr) => EnqueueSubscription(subscr),
						OnChannelTerminated = cte => Task.Run(async () => //https://developers.broadsoft.com/documentation/developer/108159324?page=4#s-44bfb7d6-5bcb-4a98-9d73-f3d657f9fa75-LinkChannelRelease
						{
							// Started with Task.Run, so the channel-terminated callback returns
							// without awaiting the teardown and the following keep-alive.
							await DropConnection(HookState.Offline);
							ForceKeepAlive();
						})
					};

					cti.Received += OnReceived;
					cti.Sent += OnSent;

					// A new, empty subscription manager replaces the old one before connecting.
					// Subscriptions from a previous connection are not carried over.
					await SubscriptionManager.UpdateObject(_ => Task.FromResult(new XsiSubscriptionManager()));
					await cti.ConnectAsync();

					Logger.Debug("Connection established!");

					var profile = await cti.GetProfile(ct);

					UpdateOwnerContactFromProfile(profile, info);

					// The three call center requests start together. WaitSilent keeps a failure
					// from ending Task.WhenAll early, so each task is inspected on its own
					// afterwards.
					if (UcEnvironment.IsCallCenterEnabled)
					{
						var aCallCenter = cti.FetchServiceAs<CallCenter>("callcenter", CancellationToken.None);
						var aUnavailableCodes = profile.IsEnterprise
							? cti.GetEnterpriseUnavailableCodes(profile.details.groupId, profile.details.serviceProvider.Value, CancellationToken.None)
							: cti.GetServiceProviderUnavailableCodes(profile.details.groupId, profile.details.serviceProvider.Value, CancellationToken.None);
						var aSupervisors = cti.GetSupervisors();

						await Task.WhenAll(
							TaskUtils.WaitSilent(() => aCallCenter),
							TaskUtils.WaitSilent(() => aUnavailableCodes),
							TaskUtils.WaitSilent(() => aSupervisors));

						// The agent feature needs the call center service itself. Unavailable
						// codes and supervisors are optional and are passed as null when their
						// request faulted.
						if (aCallCenter.Exception == null)
						{
							var cc = aCallCenter.Result;
							var auc = aUnavailableCodes.IsFaulted ? null : aUnavailableCodes.Result;
							var s = aSupervisors.IsFaulted ? null : aSupervisors.Result;
							_agentFeature.Initialize(cc, info, auc, s);
						}
						else
							Logger.Warning(
								$"Call center feature is missing: {aCallCenter.Exception.Message}");
					}

					// Each connection opens its event channel under a new GUID. The device is
					// reported ready, on hook, only after the channel exists.
					var ch = await cti.AddChannelAsync(System.Guid.NewGuid().ToString(), ct);
					newCti = new CtiXsiObject(cti, ch, info) { Profile = profile };
					ReadyState(true, HookState.OnHook);
				}
				catch (Exception ex)
				{
					Logger.Exception(ex);

					await cti.Disconnect();

					ExceptionDispatchInfo.Capture(ex).Throw();
				}

				_wasConnected = true;
				return Tuple.Create(true, newCti);
			}, null);
		}

	    /// <summary>
	    /// Both traffic handlers forward raw buffers to the data logger, tagged by direction and
	    /// device type.
	    /// </summary>
	    private void OnSent(object sender, CtiDataEventArgs e)
	    {
		    DataLogger.Log(DeviceType.ToString(), DataDirection.Sent, e.Buffer, e.Encoding);
	    }
	    
	    private void OnReceived(object sender, CtiDataEventArgs e)
	    {
		    DataLogger.Log(DeviceType.ToString(), DataDirection.Received, e.Buffer, e.Encoding);
	    }
		
	    /// <summary>
	    /// Only the peer feature is disposed here, after the base device.
	    /// </summary>
	    public override void Dispose()
	    {
		    base.Dispose();
		    _peerFeature?.Dispose();
	    }
		
	    
	    private class CtiAgentFeature : XsiAgentFeature<CtiXsiDevice>
	    {
		    public CtiAgentFeature(CtiXsiDevice p) : base(p)
		    {
		    }

		    /// <summary>
		    /// The agent feature's requests all go through the parent device's shared connection
		    /// and its exception handler.
		    /// </summary>
		    public override Task RequestAssistance()
		    {
			    return Device.Cti.UpdateObjectOnException(o => o.Client.RequestAssistance(), Device.XsiExceptionHandler);
		    }

		    /// <summary>
		    /// Asks the directory mode's directory for one entry starting at offset 0, filtered by
		    /// the adjusted user id. First throws when the directory returns no users.
		    /// </summary>
		    protected override Task<UserAdditionalEnterpriseGroupDetails> GetUser(string userId)
		    {
			    return Device.Cti.UpdateObjectForResultOnException(async cti =>
			    {
				    var prof = cti.Profile;

				    var extras = DictionaryUtils.CreateStringDictionaryAndAdd("userId", cti.StartupInfo.FixUserId(userId));

				    var dir = prof.DirectoryMode == DirectoryMode.Enterprise ? 
					    await cti.Client.GetEnterpriseDirectories(CancellationToken.None, 0, 1, extras) : 
					    await cti.Client.GetGroupDirectories(CancellationToken.None, 0, 1, extras);

				    return dir.Users.First();
			    }, Device.XsiExceptionHandler);
		    }

		    protected override Task<ACDDNIS> GetAcdDnis(string userId)
		    {
			    return Device.Cti.UpdateObjectForResultOnException(cti => cti.Client.GetAcdDnis(cti.StartupInfo.FixUserId(userId)), Device.XsiExceptionHandler);
		    }

		    protected override Task<ACDCallDispostionCodes> GetDispositionCodes(string userId)
		    {
			    return Device.Cti.UpdateObjectForResultOnException(cti => cti.Client.GetDispositionCodes(cti.StartupInfo.FixUserId(userId)), Device.XsiExceptionHandler);
		    }
	    }

	    private class CtiCallHistoryFeature : XsiCallHistoryFeature<CtiXsiDevice>
	    {
		    public CtiCallHistoryFeature(CtiXsiDevice device) : base(device)
		    {
		    }

		    protected override Task<CallLogs> InnerFetchCallHistory()
			{
				return Device.Cti.UpdateObjectForResultOnException(o => o.Client.GetCallLogs(),
					Device.XsiExceptionHandler);
			}
	    }

	    private class CtiTelephonyFeature : XsiTelephonyFeature<CtiXsiDevice>
	    {
		    public CtiTelephonyFeature(CtiXsiDevice device) : base(device)
		    {
		    }
		    
		    /// <summary>
		    /// Only numbers starting with "+" are rewritten, into a dial string for the device's
		    /// area. Null, empty and other numbers pass through unchanged.
		    /// </summary>
		    private string FixNumberWithPlus(string number)
		    {
			    if (number.IsNullOrEmpty())
				    return number;
			    
			    if (number.StartsWith("+", StringComparison.OrdinalIgnoreCase))
			    {
				    var n = AreaProvider.Default.CreateNumber(number, Device.Area);
				    return n.DialString;
			    }

			    return number;
		    }

			protected override Task InnerSetPreferredEndpoint(DialingEndpoint e)
			{
				return Device.Cti.UpdateObjectOnException(o => o.Client.SetPreferredEndpoint(e?.LineId), Device.XsiExceptionHandler);
			}

			public override Task SetOutcome(string outcome, Call call = null)
			{
				return Device.Cti.UpdateObjectOnException(o => o.Client.SetDispositionCode(outcome, call?.HostId), Device.XsiExceptionHandler);
			}

		    public override Task TransferBlind(Call call, PreparedNumber destination, DialingEndpoint dialingEndpoint)
		    {
			    return Device.Cti.UpdateObjectOnException(o => o.Client.BlindTransfer(call.HostId, FixNumberWithPlus(destination.DialString)), Device.XsiExceptionHandler);
		    }

			protected override async Task<Call> InnerInnerMakeCallAsync(PreparedNumber destination, DialingEndpoint dialingEndpoint, string origin = null)
			{
				// The endpoint id has the form "kind:id". The kinds "RemoteOffice" and "xsi" blank
				// the first part, and "FlexibleSeatingGuest" blanks the second. For example,
				// "xsi:123" becomes ["", "123"], and "FlexibleSeatingGuest:abc" becomes
				// ["FlexibleSeatingGuest", ""].
				var localIds = dialingEndpoint.Id.Split(':');
				
				if (localIds[0] == "RemoteOffice" || localIds[0] == "xsi")
					localIds[0] = "";
				
				if (localIds[0] == "FlexibleSeatingGuest")
					localIds[1] = "";
				
				// The call id returned by Dial is registered right away as an outgoing call in the
				// Dialing state, with the owner as caller.
				var info =
					await Device.Cti.UpdateObjectForResultOnException(o => o.Client.Dial(FixNumberWithPlus(destination.DialString), localIds.Optional(0), localIds.Optional(1), FixNumberWithPlus(origin)), Device.XsiExceptionHandler);
				//wait for callId
					
				return base.CallHub.UpdateCall(new CallUpdateInfo(info.callId, CallState.Dialing)
				{
					Direction = CallDirection.Outgoing,
					Called = Device.CreateContact(new ContactInfo(destination.DialString)),
					Caller = Device.OwnerContactInt
				}, UpdateCallAction.AddIfNotExists);
			}

		    /// <summary>
		    /// Registers the picked-up call as incoming and already connected, keyed by the id the
		    /// pickup request returns.
		    /// </summary>
		    public override async Task<Call> PickupCall(PreparedNumber destination, DialingEndpoint dialingEndpoint)
		    {
			    var info =
				    await Device.Cti.UpdateObjectForResultOnException(o =>
						o.Client.DirectedCallPickup(FixNumberWithPlus(destination.DialString)), Device.XsiExceptionHandler);
			    //wait for callId
				return base.CallHub.UpdateCall(new CallUpdateInfo(info.callId, CallState.Connected)
				{
					Direction = CallDirection.Incoming
				});
		    }

		    /// <summary>
		    /// Talk is used both to answer here and to resume a held call in InnerUnhold.
		    /// </summary>
		    protected override Task InnerAnswer(Call call, DialingEndpoint dialingEndpoint)
		    {
			    return Device.Cti.UpdateObjectOnException(o => o.Client.Talk(call.HostId), Device.XsiExceptionHandler);
			}

		    /// <summary>
		    /// The call is dropped from the hub only when release fails, and the error is still
		    /// rethrown. After a successful release, the hub is left as it is.
		    /// </summary>
		    public override async Task Hangup(Call call)
		    {
				try
				{
					await Device.Cti.UpdateObjectOnException(o => o.Client.ReleaseCall(call.HostId), Device.XsiExceptionHandler);
				}
				catch
				{
					//вылетает ошибка типа callId не найден; нам нужно удалить айдишник в любом случае
					base.CallHub.RemoveCallByHostId(call.HostId);
					throw;
				}
		    }

		    public override Task Hold(Call call)
		    {
			    return Device.Cti.UpdateObjectOnException(o => o.Client.HoldCall(call.HostId), Device.XsiExceptionHandler);
		    }

		    /// <summary>
		    /// Only a failure with no XsiException inside removes the call. An XsiException leaves
		    /// the call in the hub, and the error is rethrown either way.
		    /// </summary>
		    protected override async Task InnerUnhold(Call call)
		    {
			    try
			    {
					await Device.Cti.UpdateObjectOnException(o => o.Client.Talk(call.HostId), Device.XsiExceptionHandler);
				}
			    catch (Exception ex)
			    {
				    var xex = ex.FindException<XsiException>();
				    if (xex == null)
				    {
					    //точно звонка нету
						base.CallHub.RemoveCallByHostId(call.HostId);
				    }

				    throw;
			    }
		    }

		    /// <summary>
		    /// Deflect uses the same blind transfer as TransferBlind, including the "+" number
		    /// rewrite.
		    /// </summary>
		    public override Task Deflect(Call call, PreparedNumber destination)
		    {
			    return Device.Cti.UpdateObjectOnException(o => o.Client.BlindTransfer(call.HostId, FixNumberWithPlus(destination.DialString)), Device.XsiExceptionHandler);
		    }

		    public override Task SendDigits(Call call, string digits)
		    {
			    return Device.Cti.UpdateObjectOnException(o => o.Client.TransmitDtmf(call.HostId, digits), Device.XsiExceptionHandler);
		    }

		    /// <summary>
		    /// Transfer and conference both take the held call first and the active call second.
		    /// </summary>
		    public override Task TransferComplete(Call heldcall, Call call)
		    {
			    return Device.Cti.UpdateObjectOnException(o => o.Client.ConsultTransfer(heldcall.HostId, call.HostId), Device.XsiExceptionHandler);
			}

		    public override Task Conference(Call heldcall, Call call)
		    {
			    return Device.Cti.UpdateObjectOnException(o => o.Client.Conference(heldcall.HostId, call.HostId), Device.XsiExceptionHandler);
			}

		    public override Task RecordSuspend(Call call)
		    {
			    return Device.Cti.UpdateObjectOnException(o => o.Client.PauseRecording(call.HostId), Device.XsiExceptionHandler);
			}

		    public override Task RecordResume(Call call)
		    {
			    return Device.Cti.UpdateObjectOnException(o => o.Client.ResumeRecording(call.HostId), Device.XsiExceptionHandler);
			}
		}
		
		private class CtiPeerFeature : XsiPeerFeature<CtiXsiDevice>
	    {
		    public CtiPeerFeature(CtiXsiDevice p) : base(p)
		    {
		    }

		    protected override Task InnerPostBusyLampField(BusyLampField blf)
		    {
			    return Device.Cti.UpdateObjectOnException(o => o.Client.PostBusyLampField(blf, CancellationToken.None), Device.XsiExceptionHandler);
		    }

		    protected override Task<BusyLampField> InnerGetBusyLampField()
		    {
			    return Device.Cti.UpdateObjectForResultOnException(o => o.Client.GetBusyLampField(CancellationToken.None), Device.XsiExceptionHandler);
		    }

		    /// <summary>
		    /// Pages through the directory that matches the device's directory mode, filtered by
		    /// the user id as given. Modes other than Enterprise and Group throw
		    /// NotSupportedException.
		    /// </summary>
		    protected override Task<IXsiGroup> InnerFetchPeersPage(string userId, int start, int count)
		    {
			    return Device.Cti.UpdateObjectForResultOnException<IXsiGroup>(async o =>
			    {
				    var mode = Device.DirectoryMode;
					var dir = mode == DirectoryMode.Enterprise
					    ? await o.Client.GetEnterpriseDirectories(CancellationToken.None, start, count, DictionaryUtils.CreateStringDictionaryAndAdd("userId", userId))
					    : (mode == DirectoryMode.Group ? await o.Client.GetGroupDirectories(CancellationToken.None, start, count, DictionaryUtils.CreateStringDictionaryAndAdd("userId", userId)) : throw new NotSupportedException(mode.ToString()));

					return dir;
				}, Device.XsiExceptionHandler);
		    }

		    /// <summary>
		    /// Same mode switch as paging, but with offset, count and filter taken from the search
		    /// parameters.
		    /// </summary>
		    protected override Task<IXsiGroup> InnerSearchPeers(SearchParameters p)
		    {
			    return Device.Cti.UpdateObjectForResultOnException<IXsiGroup>(async o =>
			    {
				    var mode = Device.DirectoryMode;
				    var dir = mode == DirectoryMode.Enterprise ? 
					    await o.Client.GetEnterpriseDirectories(CancellationToken.None, p.Offset, p.Count, p.ToXsiFilter()) : 
					    (mode == DirectoryMode.Group ? await o.Client.GetGroupDirectories(CancellationToken.None, p.Offset, p.Count, p.ToXsiFilter()) : throw new NotSupportedException(mode.ToString()));

					return dir;
				}, Device.XsiExceptionHandler);
			}
		}
	}
}
