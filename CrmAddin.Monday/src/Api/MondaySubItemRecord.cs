/*
 * Builds an add-in record for a subitem: board "12" and subitem "34" give the key "12/pulses/34".
 */
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Domain;

namespace CrmAddin.Monday.Api
{
	internal class MondaySubItemRecord : AddinRecord
	{
		public MondaySubItemRecord(MondayAddin addin, string boardId, string subitemId)
			: base(addin, boardId + "/pulses/" + subitemId)
		{
		}
	}
}
