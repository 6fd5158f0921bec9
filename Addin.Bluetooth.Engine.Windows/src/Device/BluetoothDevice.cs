/*
 * Exposes a paired Bluetooth phone as a device with a telephony feature, driving calls over a
 * hands-free (HFP) connection and reading the owner's contact over a phonebook (PBAP) connection.
 * A keep-alive loop runs every 1.5 seconds: it opens the connection if none exists, collects the
 * owner vCard on the first pass, then polls the phone's current call list and pushes each entry
 * into the call hub. The single `_connection` field is shared by that loop and every call-control
 * method, and it is only read or replaced while `_connectionLock` is held. On failure the loop
 * tolerates a few timeouts before marking the line offline, dropping the connection and
 * rethrowing, so a later pass builds a fresh connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Addin.Bluetooth.Engine.Windows.Device.HFP;
using Addin.Bluetooth.Engine.Windows.Device.HFP.Commands;
using Addin.Bluetooth.Engine.Windows.Device.HFP.Common;
using Addin.Bluetooth.Engine.Windows.Device.Obex;
using Addin.Bluetooth.Engine.Windows.Device.Utilities;
using Nito.AsyncEx;
using IXRIRIX.Common;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using EventArgs = Addin.Bluetooth.Engine.Windows.Device.HFP.EventArgs.DataEventArgs;

namespace Addin.Bluetooth.Engine.Windows.Device
{
    [DeviceDescription("Bluetooth", DeviceType = BluetoothDevice.Type, Author = "Jordan Mercer")]
    public class BluetoothDevice : DeviceBase
    {
        public const DeviceType Type = DeviceType.Bluetooth;

        public BluetoothDevice() : base(Type)
        {
            // The feature keeps a reference to this device and reaches back into `_connection` and
            // `_connectionLock` through `Device`.
            _telephonyFeature = new BluetoothTelephonyFeature(this);
        }

        readonly BluetoothTelephonyFeature _telephonyFeature;

        /// <summary>
        /// An async lock is used because the guarded sections await I/O, and a C# `lock` block
        /// cannot contain an await.
        /// </summary>
        private readonly AsyncLock _connectionLock = new AsyncLock();
        /// <summary>
        /// Null means there is no usable link. It is set only after `EstablishAsync` succeeds and
        /// is cleared by `DropConnection`.
        /// </summary>
        private HfpConnection _connection;

        public string DeviceName { get; set; }

        protected override Task InnerUnload(bool reset)
        {
            // Unloading always drops the connection, whatever the value of `reset`.
            return DropConnection();
        }

        protected override Task<object> InnerLoad(DeviceLoadInfo cfg)
        {
            Logger.Trace($"cfg: {cfg}");
            // `KeepAliveProc` later casts `InitialState` to `StateObject` to read the device name
            // and its timeout counter.
            return Task.FromResult((object)new StateObject(DeviceName));
        }

        private async Task CreateConnectionIfNeeded(string deviceName)
        {
            // The null check and the assignment happen under the same lock, so concurrent callers
            // cannot open two connections.
            using (await _connectionLock.LockAsync()) {
                if (_connection != null)
                    return;

                Logger.Debug($"Trying to locate the device with {deviceName}");
                var conn = HfpConnection.CreateByDeviceName(deviceName);
                // The data handlers are attached before `EstablishAsync`, so handshake traffic is
                // logged as well.
                conn.Sent += OnBeginWrite;
                conn.Received += OnEndRead;
                Logger.Debug($"Device {deviceName} was found. Establishing connection");
                try {
                    await conn.EstablishAsync();
                }
                catch {
                    // If establishing fails, the handlers are detached and the connection is
                    // disposed, and `_connection` stays null. The next keep-alive pass then
                    // retries from scratch.
                    conn.Sent -= OnBeginWrite;
                    conn.Received -= OnEndRead;
                    conn.Dispose();
                    throw;
                }
                Logger.Debug("Connection established!");

                _connection = conn;
                // The device is reported ready only after `_connection` has been assigned.
                ReadyState(true);
            }
        }

        private void OnEndRead(object sender, EventArgs e)
        {
            DataLogger.Log(DeviceType.ToString(), DataDirection.Received, e.Buffer, e.Encoding);
        }

        private void OnBeginWrite(object sender, EventArgs e)
        {
            DataLogger.Log(DeviceType.ToString(), DataDirection.Sent, e.Buffer, e.Encoding);
        }

        public override IFeature GetFeature(FeatureType type)
        {
            if (type == FeatureType.Telephony)
                return _telephonyFeature;

            // Telephony is the only feature offered; any other type yields null.
            return null;
        }

        class BluetoothTelephonyFeature : TelephonyFeature<BluetoothDevice>
        {
            public BluetoothTelephonyFeature(BluetoothDevice p) : base(p)
            {
                
            }

            public override Call CreateCall(CallUpdateInfo info)
            {
                return new BluetoothCall(this, info);
            }

            public void ParseCalls(ClccCommand clcc)
            {
                Logger.Trace($"clcc: {clcc}");

                // Each entry in the phone's call list is turned into a call update, keyed by its
                // index.
                foreach (var entry in clcc.Entries) {
                    var name = entry.Name;
                    if (!string.IsNullOrEmpty(name))
                        name = name.Trim('"').Trim();

                    // A name that is only the number with spaces is dropped. For example, number
                    // `5551234` with name `555 1234` gives an empty name.
                    if (entry.Number == (name?.RemoveSpaces()))
                        name = "";

                    // The status is mapped through `CallStatus2CallInfoStateMap`; a status missing
                    // from the map yields `default(CallState)`. For outgoing calls the owner is
                    // the caller and the contact is the called party; for incoming calls the roles
                    // are reversed.
                    CallHub.UpdateCall(
                         new CallUpdateInfo(entry.Index.ToString(), CallStatus2CallInfoStateMap.GetValueOrDefault(entry.Status)) {
                             Direction = entry.IsOutgoing ? CallDirection.Outgoing : CallDirection.Incoming,
                             IsCallerOwner = entry.IsOutgoing,
                             Caller = entry.IsOutgoing ? null : Device.CreateContact(new ContactInfo(entry.Number, name)),
                             IsCalledOwner = !entry.IsOutgoing,
                             Called = entry.IsOutgoing ? Device.CreateContact(new ContactInfo(entry.Number, name)) : null,
                             Data = entry
                        }
                    );

                }

                // Calls whose index is absent from this report are removed, so calls that ended on
                // the phone disappear from the hub.
                CallHub.RemoveCallsExcept(clcc.Entries.Select(s => s.Index.ToString()));
            }

            protected override async Task<Call> InnerMakeCallAsync(PreparedNumber dst, DialingEndpoint dialingEndpoint,
                string origin = null)
            {
                using (await Device._connectionLock.LockAsync()) {

                    // With no connection, no call is placed and null is returned.
                    if (Device._connection == null)
                        return null;

                    await Device._connection.DialAsync(dst.DialString);
                    // The call list is re-read right after dialing so the hub contains the new
                    // call before it is searched.
                    var r = await Device._connection.GetCurrentCallsAsync();
                    ParseCalls(r);

                    // The new call is matched on an exact string match of its reported number with
                    // the dial string. If the phone reports the number in another form, null is
                    // returned.
                    return CallHub.Calls
                        .OfType<BluetoothCall>()
                        .Where(call => call.ClccEntry.Number.Equals(dst.DialString))
                        .Cast<Call>()
                        .FirstOrDefault();
                }
            }

            public override Task<Call> FeatureCall(PreparedNumber destination, DialingEndpoint dialingEndpoint)
            {
                return Task.FromResult((Call)null);
            }

            public override Task<Call> PickupCall(PreparedNumber destination, DialingEndpoint dialingEndpoint)
            {
                return Task.FromResult((Call)null);
            }

            protected override async Task InnerAnswer(Call call, DialingEndpoint dialingEndpoint)
            {
                using (await Device._connectionLock.LockAsync()) {
                    // With no connection this awaits a completed task, so the request silently
                    // does nothing.
                    await (Device._connection?.AnswerAsync() ?? Task.CompletedTask);
                }
            }

            public override async Task Hangup(Call call)
            {
                using (await Device._connectionLock.LockAsync()) {
                    await (Device._connection?.HangUpAsync() ?? Task.CompletedTask);
                }
            }

            public override async Task Hold(Call call)
            {
                using (await Device._connectionLock.LockAsync()) {
                    await (Device._connection?.HoldAsync() ?? Task.CompletedTask);
                }
            }

            protected override async Task InnerUnhold(Call call)
            {
                using (await Device._connectionLock.LockAsync()) {
                    await (Device._connection?.UnholdAsync() ?? Task.CompletedTask);
                }
            }

            public override Task Deflect(Call call, PreparedNumber destination)
            {
                throw new NotImplementedException();
            }

            public override async Task SendDigits(Call call, string digits)
            {
                // The call's state is checked under its own `SyncRoot` before the connection lock
                // is taken.
                lock (call.SyncRoot)
                {
                    if (call.CallState != CallState.Connected)
                        throw new InvalidOperationException(
                            $"Can be done on Connected calls only! (call state: {call.CallState}");
                }
                using (await Device._connectionLock.LockAsync()) {
                    // Each character is sent as a separate DTMF command, in order. The lock is
                    // held for the whole string, so other commands cannot interleave with the
                    // digits.
                    foreach (var dtmfSymbol in digits) {
                        await (Device._connection?.SendDtmf(dtmfSymbol.ToString())??Task.CompletedTask);
                    }
                }
            }

            public override Task TransferBlind(Call call, PreparedNumber destination, DialingEndpoint dialingEndpoint)
            {
                throw new NotSupportedException();
            }

            public override Task TransferComplete(Call heldcall, Call call)
            {
                throw new NotImplementedException();
            }

            public override Task Conference(Call heldcall, Call call)
            {
                throw new NotImplementedException();
            }
        }

        class StateObject
        {
            public StateObject(string deviceName)
            {
                DeviceName = deviceName;
            }

            public string DeviceName { get; }
            /// <summary>
            /// Counts timeouts seen by `KeepAliveProc`. It lives on the state object, so its value
            /// persists across iterations, and it is reset to zero when the failure branch runs.
            /// </summary>
            public int ExceptionCount { get; set; }
        }

        protected override async Task KeepAliveProc(KeepAliveState arg)
        {
            var so = (StateObject)InitialState;

            // The next iteration is scheduled 1500 ms after this one.
            arg.NextIterationDelay = 1500;

            try {
                await CreateConnectionIfNeeded(so.DeviceName);

                // The owner vCard is fetched only on the first iteration.
                if (arg.IsFirstTime) {
                    Logger.Trace($@"First time. Trying to collect the owner vCard from {so.DeviceName}");
                    await UpdateOwnerContactAsync(so.DeviceName);
                    Logger.Trace($@"Owner vCard collected from {so.DeviceName}");
                }

                ClccCommand hfs = null;

                // Only the read of the call list is done under the lock; parsing happens after the
                // lock is released.
                using (await _connectionLock.LockAsync())
                {
                    if (_connection != null)
                    {
                        Logger.Trace("Getting current calls from the device");
                        hfs = await _connection.GetCurrentCallsAsync();
                    }
                }

                // A null result (no connection) and an empty list are treated alike: every call in
                // the hub is cleared.
                if (hfs?.Entries.Any() == true) {
                    _telephonyFeature.ParseCalls(hfs);
                }
                else {
                    _telephonyFeature.CallHub.ClearCalls();
                }

                Logger.Trace($"Current calls: {hfs}");

            }
            catch (Exception e) {
                if (e is TimeoutException) {
                    // The log prints the count before it is incremented. The first timeout logs 0
                    // and leaves the count at 1; the method returns quietly while the count is
                    // below 5, so the fifth timeout falls through.
                    Logger.Trace($"No data returned ({so.ExceptionCount++} out of {5})");
                    if (so.ExceptionCount < 5)
                        return;
                }

                // This is reached on any non-timeout exception, or once the timeout count reaches
                // 5.
                _telephonyFeature.HookState = HookState.Offline;
                so.ExceptionCount = 0;

                await DropConnection();

                throw;
            }
        }

        private async Task DropConnection()
        {
            using (await _connectionLock.LockAsync()) {
                // Disposal, clearing the field and lowering `IsReady` happen together under the
                // lock.
                _connection?.Dispose();
                _connection = null;
                IsReady = false;
            }
        }

        protected async Task UpdateOwnerContactAsync(string deviceName)
        {
            // A separate PBAP connection is opened for each call and is disposed when the `using`
            // block ends.
            using (var c = PbapConnection.CreateByDeviceName(deviceName)) {
                var engine = new vCardParser(await c.GetAllOwnerVCardsAsync());
                // Only parsed results whose second item is non-null are kept.
                var vcards = engine.GetVCards().Where(w => w.Item2 != null).Select(s => s.Item2);

                foreach (var vc in vcards) {
                    var opn = vc.Phones.Select(s => s.FullNumber).FirstOrDefault();
                    // Each vCard overwrites `OwnerContactExt`, so the last one wins. It uses the
                    // card's first phone number, or null if the card has none.
                    OwnerContactExt = CreateContact(new ContactInfo(opn, vc.FormattedName));
                }
            }
        }

        /// <summary>
        /// Maps HFP call-list statuses to hub call states. Waiting and Incoming both map to
        /// Ringing, and Held and CallHeld both map to Held.
        /// </summary>
        private static readonly Dictionary<CallStatus, CallState> CallStatus2CallInfoStateMap =
            new Dictionary<CallStatus, CallState>()
            {
                [CallStatus.Active] = CallState.Connected,
                [CallStatus.Held] = CallState.Held,
                [CallStatus.Dialing] = CallState.Dialing,
                [CallStatus.Alerting] = CallState.Ringback,
                [CallStatus.Waiting] = CallState.Ringing,
                [CallStatus.Incoming] = CallState.Ringing,
                [CallStatus.CallHeld] = CallState.Held,
            };
    }
}
