using System;
using System.Collections.Generic;

namespace IXRIRIX.Common.CrmAddin
{
    /// <summary>
    /// A phone call to be logged as a CRM activity.
    /// </summary>
    [Serializable]
    public class CallActivityObject : ActivityObject
    {
        public CallActivityObject() : base(ActivityType.CallActivity)
        {
        }

        public string CallId { get; set; }
        public ActivityContact Caller { get; set; }
        public ActivityContact Called { get; set; }
        // UTC start of the call.
        public DateTime Start { get; set; }
        public TimeSpan Duration { get; set; }
        public CallDirection Direction { get; set; }
        public CausesActivityContact CausesActivity { get; set; }
        public Dictionary<string, string> CustomData { get; set; }
        public bool Completed { get; set; }

        private static string NameOf(ActivityContact c) =>
            c == null ? "unknown" : !string.IsNullOrEmpty(c.DisplayName) ? c.DisplayName : c.DisplayTel ?? c.DialString ?? "unknown";

        public override string Subject => $"Call from {NameOf(Caller)} to {NameOf(Called)}";

        public override string Description =>
            $"{Direction} call from {NameOf(Caller)} ({Caller?.DisplayTel}) to {NameOf(Called)} ({Called?.DisplayTel}), started {Start.ToLocalTime():g}, duration {Duration:hh\\:mm\\:ss}";
    }
}
