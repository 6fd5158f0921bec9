/*
 * Base contract for views that show address book record types. The type list is write-only, while
 * OnlyEditableTypes and the add-in image provider are read from the view.
 */
namespace IXRIRIX.Presentation.Fragments
{
    using IXRIRIX.Common.Presentation;
    using IXRIRIX.Presentation.Misc;
    using IXRIRIX.Presentation.ViewModels;

    public interface IAddressBookRecordTypeListFragment : IFragment
    {
        bool OnlyEditableTypes { get; }

        AddressBookRecordTypeViewModel[] SupportedRecordTypes { set; }

        IAddinImageProfileProvider AddinImageProfileProvider { get; }
    }
}
