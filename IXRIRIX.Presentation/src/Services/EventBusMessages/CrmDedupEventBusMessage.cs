/*
 * Event bus message tying a call to an add-in id and a dedup token, all fixed at construction.
 */
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Presentation.Services.EventBusMessages
{
    public class CrmDedupEventBusMessage : EventBusMessage
    {
        public ICallSourceModel Call { get; }

        public string AddinId { get; }

        public string DedupToken { get; }

        public CrmDedupEventBusMessage(ICallSourceModel call, string addinId, string dedupToken)
        {
            Call = call;
            AddinId = addinId;
            DedupToken = dedupToken;
        }
    }
}
