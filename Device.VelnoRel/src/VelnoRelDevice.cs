/*
 * Adapts a telephony backend's call and queue records to the common device model. A call carries a
 * StateObject taken from its update data, which wraps the JSON call record. Each update that holds
 * such a state replaces it and records the original call id as custom data before the base update
 * runs. The actions a call offers are trimmed by address and call state. A call queue can be built
 * from either an XML or a JSON queue record.
 */
using Device.VelnoRel.Client.DTO.Json;
using Device.VelnoRel.Client.DTO.Xml;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;

namespace Device.VelnoRel
{
    public class VelnoRelCall : IXRIRIX.Common.Device.Call
    {
        public override bool AnswerRequiresPrimary => true;

        protected internal VelnoRelCall(IXRIRIX.Common.Device.Features.ITelephonyFeature parent, IXRIRIX.Common.Device.CallUpdateInfo info)
            : base(parent, info)
        {
            CurrentState = (StateObject)info.Data.Cast<VelnoRelCall.StateObject>();
        }

        public StateObject CurrentState { get; private set; }

        public override CallAction Actions
        {
            get
            {
                var actions = base.Actions;
                // If any address contains "m@" or "wp@", mute, unmute and record-suspend are taken
                // away.
                if (Aors.Any(a => a.Contains("m@") || a.Contains("wp@")))
                {
                    actions &= ~CallAction.Mute;
                    actions &= ~CallAction.Unmute;
                    actions &= ~CallAction.RecordSuspend;
                }
                // A held call can't be held again, and a ringing call can't be hung up.
                if (CallState == CallState.Held)
                    actions &= ~CallAction.Hold;
                if (CallState == CallState.Ringing)
                    actions &= ~CallAction.Hangup;
                // Record resume and record suspend are removed for every call, whatever its state.
                actions &= ~CallAction.RecordResume;
                actions &= ~CallAction.RecordSuspend;
                return actions;
            }
        }

        public override UpdateResult Update(CallUpdateInfo info)
        {
            var currentState = info.Data.Cast<VelnoRelCall.StateObject>();
            // If the data holds no state, CurrentState keeps its previous value, but the base
            // update still runs.
            if (currentState != null)
            {
                // A new dictionary is assigned here, so it replaces any custom data already set on
                // info.
                info.CustomDataAddOrUpdate = new Dictionary<string, string>
                {
                    { "VelnoRelOrigCallId", currentState.CallDto.OrigCallid }
                };
                CurrentState = currentState;
            }

            return base.Update(info);
        }

        /// <summary>
        /// Only CallDto is fixed at construction; the ids and host fields can be set later.
        /// </summary>
        public class StateObject
        {
            public StateObject(Device.VelnoRel.Client.DTO.Json.CallDto call)
            {
                CallDto = call;
            }

            public string SessionId { get; set; }

            public string UserId { get; set; }
            public string CallId { get; set; }
            public string OtherCallId { get; set; }

            public string HostName { get; set; }

            public string Domain { get; set; }

            public bool DelayRemoveProcessing { get; set; }
            public Device.VelnoRel.Client.DTO.Json.CallDto CallDto { get; }
        }
    }

    public class VelnoRelCallCenter : IXRIRIX.Common.Device.CallCenter
    {
        public VelnoRelCallCenter(IXRIRIX.Common.Device.Features.IAgentFeature parent, xmlCallqueue cq)
            : base(parent, cq.queue_name)
        {
            this.Name = cq.description;
        }
        /// <summary>
        /// Unlike the XML form, this one also uses the queue name as the phone number.
        /// </summary>
        public VelnoRelCallCenter(IXRIRIX.Common.Device.Features.IAgentFeature parent, CallQueueDto cq)
            : base(parent, cq.QueueName)
        {
            this.PhoneNumber = cq.QueueName;
            this.Name = cq.Description;
        }
    }
}
