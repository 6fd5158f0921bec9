/*
 * Merges presence information about one peer that several devices report separately. Load keeps
 * each device's key/value dictionary in its own Bundle inside a concurrent dictionary keyed by
 * device id, and Unload drops that device's bundle. Each read-only property collects the values
 * stored under its own property name from every bundle through GetAll and reduces them to one
 * value. The reductions are the highest hook state, online if any device says so, the first agent
 * state or direction found, the best availability, the first non-null contact, and the union of
 * joined call centers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;

namespace IXRIRIX.Domain.Models
{
    public class PeerHubPeerInfoModel
    {
        public PeerHubPeerInfoModel(string id)
        {
            Id = id;
        }

        public HookState? HookState
        {
            get
            {
                // Picks the greatest enum value across devices; the result is null only when no
                // device reported a hook state.
                var allHookStates = GetAll<HookState>(nameof(HookState));
                return allHookStates.Any()
                    ? allHookStates.OrderByDescending(s => s).First()
                    : (HookState?) null;
            }
        }

        public static AvailabilityPair ChooseAvailability(AvailabilityPair[] res)
        {
            // Priority is the highest concrete availability, then the first InteractionState
            // entry, then the first Unknown entry. For example, [Unknown, InteractionState] yields
            // the InteractionState entry, and an empty input gives a new Unknown pair.
            if (!res.Any()) return new AvailabilityPair(IXRIRIX.Common.Availability.Unknown);

            var good = res
                .Where(w => w.Availability != IXRIRIX.Common.Availability.Unknown && w.Availability != IXRIRIX.Common.Availability.InteractionState)
                .OrderByDescending(o => o.Availability).ToArray();
            if (good.Any()) return good.First();

            var intState = res.FindIndex(f => f.Availability == IXRIRIX.Common.Availability.InteractionState);
            if (intState >= 0) return res[intState];

            var unknown = res.FindIndex(f => f.Availability == IXRIRIX.Common.Availability.Unknown);

            return unknown >= 0
                ? res[unknown]
                : new AvailabilityPair(IXRIRIX.Common.Availability.Unknown);
        }

        public bool IsOnline
        {
            get
            {
                // Ordering by true as 1 and false as 0 makes the result true if any device reports
                // online; no reports gives false.
                var allIsOnline = GetAll<bool>(nameof(IsOnline));
                return allIsOnline.Any() && allIsOnline
                           .OrderByDescending(Convert.ToInt32).First();
            }
        }

        public AgentStatePair AgentState
        {
            get
            {
                var allStates = GetAll<AgentStatePair>(nameof(AgentState));
                return allStates.Any()
                    ? allStates.First()
                    : AgentStatePair.Unknown;
            }
        }

        public AvailabilityPair Availability
        {
            get
            {
                var res = GetAll<AvailabilityPair>(nameof(Availability));
                return ChooseAvailability(res);
            }
        }

        public string Id { get; }

        public ContactModel OtherParty
        {
            get
            {
                var res = GetAll<Contact>(nameof(OtherParty));

                // Null contacts are skipped; if none remain, FromContact receives null.
                return ContactModel.FromContact(res.FirstOrDefault(f => f != null));
            }
        }

        public CallDirection DirectionState
        {
            get
            {
                var res = GetAll<CallDirection>(nameof(DirectionState));

                return res.Any()
                    ? res.First()
                    : CallDirection.Unknown;
            }
        }

        public string[] JoinedCallCenters
        {
            get
            {
                var allJoinedModes = GetAll<string[]>(nameof(JoinedCallCenters));
                // Flattens every device's array and removes duplicate call center entries.
                return allJoinedModes.SelectMany(s => s).Distinct().ToArray();
            }
        }

        private T[] GetAll<T>(string key)
        {
            var res = new List<T>();
            // Only bundles whose GetAs succeeds for the key contribute, in the dictionary's
            // enumeration order.
            foreach (var bundle in _infos.Values)
                if (bundle.GetAs(key, out T ret))
                    res.Add(ret);
            return res.ToArray();
        }

        public void Unload(string deviceId)
        {
            // Removing an unknown device id does nothing.
            _infos.TryRemove(deviceId, out var _);
        }

        public UpdateResult Load(string deviceId, IReadOnlyDictionary<string, object> uinfo)
        {
            // A device's first report creates an empty bundle, then the new values are merged into
            // it; the returned UpdateResult comes from Bundle.UpdateFrom.
            var bundle = _infos.GetOrAdd(deviceId,
                s =>
                {
                    return new Bundle();
                });

            return bundle.UpdateFrom(uinfo);
        }

        private readonly ConcurrentDictionary<string, Bundle> _infos
            = new ConcurrentDictionary<string, Bundle>();
    }
}
