/*
 * Mutable per-call record: the merged call model, a missed flag, the last state, the time of the
 * last ringing, and ringing versus other durations.
 */
using System;
using IXRIRIX.Common;

namespace CrmAddin.Legacy
{
    internal class LegacyCallInfo
    {
        internal IXRIRIX.Domain.Models.MergedCallModel Call { get; set; }
        internal bool Missed { get; set; }
        internal CallState LastState { get; set; }
        internal DateTimeOffset? LastRinging { get; set; }
        internal TimeSpan DurationRinging { get; set; }
        internal TimeSpan DurationOther { get; set; }
    }
}
