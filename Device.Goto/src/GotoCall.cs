/*
 * Represents one Goto hub call: it keeps the StateObject payload it was created with, removes a
 * fixed set of actions from those the base call offers, and collects the leg ids carried by later
 * update payloads.
 */
using System.Collections.Generic;
using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;

namespace Device.Goto
{
    public class GotoCall : Call
    {
        public new class StateObject
        {
            public string CallId { get; set; }
            public string LegId { get; set; }
            public string Participant { get; set; }
        }

        /// <summary>
        /// A repeated leg id is stored once; ProcessCallEvent removes legs on hangup and drops the
        /// hub call when the set is empty.
        /// </summary>
        public HashSet<string> CallLegs { get; } = new HashSet<string>();

        protected internal GotoCall(ITelephonyFeature parent, CallUpdateInfo info) : base(parent, info)
        {
            CurrentState = info.Data.Cast<StateObject>();
        }

        public StateObject CurrentState { get; private set; }

        /// <summary>
        /// Each listed flag is cleared from whatever the base allows, so none of them is ever
        /// offered for this call.
        /// </summary>
        public override CallAction Actions
            => base.Actions &
               ~(CallAction.Hold | CallAction.ConferenceStart | CallAction.Conference | CallAction.TransferCancel |
                 CallAction.RecordResume | CallAction.RecordSuspend | CallAction.Unhold | CallAction.Pickup |
                 CallAction.Answer | CallAction.Hangup | CallAction.Deflect | CallAction.TransferBlind | CallAction.TransferConsult);

        public override UpdateResult Update(CallUpdateInfo info)
        {
            UpdateResult rv = base.Update(info);

            StateObject payload = info.Data.Cast<StateObject>();
            if (payload == null)
            {
                return rv;
            }

            CallLegs.Add(payload.LegId);

            return rv;
        }
    }
}
