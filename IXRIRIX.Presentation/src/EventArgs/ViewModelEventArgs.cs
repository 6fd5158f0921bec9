/*
 * Generic synchronous arguments for one view model. The parameterless constructor leaves ViewModel
 * null until a caller sets it.
 */
namespace IXRIRIX.Presentation.EventArgs
{
    using IXRIRIX.Common.Presentation;

    public class ViewModelEventArgs<T> : System.EventArgs
        where T : ViewModel
    {
        public T ViewModel { get; set; }

        public ViewModelEventArgs()
        {
        }

        public ViewModelEventArgs(T viewModel)
        {
            ViewModel = viewModel;
        }
    }
}
