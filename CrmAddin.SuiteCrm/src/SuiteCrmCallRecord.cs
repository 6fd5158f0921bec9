/*
 * Represents a SuiteCRM call activity record, created with ids like "Calls/id".
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.SuiteCrm
{
	class SuiteCrmCallRecord : AddinRecord
	{
		public SuiteCrmCallRecord(SuiteCrmAddin crmAddin, string id) : base(crmAddin, id)
		{
		}
	}
}
