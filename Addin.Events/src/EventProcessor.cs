namespace Addin.Events
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using IXRIRIX.AddinHost.Models;
    using IXRIRIX.Common;
    using IXRIRIX.Common.Addin.Events;
    using IXRIRIX.Common.Device;
    using IXRIRIX.Common.Extensions;
    using IXRIRIX.Domain.Models;

    /// <summary>
    /// Static trigger matchers. A trigger field set to All always passes; every other field must
    /// match for the trigger to fire.
    /// </summary>
    public static class EventProcessor
    {
        /// <summary>
        /// Hook states missing from this map never match a hook-state trigger other than All.
        /// </summary>
        private static readonly Dictionary<HookState, HookStateMatch> HookStateMap = new Dictionary<HookState, HookStateMatch>
        {
            { HookState.Busy, HookStateMatch.OffHook },
            { HookState.NoCalls, HookStateMatch.OnHook },
            { HookState.OffHook, HookStateMatch.OffHook },
            { HookState.OnHook, HookStateMatch.OnHook },
            { HookState.Ringing, HookStateMatch.Ringing }
        };

        /// <summary>
        /// Ringback and Dialing both count as Ringing, so one Ringing trigger fires on
        /// incoming and outgoing setup alike. Other states match nothing.
        /// </summary>
        public static readonly Dictionary<CallState, CallStateMatch> CallStateMap = new Dictionary<CallState, CallStateMatch>
        {
            { CallState.Connected,   CallStateMatch.Connected },
            { CallState.Ringback, CallStateMatch.Ringing },
            { CallState.Dialing, CallStateMatch.Ringing },
            { CallState.Ringing, CallStateMatch.Ringing },
        };

        public static readonly Dictionary<CallDirection, CallDirectionMatch> CallDirectionMap = new Dictionary<CallDirection, CallDirectionMatch>
        {
            { CallDirection.Incoming, CallDirectionMatch.Inbound },
            { CallDirection.Outgoing, CallDirectionMatch.Outbound }
        };

        /// <summary>
        /// When the trigger event is a device state
        /// </summary>
        public static bool ProcessDeviceTrigger(DeviceTrigger t, HookState hookState, bool dnd)
        {
            bool hsCheck = false,
                dndCheck = false;

            // All passes straight away; otherwise an unmapped hook state leaves this false.
            hsCheck = t.HookState == HookStateMatch.All;

            if (!hsCheck && HookStateMap.TryGetValue(hookState, out var hs))
                hsCheck = hs == t.HookState;

            dndCheck = t.Dnd == DndMatch.All;

            // An active DND flag matches only On and an inactive one only Off.
            if (!dndCheck)
                dndCheck = (dnd && t.Dnd == DndMatch.On) || (!dnd && t.Dnd == DndMatch.Off);

            return hsCheck && dndCheck;
        }

        /// <summary>
        /// Builds the key that stops a call firing twice. The state is part of it, so the same call
        /// can fire again after each state change. Example: "7 | Ringing | Incoming | 555".
        /// </summary>
        public static string CalcCallHash(ICallSourceModel call)
        {
            // Uses the remote side: the caller on inbound calls, the called party otherwise. A
            // null contact leaves the last field empty.
            var contact = call.Direction == CallDirection.Incoming ? call.CallerContact : call.CalledContact;

            var hash = $"{call.Id} | {call.CallState} | {call.Direction} | {contact?.DisplayTel}";
            return hash;
        }

        /// <summary>
        /// Returns the calls that satisfy every criterion. It adds their hashes to hashHistory,
        /// which the caller owns and must keep between calls, so a matched call-state combination
        /// is returned only once.
        /// </summary>
        public static MergedCallModel[] ProcessCallTrigger(CallTrigger t, MergedCallModel[] calls, HashSet<string> hashHistory)
        {
            var callModels = new List<MergedCallModel>();

            foreach (var call in calls)
            {
                var hash = CalcCallHash(call);

                // Already fired for this call in this state.
                if (hashHistory.Contains(hash))
                    continue;

                var direction = t.CallDirection == CallDirectionMatch.All;

                if (!direction && CallDirectionMap.TryGetValue(call.Direction, out var dir))
                    direction = dir == t.CallDirection;

                var matchstate = IsSameCallState(t.CallState, call);

                if (direction && matchstate)
                {
                    var scope = t.CallScope == CallScopeMatch.All;

                    if (!scope)
                    {
                        // A call with no contact counts as external and not internal.
                        var isExternal = true;
                        var isInternal = false;

                        // Picks the remote contact the opposite way round from CalcCallHash: here
                        // only Outgoing selects the called contact.
                        var contact = call.Direction == CallDirection.Outgoing ? call.CalledContact : call.CallerContact;

                        if (contact != null)
                        {
                            isExternal = contact.IsExternal;
                            isInternal = contact.IsInternal;
                        }

                        scope = (isExternal && t.CallScope == CallScopeMatch.External) || (isInternal && t.CallScope == CallScopeMatch.Internal);
                    }

                    if (scope)
                    {
                        var remoteMatched = t.RemoteTel.IsNullOrEmpty();
                        if (!remoteMatched)
                            remoteMatched = call.RemoteParty?.DialString == t.RemoteTel;

                        if (remoteMatched)
                        {
                            var localMatched = t.LocalTel.IsNullOrEmpty();
                            if (!localMatched)
                                localMatched = call.LocalParty?.DialString == t.LocalTel;

                            if (localMatched)
                            {
                                callModels.Add(call);
                                // Only matched calls are recorded, so a call filtered out now can
                                // still match later.
                                hashHistory.Add(hash);
                            }
                        }
                    }
                }
            }

            return callModels.ToArray();
        }

        /// <summary>
        /// True when the call meets the trigger's state criterion.
        /// </summary>
        public static bool IsSameCallState(CallStateMatch cs, MergedCallModel c)
        {
            var match = cs == CallStateMatch.All;

            if (match)
                return true;

            // Missed and Completed are judged only on completed calls: the whole state
            // history of every merged call, checked for Connected. An active call fails both.
            if (cs == CallStateMatch.Missed)
            {
                if (c.Completed)
                    return !c.Calls
                        .SelectMany(s => s.CallStateHistory)
                        .Any(a => a.State == CallState.Connected);
                else
                    return false;
            }

            if (cs == CallStateMatch.Completed)
            {
                if (c.Completed)
                    return c.Calls
                        .SelectMany(s => s.CallStateHistory)
                        .Any(a => a.State == CallState.Connected);
                else
                    return false;
            }

            // A current state missing from CallStateMap leaves match false.
            if (CallStateMap.TryGetValue(c.CallState, out var cs2))
                match = cs2 == cs;

            return match;
        }

        /// <summary>
        /// When the trigger event is a CRM contact lookup
        /// </summary>
        public static bool ProcessContactTrigger(ContactTrigger t, CrmLookupEventModel clem, HashSet<string> hashHistory, out CrmAddinModel addin)
        {
            var call = clem.Payload.Call;

            addin = null;

            if (hashHistory.Contains(clem.Payload.Call.Id)) // don't trigger for any other events found while looking up CRM
                return false;

            // The call id is recorded before any criterion is tested, so a call whose first lookup
            // fails never fires for later lookups.
            hashHistory.Add(clem.Payload.Call.Id);

            var direction = t.CallDirection == CallDirectionMatch.All;

            if (!direction && CallDirectionMap.TryGetValue(call.Direction, out var dir))
                direction = dir == t.CallDirection;

            if (!direction)
                return false;

            var crmResult = clem.Payload.Result;
            var entriesFound = crmResult.Records.Length;

            // If the entries found criteria isn't met, then skip
            if (t.EntriesFound == ContactEntriesFoundMatch.None && entriesFound > 0
                || t.EntriesFound == ContactEntriesFoundMatch.One && entriesFound != 1
                || t.EntriesFound == ContactEntriesFoundMatch.Multiple && entriesFound < 2)
                return false;

            // collect the matched CRM addins
            var matchingAddins = crmResult.OriginalResults.ToSafeDictionary(s => s.AddinId, s => s.First().Addin);

            // If the SPECIFIC criteria wasn't met, then continue to fail
            if (t.CrmAddinId != null && !matchingAddins.TryGetValue(t.CrmAddinId, out addin))
                return false;

            return true;
        }
    }
}
