/*
 * Add-in record whose constructor hands the add-in and id to AddinRecord.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ExactOnline.Types
{
    class CommNoteRecord : AddinRecord
    {
        public CommNoteRecord(ICrmAddin crmAddin, string id) : base(crmAddin, id)
        {
        }
    }
}
