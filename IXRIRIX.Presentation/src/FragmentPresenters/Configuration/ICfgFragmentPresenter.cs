/*
 * Configuration fragment presenter that fills its state from a configuration blob and writes that
 * state back to a blob, both asynchronously.
 */
namespace IXRIRIX.Presentation.FragmentPresenters.Configuration
{
    using System.Threading.Tasks;
    using IXRIRIX.Common.Core;
    using IXRIRIX.Common.Presentation;

    public interface ICfgFragmentPresenter : IFragmentPresenter
    {
        Task LoadFrom(ConfigurationBlob cfg);

        Task SaveTo(ConfigurationBlob cfg);
    }
}
