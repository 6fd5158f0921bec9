/*
 * Matches device events on hook state and do-not-disturb. Process returns true only when both
 * parts match. The Forwarding setting is stored but not consulted here.
 */
using System.Collections.Generic;
using IXRIRIX.Common;

namespace Addin.Events.Triggers
{
    [System.Serializable]
    public class DeviceTrigger : Trigger
    {
        private static readonly Dictionary<HookState, HookStateMatch> HookStateMap = new Dictionary<HookState, HookStateMatch>
        {
            { IXRIRIX.Common.HookState.Ringing, HookStateMatch.Ringing },
            { IXRIRIX.Common.HookState.Held, HookStateMatch.Held },
            { IXRIRIX.Common.HookState.Offhook, HookStateMatch.OffHook },
            { IXRIRIX.Common.HookState.Onhook, HookStateMatch.OnHook },
            { IXRIRIX.Common.HookState.Offline, HookStateMatch.Offline }
        };

        public DeviceTrigger()
            : base(TriggerType.Device)
        {
        }

        public HookStateMatch HookState { get; set; }
        public ForwardingMatch Forwarding { get; set; }
        public DndMatch Dnd { get; set; }

        /// <summary>
        /// A hook state missing from HookStateMap matches only a rule of All.
        /// </summary>
        public bool Process(HookState hookState, bool dnd)
        {
            var hookMatch = false;
            hookMatch = HookState == HookStateMatch.All;
            if (!hookMatch && HookStateMap.TryGetValue(hookState, out var map))
                hookMatch = map == HookState;

            var dndMatch = false;
            dndMatch = Dnd == DndMatch.All;
            // With the rule set to On, dnd true matches and dnd false does not; Off is the
            // reverse.
            if (!dndMatch)
                dndMatch = dnd && Dnd == DndMatch.On || !dnd && Dnd == DndMatch.Off;

            return hookMatch && dndMatch;
        }
    }
}
