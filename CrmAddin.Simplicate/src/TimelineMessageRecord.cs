/*
 * A record that only passes the add-in and id to its base.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Simplicate
{
	internal class TimelineMessageRecord : AddinRecord
	{
		internal TimelineMessageRecord(SimplicateAddin simplicate, string id) : base(simplicate, id)
		{
		}
	}
}
