/*
 * Represents one activity record, passing the base the key "Activity/" plus its id and keeping the
 * bare id.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.SmartOffice.Api
{
	class ActivityRecordType : AddinRecord
	{
		internal string ActivityId { get; }

		public ActivityRecordType( ICrmAddin crmAddin, string activityId )
			: base( crmAddin, "Activity/" + activityId )
		{
			ActivityId = activityId;
		}
	}
}
