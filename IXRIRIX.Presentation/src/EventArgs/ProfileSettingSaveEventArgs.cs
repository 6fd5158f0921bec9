/*
 * Asynchronous arguments for saving profile settings. The settings view model passes through the
 * generic base.
 */
namespace IXRIRIX.Presentation.EventArgs
{
    using IXRIRIX.Presentation.ViewModels;

    public class ProfileSettingSaveEventArgs : ViewModelAsyncEventArgs<ProfileSettingViewModel>
    {
        public ProfileSettingSaveEventArgs(ProfileSettingViewModel viewModel)
            : base(viewModel)
        {
        }
    }
}
