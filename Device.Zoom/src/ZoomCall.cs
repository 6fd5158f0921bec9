/*
 * Represents a call on this device type whose set of permitted call actions is narrower than the
 * base call's.
 */
using IXRIRIX.Common;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Misc;

namespace Device.Zoom {
    public class ZoomCall: Call {
        protected internal ZoomCall(ITelephonyFeature parent, CallUpdateInfo info)
            : base(parent, info) { }

        #region enabled/disabled actions

        /// <summary>
        /// Clears each listed flag from whatever the base allows. As a result, answer, hang up,
        /// hold, unhold, deflect, transfer, conference, recording and digit actions are never
        /// offered, even when the base mask includes them.
        /// </summary>
        public override CallAction Actions
            => base.Actions
               & ~CallAction.Conference
               & ~CallAction.RecordResume
               & ~CallAction.RecordSuspend
               & ~CallAction.Hangup
               & ~CallAction.Unhold
               & ~CallAction.Deflect
               & ~CallAction.SendDigits
               & ~CallAction.TransferToVoiceMail
               & ~CallAction.Answer
               & ~CallAction.Hold & ~CallAction.TransferBlind & ~CallAction.TransferConsult;

        #endregion
    }
}
