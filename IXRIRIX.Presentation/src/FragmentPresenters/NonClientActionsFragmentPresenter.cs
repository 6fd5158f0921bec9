/*
 * Forwards call requests held by the platform's telephony capability to the attached fragment as
 * calls. On attach it subscribes to request changes and checks at once for a pending request, so
 * one raised before attach is still handled; on detach it unsubscribes. When a request is pending,
 * it is taken and its number passed to the fragment's HandleMakeCall.
 */
using System;
using IXRIRIX.Common;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.Fragments;

namespace IXRIRIX.Presentation.FragmentPresenters
{
	public class NonClientActionsFragmentPresenter : FragmentPresenter<INonClientActionsFragment>
	{
		private readonly ITelephonyCapability _telephonyCapability;

		public NonClientActionsFragmentPresenter(IViewPresenter parent) : base(parent)
		{
			// A null capability leaves the presenter inert, and every later use checks for null.
			_telephonyCapability = (ITelephonyCapability) Platform.Current.GetCapability(PlatformCapabilityKind.Telephony);
		}

		protected override void OnAttachFragment()
		{
			base.OnAttachFragment();

			if (_telephonyCapability != null) {
				_telephonyCapability.LastCallRequestChanged += TelephonyCapabilityOnLastCallRequestChanged;
			}

			DoLastCallRequestAction();
		}

		protected override void OnDetachFragment()
		{
			base.OnDetachFragment();

			if (_telephonyCapability != null) {
				_telephonyCapability.LastCallRequestChanged -= TelephonyCapabilityOnLastCallRequestChanged;
			}
		}

		private void TelephonyCapabilityOnLastCallRequestChanged(object sender, System.EventArgs e)
		{
			DoLastCallRequestAction();
		}

		private void DoLastCallRequestAction()
		{
			OnFragment(f =>
			{
				if (!(_telephonyCapability?.HasLastCallRequest ?? false)) {
					return;
				}

				var callRequest = _telephonyCapability.TakeLastCallRequest();

				f.HandleMakeCall(callRequest.Tel);
			});
		}
	}
}
