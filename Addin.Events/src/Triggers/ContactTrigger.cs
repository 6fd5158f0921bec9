/*
 * Decides whether a CRM lookup result for a call matches the rule. It checks call direction, the
 * number of entries found and, optionally, which CRM integration answered. Each call id is
 * evaluated at most once per trigger instance. On a match with CrmAddinId set, the answering
 * integration is returned through the out parameter.
 */
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.AddinHost.Models;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Domain.Models;

namespace Addin.Events.Triggers
{
    [System.Serializable]
    public class ContactTrigger : Trigger
    {
        private readonly HashSet<string> _hashHistory = new HashSet<string>();

        public ContactTrigger()
            : base(TriggerType.Contact)
        {
        }

        public CallDirectionMatch CallDirection { get; set; }
        public ContactEntriesFoundMatch EntriesFound { get; set; }
        public string CrmAddinId { get; set; }

        public bool Process(CrmLookupEventModel clem, out CrmAddinModel addin)
        {
            var call = clem.Payload.Call;
            addin = null;

            // The id is recorded before any check, so a call that fails here is never evaluated
            // again by this trigger.
            if (_hashHistory.Contains(clem.Payload.Call.Id))
                return false;

            _hashHistory.Add(clem.Payload.Call.Id);

            var dirMatch = CallDirection == CallDirectionMatch.All;
            if (!dirMatch && CallTrigger.CallDirectionMap.TryGetValue(call.Direction, out var callDirectionMatch))
                dirMatch = callDirectionMatch == CallDirection;
            if (!dirMatch)
                return false;

            var info = clem.Payload.Result;
            var numOfResults = info.OriginalResults.Length;

            // None needs zero results and One exactly one. Multiple relies on the result name
            // being "(Multiple matches)", and All passes every count.
            var numberOfResultsMismatch = EntriesFound == ContactEntriesFoundMatch.None && numOfResults != 0 || 
                                          (EntriesFound == ContactEntriesFoundMatch.One && numOfResults != 1 ||
                                           EntriesFound == ContactEntriesFoundMatch.Multiple &&
                                           info.Name != "(Multiple matches)");

            if (numberOfResultsMismatch)
                return false;

            // Results are keyed by addin id. A null CrmAddinId accepts any integration and leaves
            // addin null.
            var finalResults = info.OriginalResults.ToSafeDictionary(s => s.AddinId, s => s.First().Addin);

            if (CrmAddinId != null && !finalResults.TryGetValue(CrmAddinId, out addin))
                return false;

            return true;
        }
    }
}
