/*
 * Generic asynchronous base carrying one view model. T is restricted to ViewModel subclasses, and
 * the view model is fixed at construction.
 */
namespace IXRIRIX.Presentation.EventArgs
{
    using IXRIRIX.Common.Presentation;

    public class ViewModelAsyncEventArgs<T> : AsyncEventArgs
        where T : ViewModel
    {
        public T ViewModel { get; }

        public ViewModelAsyncEventArgs(T viewModel)
        {
            ViewModel = viewModel;
        }
    }
}
