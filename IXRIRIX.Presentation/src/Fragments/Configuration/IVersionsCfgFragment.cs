/*
 * Declares a fragment that is handed a collection of file version view models, write-only.
 */
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.Fragments.Configuration
{
    public interface IVersionsCfgFragment : IFragment
    {
        ObservableCollectionEx<FileVersionsViewModel> FileVersions { set; }
    }
}
