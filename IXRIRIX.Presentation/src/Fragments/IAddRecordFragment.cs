/*
 * View contract for adding an address book record. It inherits the record type list and exposes
 * the entered name, company, number, email, notes and dedup token. It raises Save with
 * AddRecordAsyncEventArgs. NumberTypeId and SelectedRecordTypeId are read-only here.
 */
namespace IXRIRIX.Presentation.Fragments
{
    using System;
    using IXRIRIX.Presentation.EventArgs;

    public interface IAddRecordFragment : IAddressBookRecordTypeListFragment
    {
        event EventHandler<AddRecordAsyncEventArgs> Save;

        string NumberTypeId { get; }

        string Number { get; set; }

        string ContactName { get; set; }

        string CompanyName { get; set; }

        string Notes { get; set; }

        string Email { get; set; }

        string LastName { get; set; }

        string FirstName { get; set; }

        string SelectedRecordTypeId { get; }

        string DedupToken { get; set; }
    }
}
