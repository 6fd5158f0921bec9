/*
 * Specializes the common device call for SIP. Update picks mute requests out of incoming update
 * data and then hands the info to the base class. Actions edits the base action set according to
 * call state and branding settings. GetCustomCallActionsNames supplies a branded label for the
 * reject action on incoming calls.
 */
using System.Collections.Generic;
using Microsoft.IdentityModel.Tokens;
using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Branding;
namespace Telephony
{
    class SipCall : IXRIRIX.Common.Device.Call
    {
        internal SipCall(ITelephonyFeature parent, CallUpdateInfo info)
            : base(parent, info)
        {
        }
        public override UpdateResult Update(CallUpdateInfo info)
        {
            // The as cast yields null for any other data type, so such updates go straight to the
            // base; a MuteUpdateData whose MuteRequest is null leaves Muted unchanged.
            var data = info.Data as MuteUpdateData;
            if (data != null)
            {
                if (data.MuteRequest != null)
                    Muted = data.MuteRequest.Value;
            }
            return base.Update(info);
        }

        public override CallAction Actions
        {
            get
            {
                // Starts from the base set and clears or adds bits, and voicemail transfer is
                // always removed. For example, an incoming call with UseReject on gains
                // OutRejected, and with UseDeflect off it also loses TransferAttended.
                CallAction actions = base.Actions;
                actions &= ~CallAction.TransferToVoiceMail;

                if (CallState == CallState.Incoming && Branding.Sip.UseReject.Value)
                {
                    actions = actions | CallAction.OutRejected;
                }

                if (Branding.Sip.UseDeflect.Value == false)
                {
                    actions &= ~CallAction.TransferAttended;
                }

                //  #7760 - On Broadworks system, the call isnt put into hold when second call is accepted.
                if (CallState == CallState.Alerting)
                {
                    actions |= CallAction.AcceptHold;
                    // Exactly one of MuteCall or UnmuteCall is added, picked from IsMuted.
                    actions |= IsMuted ? CallAction.UnmuteCall : CallAction.MuteCall;
                }

                if (CallState != CallState.Alerting)
                {
                    actions &= ~CallAction.AcceptMute;
                }
                return actions;
            }

        }
        public override Dictionary<CallAction, string> GetCustomCallActionsNames()
        {
            // Returns null rather than an empty dictionary when no custom name applies; only an
            // incoming call with a non-empty RejectMethod gets a label, for OutRejected.
            if (CallState == CallState.Incoming)
            {
                if (!Branding.Sip.RejectMethod.Value.IsNullOrEmpty())
                    return new Dictionary<CallAction, string>() { { CallAction.OutRejected, Branding.Sip.RejectMethod.Value } };
            }
            return null;
        }
        public bool Muted
        {
            get;
            private set;
        }

        internal class MuteUpdateData
        {
            public bool? MuteRequest
            {
                get;
                set;
            }
        }
    }
}
