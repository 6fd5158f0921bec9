/*
 * Adapts a generic telephony call to SIP. On each update, an optional early-media flag is taken
 * from the update payload before the base class applies the rest. The offered actions are the base
 * set, reshaped by call state and SIP branding settings.
 */
using System.Collections.Generic;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;

namespace Device.NewSip
{
    internal class SipCall : Call
    {
        internal SipCall(ITelephonyFeature feature, CallUpdateInfo info) : base(feature, info)
        {
        }

        public override UpdateResult Update(CallUpdateInfo info)
        {
            // Payloads of another type, or a null flag, keep the previous early-media value.
            if (info.Data is StateObject data)
            {
                if (data.ExistsEarlyMedia.HasValue)
                {
                    this.ExistsEarlyMedia = data.ExistsEarlyMedia.Value;
                }
            }

            return base.Update(info);
        }

        public bool ExistsEarlyMedia { get; private set; }

        public override Dictionary<CallAction, string> GetCustomCallActionsNames()
        {
            // Null means no custom names. A reject label is given only while dialing and when the
            // configured reject method text is non-empty.
            if (base.CallState == CallState.Dialing && !IXRIRIX.Common.Branding.Branding.Sip.RejectMethod.Value.IsNullOrEmpty())
            {
                return new Dictionary<CallAction, string>()
                {
                    [CallAction.Reject] = IXRIRIX.Common.Branding.Branding.Sip.RejectMethod.Value
                };
            }
            return null;
        }

        public override CallAction Actions
        {
            get
            {
                CallAction actions = base.Actions;

                // Conference is always removed and no later step adds it back.
                actions &= ~CallAction.Conference;

                if (base.CallState == CallState.Dialing && IXRIRIX.Common.Branding.Branding.Sip.UseReject.Value)
                {
                    actions |= CallAction.Reject;
                }

                if (!IXRIRIX.Common.Branding.Branding.Sip.UseDeflect.Value)
                {
                    actions &= ~CallAction.TransferConsult;
                }

                // For example, a muted conferenced call gains Drop and Unmute and keeps Deflect,
                // while calls in other states lose Deflect.
                if (base.CallState == CallState.Conferenced)
                {
                    actions |= CallAction.Drop;
                    actions |= this.IsMuted ? CallAction.Unmute : CallAction.Mute;
                }

                if (base.CallState != CallState.Conferenced)
                {
                    actions &= ~CallAction.Deflect;
                }

                return actions;
            }
        }

        internal class StateObject
        {
            public bool? ExistsEarlyMedia { get; set; }
        }
    }
}
