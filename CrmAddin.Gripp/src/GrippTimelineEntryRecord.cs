/*
 * Represents a timeline entry record by add-in and id, adding nothing to its base.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Gripp
{
    internal class GrippTimelineEntryRecord : AddinRecord
    {
        internal GrippTimelineEntryRecord(GrippAddin addin, string id) : base(addin, id)
        {
        }
    }
}
