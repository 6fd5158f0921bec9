/*
 * Asynchronous search test by telephone number, whose handler returns address book records.
 * RecordId can be set after construction.
 */
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.EventArgs
{
    public class TestSearchEventArgs : AsyncEventArgsWithResult<AddressBookRecordViewModel[]>
    {
        public string Tel { get; }

        public string RecordId { get; set; }

        public TestSearchEventArgs(string tel)
        {
            Tel = tel;
        }
    }
}
