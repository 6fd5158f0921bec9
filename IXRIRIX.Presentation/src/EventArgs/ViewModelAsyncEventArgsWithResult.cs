/*
 * Works like ViewModelAsyncEventArgs but is built on AsyncEventArgsWithResult, so a handler can
 * also hand back a TResult.
 */
namespace IXRIRIX.Presentation.EventArgs
{
    using IXRIRIX.Common.Presentation;

    public class ViewModelAsyncEventArgsWithResult<T, TResult> : AsyncEventArgsWithResult<TResult>
        where T : ViewModel
    {
        public T ViewModel { get; }

        public ViewModelAsyncEventArgsWithResult(T viewModel)
        {
            ViewModel = viewModel;
        }
    }
}
