using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;

namespace Device.Telepo
{
	public class TelepoCall : Call
	{
		protected internal TelepoCall(ITelephonyFeature parent, CallUpdateInfo info) : base(parent, info) { }

		public override CallAction Actions
		{
			get
			{
				// Clears the answer, deflect, transfer, conference, hold and unhold actions from
				// whatever the base call offers, so the UI never offers them; the matching feature
				// methods throw NotImplementedException.
				return base.Actions &
					~CallAction.Answer &
					~CallAction.Deflect &
					~CallAction.TransferComplete &
					~CallAction.Conference &
					~CallAction.TransferConsult &
					~CallAction.TransferBlind &
					~CallAction.Hold &
					~CallAction.Unhold;
			}
		}
	}
}
