/*
 * Declares a fragment holding an observable collection of wizard page view models that callers
 * read and set.
 */
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.Fragments
{
    public interface IWizardFragment : IFragment
    {
        ObservableCollectionEx<WizardPageViewModel> Pages { get; set; }
    }
}
