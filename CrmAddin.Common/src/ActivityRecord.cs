/*
 * Base record type that, by default, can be shown but not shown in edit mode.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Common
{
	public abstract class ActivityRecord : AddinRecord
	{
		public ActivityRecord(ICrmAddin crmAddin, string id) : base(crmAddin, id) { }

		public virtual bool SupportsShowRecord => true;

		public virtual bool SupportsShowRecordInEditMode => false;
	}
}
