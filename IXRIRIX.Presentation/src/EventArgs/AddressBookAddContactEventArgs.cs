/*
 * Event data for adding an address book contact of a given record type. IsEmpty is true exactly
 * when the type is null, and the shared Empty instance is built that way.
 */
using System;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.EventArgs
{
    public class AddressBookAddContactEventArgs : System.EventArgs
    {
        public AddressBookAddContactEventArgs(AddressBookRecordTypeViewModel recordType)
        {
            IsEmpty = recordType == null;
            RecordType = recordType;
        }

        public static AddressBookAddContactEventArgs Empty { get; } = new AddressBookAddContactEventArgs(null);

        public bool IsEmpty { get; }
        
        public AddressBookRecordTypeViewModel RecordType { get; }
    }
}
