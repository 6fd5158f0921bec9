/*
 * Async event data whose completion callback reports an address book record view model.
 */
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.EventArgs
{
    public class AddRecordAsyncEventArgs : AsyncEventArgsWithResult<AddressBookRecordViewModel>
    {}
}
