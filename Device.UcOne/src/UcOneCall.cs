using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;

namespace Device.UcOne
{
	/// <summary>
	/// Call whose available actions are narrowed to what this softphone integration can carry out;
	/// state handling comes from the base class.
	/// </summary>
	internal class UcOneCall : Call
	{
		internal UcOneCall(ITelephonyFeature parent, CallUpdateInfo info) : base(parent, info)
		{

		}
		public override CallAction Actions
		{
			get
			{
				CallAction fromBase = base.Actions;
				if (CallState == CallState.Held)
				{
					// Touch tones are refused while the call is on hold.
					fromBase &= ~CallAction.SendDigits; //cannot send dtmf in hold
				}

				fromBase &= ~CallAction.TransferConsult; //пока не поддерживаем transfer
				fromBase &= ~CallAction.Conference; //пока не поддерживаем conference
				fromBase &= ~CallAction.ConferenceStart; //пока не поддерживаем conference

				// Pickup and parking are always removed, whatever the call state.
				fromBase &= ~CallAction.Pickup;
				fromBase &= ~CallAction.Park;
				fromBase &= ~CallAction.Park;

				return fromBase;
			}
		}
	}
}
