/*
 * Declares a fragment holding one peer view model that callers read and set. It also exposes
 * read-only hook state, hook state thumbnail and availability image profile providers.
 */
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.Fragments
{
    public interface IPeerInfoFragment : IFragment
    {
        PeerHubModelViewModel Peer { get; set; }
        IHookStateThumbnailImageProfileProvider HookStateThumbnailImageProfileProvider { get; }
        IHookStateImageProfileProvider HookStateImageProfileProvider { get; }
        IAvailabilityImageProfileProvider AvailabilityImageProfileProvider { get; }
    }
}
