/*
 * Event data holding one outcome code string, fixed at construction.
 */
using System;

namespace IXRIRIX.Common.EventArgs
{
	public class OutcomeChangedEventArgs : System.EventArgs
	{
		public OutcomeChangedEventArgs(string outcomeCode)
			=> OutcomeCode = outcomeCode;

		public string OutcomeCode { get; }
	}
}
