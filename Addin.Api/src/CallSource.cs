/*
 * Holds call data as an ICallSourceModel. By default it marks the call completed and sets
 * CallState to the combined ringing, talking and routing flags. CustomData comes only from the
 * constructor and is null when none is passed.
 */
using System;
using System.Collections.Generic;
using IXRIRIX.Common;
using IXRIRIX.Domain.Models;

namespace Addin.Api
{
    internal class CallSource : ICallSourceModel
    {
        public ContactModel CallerContact { get; set; }
        public ContactModel CalledContact { get; set; }
        public CallState CallState { get; set; } = CallState.Ringing | CallState.TalkingA | CallState.TalkingB | CallState.Routing;
        public CallDirection Direction { get; set; }
        public TimeSpan Duration { get; set; }
        public DateTime StartTimeUtc { get; set; }
        public string Id { get; set; }
        public bool Completed { get; set; } = true;
        public Dictionary<string, string> CustomData { get; }

        public CallSource(Dictionary<string, string> customData = null)
        {
            CustomData = customData;
        }
    }
}
