namespace IXRIRIX.Common.CrmAddin
{
    using IXRIRIX.Common;

    /// <summary>
    /// One change read through a cursor: the record to delete, or the record to insert or update.
    /// </summary>
    public class CursorOperation
    {
        public CursorOperationType  OperationType { get; }

        /// <summary>
        /// The deleted entity for `Delete` operation
        /// or the entity to insert/update entity for `Update` operation
        /// </summary>
        public AddressBookRecord AddressBookRecord { get;}

        public CursorOperation(CursorOperationType type, AddressBookRecord addressBookRecord = null) {
            this.OperationType = type;
            this.AddressBookRecord = addressBookRecord;
        }
    }
}
