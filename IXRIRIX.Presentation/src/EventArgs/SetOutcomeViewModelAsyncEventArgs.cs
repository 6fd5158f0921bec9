/*
 * Asynchronous arguments pairing an outcome view model with the merged call it is set on. The call
 * is kept apart from the base ViewModel.
 */
namespace IXRIRIX.Presentation.EventArgs
{
    using IXRIRIX.Presentation.ViewModels;

    public class SetOutcomeViewModelAsyncEventArgs : ViewModelAsyncEventArgs<OutcomeViewModel>
    {
        public MergedCallViewModel Call { get; }

        public SetOutcomeViewModelAsyncEventArgs(MergedCallViewModel call, OutcomeViewModel viewModel)
            : base(viewModel)
        {
            Call = call;
        }
    }
}
