/*
 * Declares an internal event record type that takes all its state and behaviour from AddinRecord.
 */
using System.Diagnostics.CodeAnalysis;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Vtiger
{
	/// <summary>
	/// Represents an event
	/// </summary>
	[SuppressMessage("ReSharper", "RedundantOverriddenMember")]
	[SuppressMessage("ReSharper", "PossibleMultipleEnumeration")]
	[SuppressMessage("ReSharper", "MemberCanBeProtected.Global")]
	internal class EventRecord : AddinRecord
	{
		/// <summary>
		/// Passes the add-in and record id unchanged to the base constructor.
		/// </summary>
		public EventRecord(ICrmAddin crmAddin, string id)
            : base(crmAddin, id)
		{
		}
	}
}
