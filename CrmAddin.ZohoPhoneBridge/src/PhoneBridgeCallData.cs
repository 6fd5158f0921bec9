/*
 * Tracks one phone call, turns its call state into a PhoneBridge state string, and decides
 * whether, and with which key/value pairs, PhoneBridge should be notified. Assigning Call first
 * updates the IsMissed and IsDialed flags and then recomputes PhoneBridgeState, so every read of
 * the state reflects the latest call. GetNotifyData is the gate. It returns an empty sequence when
 * there is nothing new to send. Otherwise it records the values in LastData and sets IsNotified,
 * so later calls with unchanged values are suppressed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Domain.Interfaces;
using IXRIRIX.Domain.Models;

namespace CrmAddin.ZohoPhoneBridge
{
    internal class PhoneBridgeCallData
    {
        /// <summary>
        /// Held and HeldXfer are in both ConnectedStates and HeldStates, but the setter tests
        /// HeldStates first, so a held call clears LastData and leaves IsMissed unchanged.
        /// </summary>
        public static readonly CallState[] ConnectedStates = new[] { CallState.Connected, CallState.Connected, CallState.Transfering, CallState.Held, CallState.HeldXfer };
        public static readonly CallState[] DisconnectedStates = new[] { CallState.Disconnected, CallState.Disconnected, CallState.Busy };
        public static readonly CallState[] HeldStates = new[] { CallState.Held, CallState.HeldXfer };
        public static readonly CallState[] RingingStates = new[] { CallState.Ringback, CallState.Ringing, CallState.Ringing, CallState.Ringing };

        private MergedCallModel _call;

        public MergedCallModel Call
        {
            get { return _call; }
            set
            {
                _call = value;

                Logger.Trace("Call = " + Call.SerializeToJson());

                // If we are held then we need to clear the lastData (to make it easy to perform unhold again)
                if (HeldStates.Contains(Call.CallState))
                {
                    Logger.Trace("Clearing last call data");
                    LastData = Enumerable.Empty<KeyValuePair<string, string>>();
                }
                else if (ConnectedStates.Contains(Call.CallState))
                {
                    // If it is possible to move to a connected state then it wasn't missed necessarily
                    Logger.Trace("Call was not missed");
                    IsMissed = false;
                    IsDialed = true; // since call connected, it was dialed
                }
                else if (RingingStates.Contains(Call.CallState))
                {
                    IsDialed = true;
                }

                // Recomputed after the flags are updated, because CalculatePhoneBridgeState reads
                // IsDialed and IsMissed.
                PhoneBridgeState = CalculatePhoneBridgeState();
            }
        }

        /// <summary>
        /// DateTime.MinValue means no disconnect has been sent yet. GetNotifyData stamps it once,
        /// and GetPostValues uses it as the end time for the duration.
        /// </summary>
        public DateTime DisconnectNotifiedUtc { get; set; }
        public bool IsNotified { get; set; }
        public bool IsDialed { get; set; }
        public bool IsClickToDialCall { get; set; }
        /// <summary>
        /// Format "N" gives 32 hex digits with no hyphens. The value stays fixed for this object
        /// and is sent as "id".
        /// </summary>
        public string CallRef { get; set; } = Guid.NewGuid().ToString("N");

        public string CallerTel
        {
            // Falls back to "(Unknown)" when either the contact or its dial string is null.
            get { return Call.CallerContact?.DialString ?? "(Unknown)"; }
        }

        public string CalledTel
        {
            get { return Call.CalledContact?.DialString ?? "(Unknown)"; }
        }

        public string PhoneBridgeState { get; private set; }
        /// <summary>
        /// Property initializers run before the constructor body, so the first Call assignment sees
        /// empty LastData, IsMissed true and IsValid true.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> LastData { get; set; } = Enumerable.Empty<KeyValuePair<string, string>>();
        public bool IsMissed { get; set; } = true;
        public bool IsValid { get; set; } = true;

        public PhoneBridgeCallData(MergedCallModel call)
        {
            Call = call;
        }

        private string CalculatePhoneBridgeState()
        {
            // When IsValid is false, this end-state branch is taken even if the call is still
            // ringing or connected.
            if (DisconnectedStates.Contains(Call.CallState) || !IsValid)
            {
                if (CallState.Busy == Call.CallState)
                {
                    return "busy";
                }
                else if (!IsDialed)
                {
                    return "invalid";
                }
                else if (IsMissed && Call.Direction == CallDirection.Incoming)
                {
                    return "missed";
                }
                else if (IsMissed && Call.Direction == CallDirection.Outgoing)
                {
                    // For example, a dialed outgoing call that was never connected gives
                    // "noanswer" once it disconnects, but "rejected" if it was marked invalid.
                    if (IsValid)
                    {
                        return "noanswer";
                    }
                    else
                    {
                        return "rejected";
                    }
                }
                else
                {
                    return "ended";
                }
            }
            else if (RingingStates.Contains(Call.CallState))
            {
                // Reading the state also marks the call as dialed, as a side effect.
                IsDialed = true;
                return "ringing";
            }
            else if (CallState.Dialing == Call.CallState)
            {
                IsDialed = true;
                // A Dialing call with no remote dial string falls through to null, which
                // GetNotifyData treats as nothing to send.
                if (!string.IsNullOrEmpty(Call.RemoteParty?.DialString))
                {
                    return "ringing";
                }
            }
            else if (ConnectedStates.Contains(Call.CallState))
            {
                return "answered";
            }

            return null;
        }

        public IEnumerable<KeyValuePair<string, string>> GetNotifyData()
        {
            // IsValid can change without Call being reassigned, so the stored state may be stale.
            if (!IsValid)
            {
                // Make sure the state reflects the invalid call
                PhoneBridgeState = CalculatePhoneBridgeState();
            }

            if (PhoneBridgeState == null)
            {
                Logger.Debug($"Will not notify PhoneBridge of {Call.CallState}");
                return Enumerable.Empty<KeyValuePair<string, string>>();
            }

            // Once the disconnect has been stamped, every later call returns empty, so the end of
            // a call is sent at most once.
            if (DisconnectNotifiedUtc != DateTime.MinValue)
            {
                Logger.Debug("Will not notify PhoneBridge of disconnect again");
                return Enumerable.Empty<KeyValuePair<string, string>>();
            }

            if (DisconnectedStates.Contains(Call.CallState) || !IsValid)
            {
                // A call whose start was never sent gets no end notice, unless it was started by
                // click-to-dial.
                if ((!IsNotified) && !IsClickToDialCall)
                {
                    Logger.Debug("Will not notify PhoneBridge of disconnect of unnotified call");
                    return Enumerable.Empty<KeyValuePair<string, string>>();
                }

                // The stamp is taken before GetPostValues runs, so the duration is measured up to
                // this moment.
                if (DateTime.MinValue == DisconnectNotifiedUtc)
                {
                    // Only first time
                    DisconnectNotifiedUtc = DateTime.UtcNow;
                }
            }
            else if (Call.Direction == CallDirection.Outgoing)
            {
                // This checks the raw dial string, so an outgoing call is never sent with
                // "(Unknown)" as its "to" before it ends.
                if (string.IsNullOrEmpty(Call.CalledContact?.DialString))
                {
                    Logger.Debug("Will not notify PhoneBridge of outgoing call with no called tel");
                    return Enumerable.Empty<KeyValuePair<string, string>>();
                }
            }

            var values = GetPostValues();

            // Do not send when no change
            if (values.SequenceEqual(LastData))
            {
                Logger.Debug("Will not notify PhoneBridge of duplicate values");
                return Enumerable.Empty<KeyValuePair<string, string>>();
            }

            LastData = values;
            IsNotified = true;

            return values;
        }

        private IEnumerable<KeyValuePair<string, string>> GetPostValues()
        {
            var values = new Dictionary<string, string>();
            values["id"] = CallRef;
            values["from"] = CallerTel;
            values["to"] = CalledTel;
            // Only Outgoing counts as "dialed"; every other direction is sent as "received".
            values["type"] = (Call.Direction == CallDirection.Outgoing) ? "dialed" : "received";

            // Add more values
            if (DisconnectedStates.Contains(Call.CallState) || !IsValid)
            {
                // A click-to-dial call that ended before it was ever dialed is reported as an
                // error instead of a call record. Its code is "busy" or "invalid".
                if (!IsDialed && IsClickToDialCall)
                {
                    return GetClickToDialErrorValues(values);
                }

                // Start time and duration
                values.Add("start_time", Call.StartTimeUtc.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo));
                if (!IsMissed)
                {
                    // For example, a start at 10:00:00.0 and a stamp at 10:02:05.6 give 125.6
                    // seconds, which the "0" format rounds to "126".
                    var duration = DisconnectNotifiedUtc - Call.StartTimeUtc;
                    values.Add("duration", duration.TotalSeconds.ToString("0", System.Globalization.NumberFormatInfo.InvariantInfo));
                }
            }

            // Click-to-dial errors return before this line, so their values carry "code" instead
            // of "state".
            values.Add("state", PhoneBridgeState);
            
            return values;
        }

        private IEnumerable<KeyValuePair<string, string>> GetClickToDialErrorValues(Dictionary<string, string> values)
        {
            // Not interested in the ID
            values.Remove("id");
            // Not interested in the type
            values.Remove("type");
            // The state string is sent as the error code, and the fixed message goes next to it.
            values.Add("code", PhoneBridgeState);
            values.Add("message", "The call could not be made.");
            return values;
        }
    }
}
