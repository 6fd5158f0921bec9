using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.EventArgs;

namespace IXRIRIX.Presentation.Fragments
{
    /// <summary>
    /// Detail page for editing one profile setting.
    /// </summary>
    public interface IProfileSettingDetailsFragment : IFragment
    {
        /// <summary>
        /// Raised when the user is done and wants to save the newly
        /// entered informations.
        /// </summary>
        event System.EventHandler<ProfileSettingSaveEventArgs> Save;
    }
}
