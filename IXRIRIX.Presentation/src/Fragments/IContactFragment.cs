/*
 * Contact view. It holds the contact and raises ChangeContact with a payload and call, as well as
 * RefreshCrmInfo and SaveRecordTypes. It takes the progress of related data loading as an int
 * state. WithRelatedData and TrackConnectedCall are read-only flags that its owner reads.
 */
namespace IXRIRIX.Presentation.Fragments
{
    using System;
    using IXRIRIX.Common.Presentation;
    using IXRIRIX.Presentation.EventArgs;
    using IXRIRIX.Presentation.Misc;
    using IXRIRIX.Presentation.ViewModels;

    public interface IContactFragment : IFragment
    {
        ContactViewModel Contact { get; set; }

        bool WithRelatedData { get; }

        bool TrackConnectedCall { get; }

        event EventHandler<ChangeContactEventArgs> ChangeContact;

        event EventHandler RefreshCrmInfo;

        event EventHandler SaveRecordTypes;

        void TrackRelatedDataProgress(int state);

        CrmRelatedDataRecordTypeViewModel[] RelatedRecordTypes { get; set; }

        IAddinActionImageProfileProvider AddinActionImageProfileProvider { get; }

        IHookStateThumbnailImageProfileProvider HookStateThumbnailImageProfileProvider { get; }
    }
}
