using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.CurrentRms
{
    // A call logged as a Current RMS activity.
    internal class ActivityRecord : AddinRecord
    {
        internal ActivityRecord(ICrmAddin addin, string id) : base(addin, id)
        {
        }
    }
}
