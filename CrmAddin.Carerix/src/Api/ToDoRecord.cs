/*
 * A record handle for a to-do, identified by its add-in and id.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Carerix.Api
{
	class ToDoRecord : AddinRecord
	{
		// new entity
		public ToDoRecord(ICrmAddin crmAddin, string id) : base (crmAddin, id)
		{
		}
	}
}
