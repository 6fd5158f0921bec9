/*
 * Wraps one configuration group menu item view model so an event can pass it, read-only, to its
 * handlers.
 */
namespace IXRIRIX.Presentation.EventArgs
{
    using System;
    using IXRIRIX.Presentation.ViewModels;

    public class ConfigGroupMenuItemViewModelEventArgs : System.EventArgs
    {
        public ConfigGroupMenuItemViewModel ViewModel { get; }

        public ConfigGroupMenuItemViewModelEventArgs(ConfigGroupMenuItemViewModel viewModel)
        {
            ViewModel = viewModel;
        }
    }
}
