/*
 * HookStateChanged event holding the new hook state in its own property, leaving Payload null.
 */
using IXRIRIX.Common;

namespace IXRIRIX.AddinHost.Models
{
	public class HookStateChangedEventModel : EventModel
	{
		public HookState HookState { get; }

		public HookStateChangedEventModel(HookState hookState) : base(EventType.HookStateChanged)
		{
			HookState = hookState;
		}
	}
}
