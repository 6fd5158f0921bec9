/*
 * Asynchronous event arguments for a single configuration menu item. They add nothing to the
 * generic view model base.
 */
namespace IXRIRIX.Presentation.EventArgs
{
    using System;
    using IXRIRIX.Presentation.ViewModels;

    public class ConfigMenuItemViewModelEventArgs : ViewModelAsyncEventArgs<ConfigMenuItemViewModel>
    {
        public ConfigMenuItemViewModelEventArgs(ConfigMenuItemViewModel viewModel)
            : base(viewModel)
        {
        }
    }
}
