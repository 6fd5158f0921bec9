/*
 * Passes the addin and record id straight to the AddinRecord base, adding nothing.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ZohoRecruit
{
	internal class ActivityRecord : AddinRecord
	{
		public ActivityRecord(ICrmAddin crmAddin, string id) : base(crmAddin, id)
		{
		}
	}
}
