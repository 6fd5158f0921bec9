/*
 * Record for a Kustomer conversation, holding only the add-in and the conversation id.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Kustomer
{
    #pragma warning disable 1591

    internal class KustomerConversationRecord : AddinRecord
    {
        internal KustomerConversationRecord(KustomerAddin addin, string id) : base(addin, id) { }
    }
}
