/*
 * Event data that only wraps an address book record type view model through its base class.
 */
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.EventArgs
{
    public class AddressBookRecordTypeEventArgs : ViewModelEventArgs<AddressBookRecordTypeViewModel>
    {
        public AddressBookRecordTypeEventArgs(AddressBookRecordTypeViewModel vm) : base(vm)
        {}
    }
}
