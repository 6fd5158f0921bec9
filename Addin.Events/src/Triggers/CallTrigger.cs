/*
 * Filters batches of merged calls down to those matching a rule. A call must pass direction,
 * state, scope, remote number and local number in turn. Each hit's hash is remembered per trigger
 * instance, so the same call in the same state and with the same remote number is reported only
 * once. A state change produces a new hash and can report the call again.
 */
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Domain.Models;

namespace Addin.Events.Triggers
{
    [System.Serializable]
    public class CallTrigger : Trigger
    {
        /// <summary>
        /// Hashes of calls already reported. Entries are only added, never removed.
        /// </summary>
        private readonly HashSet<string> _hashHistory = new HashSet<string>();

        /// <summary>
        /// Maps host call states onto rule values, with Complete counted as Connected. Any state
        /// not listed matches neither Ringing nor Connected.
        /// </summary>
        public static readonly Dictionary<CallState, CallStateMatch> CallStateMap = new Dictionary<CallState, CallStateMatch>
        {
            { IXRIRIX.Common.CallState.Complete, CallStateMatch.Connected },
            { IXRIRIX.Common.CallState.Offered, CallStateMatch.Ringing },
            { IXRIRIX.Common.CallState.Alerting, CallStateMatch.Ringing },
            { IXRIRIX.Common.CallState.Dialing, CallStateMatch.Ringing }
        };

        public static readonly Dictionary<CallDirection, CallDirectionMatch> CallDirectionMap = new Dictionary<CallDirection, CallDirectionMatch>
        {
            {IXRIRIX.Common.CallDirection.Outbound, CallDirectionMatch.Outbound},
            {IXRIRIX.Common.CallDirection.Inbound, CallDirectionMatch.Inbound}
        };

        public CallTrigger()
            : base(TriggerType.Call)
        {
        }

        public CallStateMatch CallState { get; set; }
        public CallDirectionMatch CallDirection { get; set; }
        public CallScopeMatch CallScope { get; set; }
        public string RemoteTel { get; set; }
        public string LocalTel { get; set; }

        /// <summary>
        /// For a merged call that has completed and whose calls' histories hold only Offered and
        /// Alerting, Missed matches and Completed does not. Once any history contains Complete,
        /// only Completed matches.
        /// </summary>
        private bool IsSameCallState(MergedCallModel c)
        {
            if (CallState == CallStateMatch.All)
                return true;

            if (CallState == CallStateMatch.Missed)
            {
                return c.Completed && !c.Calls.SelectMany(s => s.CallStateHistory).Contains(IXRIRIX.Common.CallState.Complete);
            }
            else if (CallState == CallStateMatch.Completed)
            {
                return c.Completed && c.Calls.SelectMany(s => s.CallStateHistory).Contains(IXRIRIX.Common.CallState.Complete);
            }

            if (CallStateMap.TryGetValue(c.CallState, out var map))
                return map == CallState;

            return false;
        }

        public MergedCallModel[] ProcessCalls(MergedCallModel[] calls)
        {
            var hit = new List<MergedCallModel>();
            foreach (var c in calls)
            {
                // Checked first so that calls already reported are skipped before any other
                // matching.
                var hash = CalcCallHash(c);
                if (_hashHistory.Contains(hash))
                    continue;

                var dirMatch = CallDirection == CallDirectionMatch.All;
                // A direction missing from CallDirectionMap matches only a rule of All.
                if (!dirMatch && CallDirectionMap.TryGetValue(c.Direction, out var map))
                    dirMatch = map == CallDirection;
                if (!dirMatch)
                    continue;

                var stateMatch = IsSameCallState(c);
                if (!stateMatch)
                    continue;

                var scopeMatch = false;
                if (CallScope == CallScopeMatch.All)
                    scopeMatch = true;
                else
                {
                    // With no contact for the remote side, the call counts as external and never
                    // as internal.
                    var isExt = true;
                    var isInt = false;
                    // The remote side is the called contact for outbound calls and the caller for
                    // any other direction.
                    var a = c.Direction == IXRIRIX.Common.CallDirection.Outbound ? c.CalledContact : c.CallerContact;
                    if (a != null)
                    {
                        isExt = a.IsExternal;
                        isInt = a.IsInternal;
                    }

                    if (isExt && CallScope == CallScopeMatch.External)
                        scopeMatch = true;
                    else if (isInt && CallScope == CallScopeMatch.Internal)
                        scopeMatch = true;
                }

                if (scopeMatch)
                {
                    // An empty rule number matches anything; otherwise the DialString must be
                    // exactly the same text.
                    var remoteMatch = RemoteTel.IsNullOrEmpty() || c.RemoteParty?.DialString == RemoteTel;
                    if (remoteMatch)
                    {
                        var localMatch = LocalTel.IsNullOrEmpty() || c.LocalParty?.DialString == LocalTel;
                        if (localMatch)
                        {
                            Logger.Debug("Adding " + c.Id + " to the call list");
                            hit.Add(c);
                            // The hash is stored only on a hit, so a call that fails now can still
                            // match in a later batch.
                            _hashHistory.Add(hash);
                        }
                    }
                }
            }

            return hit.ToArray();
        }

        /// <summary>
        /// Builds the dedupe key from id, state, direction and the remote contact's DisplayTel, for
        /// example "c1 | Alerting | Inbound | 100". The remote contact is the caller only for
        /// inbound calls.
        /// </summary>
        public static string CalcCallHash(ICallSourceModel call)
        {
            var c = call.Direction == IXRIRIX.Common.CallDirection.Inbound ? call.CallerContact : call.CalledContact;
            return $"{call.Id} | {call.CallState} | {call.Direction} | {c?.DisplayTel}";
        }


    }
}
