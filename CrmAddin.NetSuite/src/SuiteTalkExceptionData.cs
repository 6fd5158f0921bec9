/*
 * Holds a SuiteTalk error's code, message, type and after-submit flag in a class marked
 * serializable.
 */
using System;

namespace CrmAddin.NetSuite
{
	[Serializable]
	public class SuiteTalkExceptionData
	{
		internal bool AfterSubmitFailed { get; set; }
		internal string Code { get; set; }
		internal string Message { get; set; }
		internal string Type { get; set; }
	}
}
