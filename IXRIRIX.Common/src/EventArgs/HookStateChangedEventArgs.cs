/*
 * Event data holding the previous and new HookState values, both fixed at construction so handlers
 * can see the transition.
 */
using System;

namespace IXRIRIX.Common.EventArgs
{
	public class HookStateChangedEventArgs : System.EventArgs
	{
		public HookStateChangedEventArgs(HookState oldState, HookState newState)
		{
			OldState = oldState;
			NewState = newState;
		}

		public HookState OldState { get; }
		public HookState NewState { get; }
	}
}
