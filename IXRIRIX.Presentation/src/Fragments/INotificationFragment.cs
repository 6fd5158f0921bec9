/*
 * Declares a fragment that is given notifications write-only and raises a dismiss event carrying
 * notification view model arguments. It also exposes three read-only image profile providers, for
 * hook state, hook state thumbnails and add-in actions, which callers read.
 */
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.Fragments
{
    public interface INotificationFragment : IFragment
    {
        IHookStateImageProfileProvider HookStateImageProfileProvider { get; }
        IHookStateThumbnailImageProfileProvider HookStateThumbnailImageProfileProvider { get; }
        IAddinActionImageProfileProvider AddinActionImageProfileProvider { get; }
        ObservableCollectionEx<NotificationViewModel> Notifications { set; }
        event System.EventHandler<NotificationViewModelEventArgs> DismissNotification;
    }
}
