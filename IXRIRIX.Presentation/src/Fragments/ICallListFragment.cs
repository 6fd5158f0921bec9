/*
 * View listing merged calls. The call collection can be set and read, and the view exposes the
 * hook state, thumbnail, add-in action and add-in image providers.
 */
namespace IXRIRIX.Presentation.Fragments
{
    using IXRIRIX.Common.Misc;
    using IXRIRIX.Common.Presentation;
    using IXRIRIX.Presentation.Misc;
    using IXRIRIX.Presentation.ViewModels;

    public interface ICallListFragment : IFragment
    {
        ObservableCollectionEx<MergedCallViewModel> Calls { get; set; }

        IHookStateImageProfileProvider HookStateImageProfileProvider { get; }

        IHookStateThumbnailImageProfileProvider HookStateThumbnailImageProfileProvider { get; }

        IAddinActionImageProfileProvider AddinActionImageProfileProvider { get; }

        IAddinImageProfileProvider AddinImageProfileProvider { get; }
    }
}
