/*
 * Event data holding one absence text string, fixed at construction.
 */
using System;

namespace IXRIRIX.Common.EventArgs
{
	public class AbsenceTextEventArgs : System.EventArgs
	{
		public AbsenceTextEventArgs(string absenceText)
			=> AbsenceText = absenceText;

		public string AbsenceText { get; }
	}
}
