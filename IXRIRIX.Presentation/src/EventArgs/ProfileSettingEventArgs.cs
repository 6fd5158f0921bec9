/*
 * Synchronous arguments carrying a profile settings view model. They derive straight from
 * System.EventArgs, not from an async base.
 */
namespace IXRIRIX.Presentation.EventArgs
{
    using IXRIRIX.Presentation.ViewModels;

    public class ProfileSettingEventArgs : System.EventArgs
    {
        public ProfileSettingViewModel Settings { get; }

        public ProfileSettingEventArgs(ProfileSettingViewModel settings)
        {
            Settings = settings;
        }
    }
}
