using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.MethodCrm.Api
{
	/// <summary>
	/// Since we have Activity records embedded in the Method Contact records,
	/// 
	/// 1. Manufacture a way to cache the Activity (details) changes, and
	/// 2. Handle the case where the user wants to reply to a specific record
	///      (ie we try to create a new Activity of the type they clicked "reply"
	///      on).
	/// </summary>
	class ActivityRecordType : AddinRecord
	{
		internal string ActivityId { get; }
		/// <summary>
		/// The record key is "Activity/" plus the id, for example "Activity/42". ActivityId keeps
		/// the bare id.
		/// </summary>
		public ActivityRecordType(ICrmAddin crmAddin, string activityId) : base(crmAddin, $"Activity/{activityId}")
		{
			ActivityId = activityId;
		}
	}
}
