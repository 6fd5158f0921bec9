/*
 * Turns merged call updates into Realworks call events, each sent as a blocking HTTP GET, and
 * keeps one record per call id so that only real status changes are sent. ProcessUpdateSync
 * filters each update by direction and state, maps it through GetSimplifiedState and
 * GetRealworksCallStatus, then checks the stored record to skip the update, send a fake disconnect
 * when the number changed, or send a fake ringing before a call first seen as connected.
 * SendEventSync returns the call id from the response, which is stored back. A timer drops records
 * whose status was reset to Unknown after a disconnect.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Common.Events;
using Newtonsoft.Json.Linq;
using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Domain.Models;

namespace CrmAddin.Realworks.Api
{
    internal class RealworksClient : BaseJsonApiClient, IDisposable
    {
        /// <summary>
        /// Source of the random ids built in GenerateRealworksCallId; disposed together with the
        /// timer.
        /// </summary>
        private readonly RandomNumberGenerator _random = RandomNumberGenerator.Create();
        private readonly string[] _callDirections;
        /// <summary>
        /// Keyed by the incoming call id; each value holds the Realworks call id, the last status
        /// sent and the first number sent with it.
        /// </summary>
        private readonly ConcurrentDictionary<string, RealworksCall> _knownCalls;
        private readonly Timer _cleanupTimer;
        private readonly IAddinHost _host;
        /// <summary>
        /// Fixed state filter handed to EventHelper.StateWanted, not taken from configuration.
        /// </summary>
        private readonly string[] _callTypes = new[] {"Ringing", "Missed", "Connected", "Completed"};

        public RealworksClient(HttpClient httpClient, string[] wantedDirections, IAddinHost host) : base(httpClient)
        {
            _host = host;
            _callDirections = wantedDirections;
            _knownCalls = new ConcurrentDictionary<string, RealworksCall>();
            // Clean up any old call states
            _cleanupTimer = new Timer(
                o =>
                {
                    // The first run comes 24 hours after construction, then every 24 hours; only
                    // records reset to Unknown, which happens after a disconnect was sent, are
                    // removed.
                    if (_knownCalls != null && !_knownCalls.IsEmpty)
                    {
                        foreach (var callId in _knownCalls.Keys)
                        {
                            if (_knownCalls[callId].Status == RealworksCallStatus.Unknown)
                            {
                                _knownCalls.TryRemove(callId, out _);
                            }
                        }
                    }
                },
                null,
                TimeSpan.FromHours(24),
                TimeSpan.FromHours(24));
        }

        internal void ProcessUpdateSync(MergedCallModel call, bool removed)
        {
            if (!EventHelper.DirectionWantedEx(_callDirections, call.Direction))
            {
                Logger.Trace(
                    $"Ignoring event. Call with direction '{call.Direction}' does not match configured direction filter: [{String.Join(", ", _callDirections)}].");
                return;
            }

            if (!EventHelper.StateWanted(call, _callTypes))
            {
                Logger.Trace(
                    $"Ignoring event. Call with state '{call.CallState}' does not match configured type filter: [{String.Join(", ", _callTypes)}].");
                return;
            }

            // A removed call is treated as disconnected whatever its last state was.
            var state = removed ? "Disconnected" : GetSimplifiedState(call);
            var newStatus = GetRealworksCallStatus(state, call.Direction == CallDirection.Outgoing);

            if (newStatus == RealworksCallStatus.Unknown)
            {
                Logger.Trace(
                    $"Ignoring call that does not map to Realworks status. State: {call.CallState}; Direction: {call.Direction}.");
                return;
            }

            if (string.IsNullOrEmpty(call.RemoteParty?.DialString))
            {
                Logger.Warning(
                    $"Cannot handle call event because Remote Party dial string is blank. Call: {call}.");
                return;
            }

            var connected = false;

            // First sighting: the record is stored with the placeholder number "X" and a zero id,
            // so the comparison further down falls through to sending.
            if (!_knownCalls.TryGetValue(call.Id, out _))
            {
                if (newStatus == RealworksCallStatus.Disconnected)
                {
                    Logger.Trace("Ignoring new disconnected call.");
                    return; // this is a call that happened before Venus connected.
                }

                // first time seeing this call.
                _knownCalls[call.Id] = new RealworksCall {Status = newStatus, Tel = "X"};
                // A call first seen already connected never had a ringing event, so one is sent
                // before the connect.
                if (newStatus == RealworksCallStatus.Connected) connected = true;
            }

            // Uses the host owner contact's dial string, falling back to the call's local party
            // dial string when that is empty.
            string localParty = (_host.OwnerContactInt?.DialString).OrDefaultIfNullOrEmpty(call.LocalParty?.DialString);
            if (string.IsNullOrEmpty(localParty))
            {
                Logger.Warning("Host has no internal owner contact number, and call has no local party number.");
            }

            // The first number is always the calling side and the second the called side: for
            // outgoing calls the local party calls the called contact, for incoming calls the
            // caller calls the local party.
            var tel = call.Direction == CallDirection.Outgoing
                ? localParty.OrDefaultIfNullOrEmpty(call.CalledContact?.DialString)
                : call.CallerContact?.DialString;

            var secondTel = call.Direction == CallDirection.Outgoing
                ? call.CalledContact?.DialString
                : localParty.OrDefaultIfNullOrEmpty(call.CallerContact?.DialString);

            var runAt = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            Logger.Trace(
                $"Timestamp in UTC UNIX time milliseconds is {DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()} but Realworks requires it in Local ({TimeZoneInfo.Local.DisplayName} {DateTimeOffset.Now.Offset}) UNIX time milliseconds = {runAt}.");

            // Sent in the URL as the lowercase text "true" or "false".
            var isOutbound = call.Direction == CallDirection.Outgoing ? "true" : "false";      
            // find the call and check all is still good
            if (_knownCalls[call.Id].Status >= newStatus)
            {
                var prevTel = _knownCalls[call.Id].Tel;
                if (("X" == prevTel))
                {
                    // this is a call that we know about but has reconnected, we will have already added an id to it
                    // and we have to connect on that same call because if we send a new call with the same call id we end up in a
                    // weird loop of constant connection/disconnections.
                    // jump into the next push.
                    Logger.Trace("New connection, no need to check if number has changed.");
                }
                else if (prevTel == tel)
                {
                    Logger.Trace($"Number has not changed, and already sent {newStatus}.");
                    return; // if it isn't necessary there is no need to update Realworks
                }
                else
                {
                    Logger.Trace("Number has changed. Sending a fake disconnect and making a new call.");
                    // send a fake a disconnection and then a new connection.
                    SendEventSync(_knownCalls[call.Id].Id, tel, secondTel, RealworksCallStatus.Disconnected, isOutbound,
                        runAt - 2);
                    // The new record carries no id, so a fresh Realworks id is generated below for
                    // the new call.
                    _knownCalls[call.Id] = new RealworksCall {Status = newStatus, Tel = tel};
                    connected = newStatus == RealworksCallStatus.Connected;
                }
            }

            var realworksCallId = _knownCalls[call.Id].Id;
            // Stored before sending so the record already shows the new status and number, keeping
            // any Realworks id already assigned.
            _knownCalls[call.Id] = new RealworksCall {Id = realworksCallId, Status = newStatus, Tel = tel};

            // Zero means no Realworks id has been assigned to this call yet.
            if (realworksCallId == 0) realworksCallId = GenerateRealworksCallId();

            if (connected)
            {
                Logger.Trace("Sending fake ringing event for a call that didn't have one.");
                var firstStatus = call.Direction == CallDirection.Outgoing
                    ? RealworksCallStatus.OutgoingRinging
                    : RealworksCallStatus.IncomingRinging;
                SendEventSync(realworksCallId, tel, secondTel, firstStatus, isOutbound, runAt - 1);
            }

            // A null response yields 0, in which case the id generated or stored here is kept.
            var newRealworksCallId = SendEventSync(realworksCallId, tel, secondTel, newStatus, isOutbound, runAt);
            if (newRealworksCallId != 0)
            {
                realworksCallId = newRealworksCallId;
            }

            Logger.Trace($"Storing Realworks call id '{realworksCallId}' against Daldevan call id '{call.Id}'.");

            // Stored as Unknown so the cleanup timer can remove it, while a later event for the
            // same call still reuses its Realworks id.
            if (newStatus == RealworksCallStatus.Disconnected)
            {
                newStatus = RealworksCallStatus.Unknown;
            }

            _knownCalls[call.Id] = new RealworksCall {Id = realworksCallId, Status = newStatus, Tel = tel};
        }

        private long SendEventSync(long callId, string firstTel, string secondTel, RealworksCallStatus status, string direction, long timestamp)
        {
            // The path carries the call id, both numbers, the status as its integer value, the
            // direction text and the timestamp; the call blocks until the response arrives.
            var response = GetAsync<JObject>($"{callId}/{firstTel}/{secondTel}/{(int) status}/{direction}/{timestamp}")
                .ConfigureAwait(false).GetAwaiter().GetResult();
            if (response == null) return 0;
            // Reads the "callid" field of the JSON response as the id Realworks uses for this
            // call.
            return (long) response["callid"];
        }

        private int GenerateRealworksCallId()
        {
            var idFound = false;
            var callId = 0;
            while (!idFound)
            {
                var bytes = new byte[4];
                _random.GetBytes(bytes);
                callId = BitConverter.ToInt32(bytes, 0);
                // Int32.MinValue is rejected because Math.Abs would overflow on it, and zero is
                // rejected because zero means no id assigned; the result is thus between 1 and
                // Int32.MaxValue.
                if (!callId.Equals(Int32.MinValue) && !callId.Equals(0))
                {
                    callId = Math.Abs(callId);
                    idFound = true;
                    // Draws again when any stored record already uses the value, so no two known
                    // calls share an id.
                    foreach (var call in _knownCalls.Values)
                    {
                        // check it doesn't already exist
                        if (call.Id == callId)
                        {
                            idFound = false;
                            break;
                        }
                    }
                }
            }

            return callId;
        }

        /// <summary>
        /// Collapses the many call states into five labels; any state not listed gives an empty
        /// string, which GetRealworksCallStatus maps to Unknown.
        /// </summary>
        private static string GetSimplifiedState(MergedCallModel call)
        {
            switch (call.CallState)
            {
                case CallState.Disconnected:
                case CallState.Park:
                    return "Disconnected";
                case CallState.Connected:
                case CallState.Transferred:
                    return "Connected";
                case CallState.Ringing:
                case CallState.Ringback:
                    return "Ringing";
                case CallState.Held:
                case CallState.HeldXfer:
                    return "Held";
                case CallState.Dialing:
                case CallState.Dialtone:
                case CallState.Network:
                    return "Dialling";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Example: state "Ringing" on an outgoing call gives OutgoingRinging, on an incoming call
        /// IncomingRinging; "Dialling" on an incoming call and "Held" give Unknown, so the update
        /// is ignored.
        /// </summary>
        private static RealworksCallStatus GetRealworksCallStatus(string state, bool isOutbound)
        {
            if ("Ringing" == state && !isOutbound)
            {
                return RealworksCallStatus.IncomingRinging;
            }
            else if (("Dialling" == state || "Ringing" == state) && isOutbound)
            {
                return RealworksCallStatus.OutgoingRinging;
            }
            else if ("Connected" == state)
            {
                return RealworksCallStatus.Connected;
            }
            else if ("Disconnected" == state)
            {
                return RealworksCallStatus.Disconnected;
            }
            
            // Ignore Held state types, don't have a corresponding Realworks state.
            return RealworksCallStatus.Unknown;
        }

        /// <summary>
        /// Being a struct, a record read from the dictionary is a copy, which is why every update
        /// replaces the whole record instead of changing a field.
        /// </summary>
        private struct RealworksCall
        {
            public long Id;
            public RealworksCallStatus Status;
            public string Tel;
        }

        /// <summary>
        /// The numeric values are sent in the request path, and their order drives the comparison
        /// in ProcessUpdateSync that decides whether an event is newer than the one already sent.
        /// </summary>
        internal enum RealworksCallStatus
        {
            IncomingRinging = 0,
            OutgoingRinging = 1,
            Connected = 2,
            Disconnected = 3,
            Unknown = -1
        }

        #region IDisposable Support

        private bool _isDisposed; // To detect redundant calls

        /// <summary>
        /// Releases the timer and the random generator on the first call only; later calls do
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                if (disposing)
                {
                    _cleanupTimer?.Dispose();
                    _random?.Dispose();
                }

                _isDisposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
