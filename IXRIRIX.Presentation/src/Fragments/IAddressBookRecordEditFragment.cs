/*
 * Edit view for one address book record. RecordViewModel can be read and replaced, thumbnails come
 * through its provider, and the view raises Op for record operations.
 */
namespace IXRIRIX.Presentation.Fragments
{
    using System;
    using IXRIRIX.Common.Presentation;
    using IXRIRIX.Presentation.EventArgs;
    using IXRIRIX.Presentation.Misc;
    using IXRIRIX.Presentation.ViewModels;

    public interface IAddressBookRecordEditFragment : IFragment
    {
        AddressBookRecordViewModel RecordViewModel { get; set; }

        IThumbnailImageProfileProvider ThumbnailImageProfileProvider { get; }

        event EventHandler<AddressBookRecordOpAsyncEventArgs> Op;
    }
}
