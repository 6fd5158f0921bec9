using System;
using System.Linq;
using System.Threading.Tasks;
using Device.Xsi.Client;
using IXRIRIX.Common;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Utils;

namespace Device.Xsi
{
    // What the XSI devices (HTTP and CTI) share: the owner from the user profile, the event subscriptions (the owner's
    // own and those of monitored peers) and the translation of their call events into the call hubs.
    public abstract class XsiDevice : DeviceBase
    {
        protected const int SubscriptionExpiresIn = 3600;
        private const int SubscriptionRenewBefore = 600;

        private readonly XsiProfileSettingsFeature _profileSettingsFeature;
        private readonly string[] _applicationIds = { Guid.NewGuid().ToString(), Guid.NewGuid().ToString() };
        private Task _eventQueue = Task.CompletedTask;

        protected XsiDevice(DeviceType deviceType) : base(deviceType)
        {
            _profileSettingsFeature = new XsiProfileSettingsFeature(this);
        }

        public DirectoryMode DirectoryMode { get; private set; } = DirectoryMode.Group;
        public string OwnerUserId { get; private set; }
        protected AsyncLocked<XsiSubscriptionManager> SubscriptionManager { get; } = new AsyncLocked<XsiSubscriptionManager>(new XsiSubscriptionManager());

        public override IFeature GetFeature(FeatureType type) => type == FeatureType.ProfileSettings ? _profileSettingsFeature : null;

        protected abstract Task<Calls> GetCalls(string userId);
        protected abstract Task<bool> CallCenterRequest(Client.CallCenter cc);
        protected abstract Task<Tuple<bool, Subscription>> SubscribeUser(string hostId, EventPackage ep, bool isSelf);
        protected abstract Task UnsubscribeUser(XsiSubscriptionManager.SubscriptionItem item);
        protected abstract Task<Subscription> UpdateSubscription(XsiSubscriptionManager.SubscriptionItem item);
        protected abstract Task<object> FetchService(string name, Type responseType);
        protected abstract Task UpdateService(string name, object payload);
        protected abstract Task AddService(string name, object payload);
        protected abstract Task DeleteService(string name);
        protected abstract Task ClearAllSubscriptions();

        internal Task<object> FetchServiceInternal(string name, Type responseType) => FetchService(name, responseType);
        internal Task UpdateServiceInternal(string name, object payload) => UpdateService(name, payload);
        internal Task AddServiceInternal(string name, object payload) => AddService(name, payload);
        internal Task DeleteServiceInternal(string name) => DeleteService(name);
        internal Task<bool> CallCenterRequestInternal(Client.CallCenter cc) => CallCenterRequest(cc);

        protected string GetApplicationId(bool primary) => _applicationIds[primary ? 0 : 1];

        // The server refused the password: it is not offered again.
        protected void ErasePassword()
        {
            if (LoadInfo != null) LoadInfo.Password = null;
        }

        protected void UpdateOwnerContactFromProfile(Profile profile, XsiStartupInfo info)
        {
            var d = profile.details;
            OwnerUserId = d.userId;
            DirectoryMode = profile.DirectoryMode;
            var name = string.Join(" ", new[] { d.firstName, d.lastName }.Where(w => !w.IsNullOrEmpty()));
            OwnerContactInt = CreateContact(new ContactInfo(d.extension ?? info.InternalTel, name.IsNullOrEmpty() ? info.OwnerName : name));
            OwnerContactExt = CreateContact(new ContactInfo(d.number ?? info.ExternalTel, name.IsNullOrEmpty() ? info.OwnerName : name));
        }

        // Subscribes to a user's calls and keeps the subscription for renewal. False when there is no connection.
        internal async Task<bool> Subscribe(string hostId, EventPackage ep, bool isSelf)
        {
            var res = await SubscribeUser(hostId, ep, isSelf);
            if (res.Item1 && res.Item2 != null)
            {
                await SubscriptionManager.WriterLockForResult(m => Task.FromResult(m.Register(res.Item2.subscriptionId, ep, hostId, isSelf)));
            }
            return res.Item1;
        }

        internal async Task Unsubscribe(string hostId)
        {
            var items = await SubscriptionManager.WriterLockForResult(m =>
            {
                var found = m.GetItems(w => w.HostId == hostId && !w.IsSelf);
                foreach (var i in found) m.Unregister(i.SubscriptionId);
                return Task.FromResult(found);
            });
            foreach (var item in items ?? new XsiSubscriptionManager.SubscriptionItem[0])
            {
                await TaskUtils.WaitSilent(() => UnsubscribeUser(item));
            }
        }

        // Renews subscriptions that expire soon; one the server no longer knows is made anew.
        protected async Task UpdateSubscriptions()
        {
            var items = await SubscriptionManager.ReaderLockForResult(m => Task.FromResult(m.GetItems(w => w.SecondsSinceCreated > SubscriptionExpiresIn - SubscriptionRenewBefore)));
            foreach (var item in items ?? new XsiSubscriptionManager.SubscriptionItem[0])
            {
                try
                {
                    var renewed = await UpdateSubscription(item);
                    await SubscriptionManager.WriterLockForResult(m =>
                    {
                        if (renewed?.subscriptionId != null && renewed.subscriptionId != item.SubscriptionId) m.Update(item.SubscriptionId, renewed.subscriptionId);
                        else item.CreatedAt = DateTime.Now;
                        return Task.FromResult(true);
                    });
                }
                catch (Exception ex)
                {
                    Logger.Warning($"Renewing subscription {item} failed: {ex.Message}");
                    await SubscriptionManager.WriterLockForResult(m => { m.Unregister(item.SubscriptionId); return Task.FromResult(true); });
                    await Subscribe(item.HostId, item.EventPackage, item.IsSelf);
                }
            }
            if (OwnerUserId != null) await TaskUtils.WaitSilent(SyncCalls);
        }

        // Events are handled one at a time, in the order they came.
        protected void EnqueueSubscription(SubscriptionEvent e)
        {
            lock (_applicationIds)
            {
                _eventQueue = _eventQueue.ContinueWith(_ => HandleEvent(e)).Unwrap();
            }
        }

        private async Task HandleEvent(SubscriptionEvent e)
        {
            try
            {
                var item = await SubscriptionManager.ReaderLockForResult(m => Task.FromResult(m.GetItemById(e.subscriptionId)));
                var isSelf = item?.IsSelf ?? string.Equals(e.targetId, OwnerUserId, StringComparison.OrdinalIgnoreCase);
                var hub = isSelf ? this.TelephonyFeature()?.CallHub : (this.PeerFeature()?.GetMonitoredPeerById(item?.HostId ?? e.targetId) as XsiMonitoredPeer)?.CallHub;
                if (hub == null) return;
                switch (e.eventData)
                {
                    case CallReleasedEvent released:
                        hub.RemoveCallByHostId(released.call.callId, true);
                        break;
                    case CallDetachedEvent detached:
                        hub.RemoveCallByHostId(detached.call.callId, true);
                        break;
                    case CallEvent ce:
                        hub.UpdateCall(ToUpdateInfo(ce.call, isSelf));
                        break;
                    case CallSubscriptionEvent cse:
                        var calls = cse.calls ?? new Client.Call[0];
                        hub.RemoveCallsExcept(calls.Select(c => c.callId));
                        foreach (var c in calls) hub.UpdateCall(ToUpdateInfo(c, isSelf));
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Warning($"Handling XSI event {e.eventID} failed: {ex.Message}");
            }
        }

        private CallUpdateInfo ToUpdateInfo(Client.Call c, bool isSelf)
        {
            var incoming = c.personality == "Terminator";
            var remote = CreateContact(new ContactInfo(StripAddress(c.remoteParty?.address), c.remoteParty?.name));
            var owner = isSelf ? OwnerContactInt : null;
            return new CallUpdateInfo(c.callId, ToCallState(c.state, incoming))
            {
                Direction = incoming ? CallDirection.Incoming : CallDirection.Outgoing,
                Caller = incoming ? remote : owner,
                Called = incoming ? owner : remote,
                IsCallerOwner = isSelf && !incoming,
                IsCalledOwner = isSelf && incoming,
                StartTimeUtc = c.startTime > 0 ? DateTimeOffset.FromUnixTimeMilliseconds(c.startTime).UtcDateTime : (DateTime?)null,
                Data = c
            };
        }

        private static CallState ToCallState(string state, bool incoming)
        {
            switch (state)
            {
                case "Alerting": return incoming ? CallState.Ringing : CallState.Ringback;
                case "Active":
                case "Remote Held": return CallState.Connected;
                case "Held": return CallState.Held;
                case "Released":
                case "Detached": return CallState.Disconnected;
                default: return CallState.Dialing;
            }
        }

        // "tel:+4420...", "sip:2101@host" -> the number.
        private static string StripAddress(string address)
        {
            if (address.IsNullOrEmpty()) return address;
            var a = address.Contains(":") ? address.Substring(address.IndexOf(':') + 1) : address;
            return a.Contains("@") ? a.Substring(0, a.IndexOf('@')) : a;
        }

        // Called after the owner's call list is known: calls the server no longer has are dropped.
        protected async Task SyncCalls()
        {
            var calls = await GetCalls(OwnerUserId);
            this.TelephonyFeature()?.CallHub.RemoveCallsExcept((calls?.call ?? new Client.Call[0]).Select(c => c.callId));
        }

        protected virtual async Task DropConnection(HookState hookState)
        {
            this.TelephonyFeature()?.CallHub.ClearCalls();
            await SubscriptionManager.UpdateObject(_ => Task.FromResult(new XsiSubscriptionManager()));
            ReadyState(false, hookState);
        }

        protected override async Task InnerUnload(bool reset)
        {
            await TaskUtils.WaitSilent(ClearAllSubscriptions);
            await DropConnection(HookState.Offline);
        }
    }
}
