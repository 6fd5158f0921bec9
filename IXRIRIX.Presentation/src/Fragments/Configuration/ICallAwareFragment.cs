/*
 * Declares a fragment that is handed a collection of merged calls write-only. In turn it exposes
 * five read-only image profile providers: thumbnail, add-in action, add-in, hook state thumbnail
 * and hook state. Through these the fragment, not its caller, decides which profiles apply.
 */
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.Fragments.Configuration
{
    public interface ICallAwareFragment : IFragment
    {
        ObservableCollectionEx<MergedCallViewModel> Calls { set; }
        IThumbnailImageProfileProvider ThumbnailImageProfileProvider { get; }
        IAddinActionImageProfileProvider AddinActionImageProfileProvider { get; }
        IAddinImageProfileProvider AddinImageProfileProvider { get; }
        IHookStateThumbnailImageProfileProvider HookStateThumbnailImageProfileProvider { get; }
        IHookStateImageProfileProvider HookStateImageProfileProvider { get; }
    }
}
