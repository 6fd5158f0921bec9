/*
 * Event data holding the old and new Dnd flags, both fixed at construction so handlers can compare
 * them.
 */
using System;

namespace IXRIRIX.Common.EventArgs
{
	public class DndChangedEventArgs : System.EventArgs
	{
		public bool OldDnd { get; }
		public bool NewDnd { get; }

		public DndChangedEventArgs(bool oldDnd, bool newDnd)
		{
			OldDnd = oldDnd;
			NewDnd = newDnd;
		}
	}
}
