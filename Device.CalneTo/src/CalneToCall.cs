/*
 * Models a call that keeps a case-insensitive set of host ids, seeded from its creation info, and
 * narrows the base call's actions by removing drop, recording and transfer completion.
 */
using System;
using System.Collections.Generic;

using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;

namespace Device.CalneTo
{
    public class CalneToCall : Call
    {
        #region Public Properties

        /// <summary>
        /// Ids differing only in letter case count as one entry.
        /// </summary>
        public HashSet<string> Ids { get; set; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        #endregion


        protected internal CalneToCall(ITelephonyFeature parent, CallUpdateInfo info) :
            base(parent, info)
        {
            Ids.Add(info.HostId);
        }

        #region Call

        public override CallAction Actions
        {
            get
            {
                var f = base.Actions;
                f &= ~CallAction.Drop;
                f &= ~CallAction.RecordResume;
                f &= ~CallAction.RecordSuspend;
                f &= ~CallAction.RecordResume;
                f &= ~CallAction.TransferComplete;
                f &= ~CallAction.TransferComplete;
                // A connected call loses TransferToVoiceMail, while a ringing call keeps it if the
                // base offers it.
                if (CallState != CallState.Ringing)
                {
                    f &= ~CallAction.TransferToVoiceMail;
                }

                return f;
            }
        }

        #endregion
    }
}
