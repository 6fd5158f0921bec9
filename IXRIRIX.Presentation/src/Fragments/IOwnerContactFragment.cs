/*
 * Declares a fragment that is handed the owner contact and a fast login QR code image, both
 * write-only. It raises an avatar change event and exposes read-only thumbnail and hook state
 * thumbnail image profile providers.
 */
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.Fragments
{
    public interface IOwnerContactFragment : IFragment
    {
        event System.EventHandler<ChangeAvatarEventArgs> ChangeAvatar;
        OwnerContactViewModel OwnerContact { set; }
        RawImage FastLoginQrCode { set; }
        IHookStateThumbnailImageProfileProvider HookStateThumbnailImageProfileProvider { get; }
        IThumbnailImageProfileProvider ThumbnailImageProfileProvider { get; }
    }
}
