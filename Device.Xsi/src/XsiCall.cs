/*
 * Call that narrows the base call's actions using XSI call data and branding. Update stores
 * whether the server allows answering, plus the XSI call ids. Actions then removes or adds flags
 * in a fixed order.
 */
namespace Device.Xsi
{
	using IXRIRIX.Common;
	using IXRIRIX.Common.Branding;
	using IXRIRIX.Common.Device;
	using IXRIRIX.Common.Device.Features;
	using IXRIRIX.Common.Extensions;
	using IXRIRIX.Common.Misc;
	using System.Collections.Generic;
	using System.Linq;

	internal class XsiCall : Call
	{
		public override bool AnswerRequiresPrimary => false;

		protected internal XsiCall(ITelephonyFeature parent, CallUpdateInfo info, bool allowSendDtmf) : base(parent, info)
		{
			_allowSendDtmf = allowSendDtmf;
		}

		private bool _allowAnswer = true;
		private readonly bool _allowSendDtmf;

		public override UpdateResult Update(CallUpdateInfo info)
		{
			var t = info.Data as Client.Call;
			if (t != null)
			{
				// The server sends allowAnswer only when answering is possible, so only its
				// presence is tested.
				_allowAnswer = t.allowAnswer != null;
				info.CustomDataAddOrUpdate = new Dictionary<string, string>
				{
					{ "XsiCallId", t.callId },
					{ "XsiExtTrackingId", t.extTrackingId },
				};
			}
			return base.Update(info);
		}

		public override CallAction Actions
		{
			get
			{
				var actions = base.Actions;
				if (!_allowAnswer)
				{
					actions &= ~CallAction.Answer;
				}
				if (!Branding.Xsi.AllowRemoteDeviceConsult.Value)
				{
					// Applies only when branding disallows consult for remote devices and some
					// address contains "RemoteOffice".
					if (Aors.Any(a => a.Contains("RemoteOffice")))
						actions &= ~CallAction.TransferConsult;
				}
				if (!_allowSendDtmf)
				{
					actions &= ~CallAction.SendDigits;
				}
				// Blind transfer is granted whenever consult survived the earlier checks, so it
				// must come after the consult removal.
				if (actions.HasFlag(CallAction.TransferConsult)) 
					actions |=  CallAction.TransferBlind;
				// Last, so a disconnected call never offers blind transfer, whatever the earlier
				// steps set.
				if (CallState == CallState.Disconnected)
					actions &= ~CallAction.TransferBlind;
				return actions;
			}
		}
	}
}
