/*
 * Event bus message for adding a CRM contact. It is built either with only a record type, or with
 * contact info plus an optional call and dedup token.
 */
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Presentation.Services.EventBusMessages
{
    public class CrmAddContactEventBusMessage : EventBusMessage
    {
        public CrmAddressBookRecordTypeModel RecordType { get; }

        public CrmContactInfoModel Info { get; }

        public ICallSourceModel Call { get; }

        public string DedupToken { get; }

        /// <summary>
        /// Leaves Info, Call and DedupToken null.
        /// </summary>
        public CrmAddContactEventBusMessage(CrmAddressBookRecordTypeModel recordType)
        {
            RecordType = recordType;
        }

        public CrmAddContactEventBusMessage(CrmContactInfoModel info, ICallSourceModel call = null, string dedupToken = null)
        {
            Info = info;
            Call = call;
            DedupToken = dedupToken;
        }
    }
}
