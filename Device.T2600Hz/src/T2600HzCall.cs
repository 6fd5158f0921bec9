/*
 * A call that removes unsupported actions from the base set and, after each base update, stores
 * the state object carried in the update data. It keeps one connection id per Aor plus the most
 * recent state.
 */
using System.Collections.Generic;

using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;

namespace Device.T2600Hz
{
    public class T2600HzCall : Call
    {
        public new class StateObject
        {
            public string Aor { get; set; }
            public string ConnectionId { get; set; }
        }
        /// <summary>
        /// Keyed by Aor; only the first ConnectionId seen for an Aor is kept, and later updates for
        /// it leave the entry unchanged.
        /// </summary>
        public Dictionary<string, string> ConnectionIds { get; } = new Dictionary<string, string>();
        protected internal T2600HzCall(ITelephonyFeature parent, CallUpdateInfo info) : base(parent, info)
        {
        }
        public StateObject CurrentState { get; private set; } = null;
        public override CallAction Actions => base.Actions & ~CallAction.Answer & ~CallAction.RecordResume &
            ~CallAction.Hold & ~CallAction.SendDigits & ~CallAction.Unhold & ~CallAction.Deflect & ~CallAction.TransferComplete & ~CallAction.TransferConsult;   // Remove unsupported actions
        public override UpdateResult Update(CallUpdateInfo info)
        {
            // The base update always runs first, and its result is what gets returned.
            var res = base.Update(info);
            var data = info.Data.Cast<StateObject>();
            // With no state data, CurrentState keeps its previous value.
            if (data == null)
                return res;
            if (!ConnectionIds.ContainsKey(data.Aor))
                ConnectionIds.Add(data.Aor, data.ConnectionId);
            // CurrentState holds the latest reported state.
            CurrentState = data;
            return res;
        }
    }
}
