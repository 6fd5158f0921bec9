/*
 * Asynchronous request keyed by a configuration menu item. The handler returns the fragments for
 * that item as an IFragment array.
 */
namespace IXRIRIX.Presentation.EventArgs
{
    using IXRIRIX.Common.Presentation;
    using IXRIRIX.Presentation.ViewModels;

    public class FragmentsConfigMenuItemViewModelEventArgs : ViewModelAsyncEventArgsWithResult<ConfigMenuItemViewModel, IFragment[]>
    {
        public FragmentsConfigMenuItemViewModelEventArgs(ConfigMenuItemViewModel viewModel)
            : base(viewModel)
        {
        }
    }
}
