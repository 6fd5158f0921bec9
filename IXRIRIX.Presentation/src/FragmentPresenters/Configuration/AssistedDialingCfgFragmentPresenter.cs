/*
 * Moves the automatic number-correction flag between the blob's Items, where it is stored as a
 * string, and the fragment.
 */
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.Fragments.Configuration;
using System.Threading.Tasks;

namespace IXRIRIX.Presentation.FragmentPresenters.Configuration
{
    public class AssistedDialingCfgFragmentPresenter : FragmentPresenter<IAssistedDialingCfgFragment>, ICfgFragmentPresenter
    {
        public AssistedDialingCfgFragmentPresenter(IViewPresenter parent) :
          base(parent)
        {
        }

        public Task LoadFrom(ConfigurationBlob cfg)
        {
            // ToSafe(true) supplies the value used when the stored string is missing, so
            // correction starts out on.
            Fragment.UseAutomaticNumberCorrection = cfg.Items.GetValueOrDefault("ConfigurationItems.UseAutomaticNumberCorrection").ToSafe(true);
            return Task.CompletedTask;
        }

        public Task SaveTo(ConfigurationBlob cfg)
        {
            // bool.ToString writes "True" or "False".
            cfg.Items["ConfigurationItems.UseAutomaticNumberCorrection"] = Fragment.UseAutomaticNumberCorrection.ToString();
            return Task.CompletedTask;
        }
    }
}
