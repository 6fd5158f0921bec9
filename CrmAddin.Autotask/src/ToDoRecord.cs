/*
 * Declares a record type that only passes its add-in and id on to AddinRecord.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Autotask
{
	// ReSharper disable once InconsistentNaming
	internal class ToDoRecord : AddinRecord
	{
		public ToDoRecord(ICrmAddin crmAddin, string id) : base(crmAddin, id)
		{
		}
	}
}
