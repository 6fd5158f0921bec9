/*
 * Async event data that pairs an availability view model with an absence text, both fixed when the
 * object is built.
 */
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.EventArgs
{
    using IXRIRIX.Common;

    public class AvailabilityEventArgs : ViewModelAsyncEventArgs<AvailabilityViewModel>
    {
        public AvailabilityEventArgs(AvailabilityViewModel viewModel, string absenceText) : base(viewModel)
        {
            AbsenceText = absenceText;
        }

        public string AbsenceText { get; }
    }
}
