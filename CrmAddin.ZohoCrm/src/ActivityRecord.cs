/*
 * Activity record that passes the add-in and id unchanged to AddinRecord.
 */
using System.Dynamic;
using Newtonsoft.Json;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ZohoCrm
{
	class ActivityRecord : AddinRecord
	{
		public ActivityRecord(ICrmAddin crmAddin, string id) : base(crmAddin, id)
		{
		}
	}
}
