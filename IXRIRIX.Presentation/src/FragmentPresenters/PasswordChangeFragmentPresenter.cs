/*
 * When the fragment attaches, asks it to warn the user if the password expires within the branded
 * warning period. Nothing happens when the profile has no expiry date.
 */
using System;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain;
using IXRIRIX.Presentation.Fragments;

namespace IXRIRIX.Presentation.FragmentPresenters
{
    public class PasswordChangeFragmentPresenter : FragmentPresenter<IPasswordChangeFragment>
    {
        private readonly UcSession _session;
        public PasswordChangeFragmentPresenter(IViewPresenter parent, UcSession session) : base(parent)
        {
            _session = session;
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();
            if (_session.UserProfile.PasswordExpiresUtc.HasValue)
            {
                // Math.Round uses banker's rounding: 2.6 days becomes 3 and 2.5 becomes 2. An
                // expired password gives zero or fewer days and still triggers the warning.
                var remainingDays = (int) Math.Round((_session.UserProfile.PasswordExpiresUtc.Value - DateTime.UtcNow).TotalDays);
                if (remainingDays < Branding.Other.PasswordExpiresWarningDays.Value)
                    Fragment.HandlePasswordChange(remainingDays);
            }
        }
    }
}
