/*
 * Represents a CRM activity record by its id, with nothing added.
 */
namespace CrmAddin.ReallySimpleSystems
{
  class ActivityRecord : IXRIRIX.Common.CrmAddin.AddinRecord
  {
    public ActivityRecord(IXRIRIX.Common.CrmAddin.ICrmAddin crmAddin, string id) : base(crmAddin, id)
    {
    }
  }
}
