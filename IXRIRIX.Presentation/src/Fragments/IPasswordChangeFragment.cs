using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.Fragments
{
    /// <summary>
    /// This fragment is being shown if the user needs to change/renew the password.
    /// </summary>
    public interface IPasswordChangeFragment : IFragment
    {
        /// <summary>
        /// Receives the days left before the password must be changed, so the view can word its
        /// prompt.
        /// </summary>
        void HandlePasswordChange(int daysRemaining);
    }
}
