/*
 * Represents a call on this device whose state comes from updates carrying a StateObject payload.
 * Update keeps the first Type it sees and stores each payload under its lowercased Tag, so a later
 * payload with the same tag replaces the earlier one. Once any payload sets ClickToDial, it stays
 * set. Actions narrows the base actions: hangup and unhold are always removed, and conference is
 * offered only while connected.
 */
using System;
using System.Collections.Generic;
using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;

namespace Device.VeldeDor
{
    public class VeldeDorCall : Call
    {
        public Dictionary<string, StateObject> Tags { get; } = new Dictionary<string, StateObject>();
        public bool ClickToDial;
        public string Type;

        protected internal VeldeDorCall(ITelephonyFeature parent, CallUpdateInfo info) : base(parent, info)
        {
        }

        public override CallAction Actions {
            get
            {
                var res = base.Actions;
                res &= ~CallAction.Hangup;
                res &= ~CallAction.Unhold;

                //only allow bridging when we're connected
                if(CallState != CallState.Connected)
                    res &= ~CallAction.Conference;

                return res;
            }
        }
        public override UpdateResult Update(CallUpdateInfo info)
        {
            var res = base.Update(info);
            var data = info.Data.Cast<StateObject>();
            // When the update carries no StateObject, only the base update applies.
            if (data == null)
                return res;

            if (Type == null) { 
                Type = data.Type;
            }

            var tag = data.Tag?.ToLower();
            if (tag != null)
            {
                Tags[tag] = data;
            }

            // ClickToDial is only ever set to true here, so a later update with false does not
            // clear it.
            if (data.ClickToDial)
                ClickToDial = data.ClickToDial;

            return res;
        }
        
        public class StateObject
        {
            public string Type { get; set; }
            public string Tag { get; set; }
            public string TransportId { get; set; }
            public string OriginalId { get; internal set; }
            public bool ClickToDial { get; set; }
        }
    }
}
