/*
 * Async event data that pairs an address book record view model with the operation to apply to it,
 * either Save or Delete, fixed at construction.
 */
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.EventArgs
{
    public class AddressBookRecordOpAsyncEventArgs : ViewModelAsyncEventArgs<AddressBookRecordViewModel>
    {
        public AddressBookRecordOpAsyncEventArgs(AddressBookRecordViewModel viewModel, OpType type) : base(viewModel)
        {
            Op = type;
        }

        public enum OpType
        {
            Save,
            Delete
        }

        public OpType Op { get; }
    }
}
